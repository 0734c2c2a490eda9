using System;

/// <summary>
/// An amount (of a resource, of cards...) kept as an int cell.
/// </summary>
[Serializable]
public class ValueCell : Cell<int>
{
	public ValueCell()
	{
	}

	public ValueCell(int initial) : base(initial)
	{
	}

	public ICell<int> ToICell()
	{
		return this;
	}
}
