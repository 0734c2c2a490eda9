using System.Linq;
using UniRx;

// будет true, пока есть хоть один генератор
[System.Serializable]
public class OrSubstance : SubstanceBase<bool, bool>
{
	public OrSubstance() : base(false)
	{
	}

	/// <summary>
	/// True while any influence is true; with no influences it is false.
	/// </summary>
	protected override bool Result()
	{
		return intrusions?.Any(processor => processor.influence) ?? false;
	}
}
