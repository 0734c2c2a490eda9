/*
 * Double cell whose value is its base plus the sum of all current influences. For example, base
 * 1.5 with influences 2 and -0.5 gives 3.
 */
using UnityEngine;
using UniRx;

using UniRx.InternalUtil;

[System.Serializable]
public class ValueAdditive : SubstanceBase<double, double>
{
	public ValueAdditive() : base(0)
	{
	}

	public ValueAdditive(double val) : base(val)
	{
	}

	protected override double Result()
	{
		if (intrusions == null) {
			return localBase;
		}
        var val = 0.0;
		foreach (var intr in intrusions) {
			val += intr.influence;
		}
        return localBase + val;
	}
}
