/*
 * Float cell whose value is the base multiplied by every influence in turn. For example, base 2
 * with influences 3 and 0.5 gives 3.
 */
using UnityEngine;
using System.Linq;
using UniRx;

using UniRx.InternalUtil;

[System.Serializable]
public class MultiplicativeSubstance : SubstanceBase<float, float>
{
	public MultiplicativeSubstance() : base(1)
	{
	}

	public MultiplicativeSubstance(float val) : base(val)
	{
	}

	protected override float Result()
	{
		if(intrusions == null)
			return localBase;

		return intrusions.Aggregate(localBase, (current, intr)=>current * intr.influence);
	}
}
