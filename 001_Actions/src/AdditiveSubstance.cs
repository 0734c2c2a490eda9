/*
 * Float cell whose value is its base plus the sum of all current influences. For example, base 2
 * with influences 1 and 3 gives 6.
 */
using UnityEngine;
using UniRx;

using UniRx.InternalUtil;

[System.Serializable]
public class AdditiveSubstance : SubstanceBase<float, float>
{
	public AdditiveSubstance() : base(0)
	{
	}

	public AdditiveSubstance(float val) : base(val)
	{
	}

	protected override float Result()
	{
		if (intrusions == null) {
			return localBase;
		}
        var val = 0.0f;
		foreach (var intr in intrusions) {
			val += intr.influence;
		}
        return localBase + val;
	}
}
