/*
 * Float cell whose value is the mean of the influence functions' outputs. Each function is called
 * on every recompute, and with no influences the base is returned.
 */
using System;

[System.Serializable]
public class AverageValue : SubstanceBase<float, Func<float>>
{
	public AverageValue()
	{
	}

	protected override float Result()
	{
		if (intrusions == null || intrusions.Count == 0)
			return localBase;
		var result = 0f;
        foreach(var intr in intrusions)
        {
            result += intr.influence();
        }
        result /= intrusions.Count;
		return result;
	}
}
