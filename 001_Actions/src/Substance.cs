/*
 * Cell that passes its base through each influence function in the order added. For example, base
 * 3 with x+1 then x*2 gives 8.
 */
using UnityEngine;
using UniRx;

[System.Serializable]
public class Substance<T> : SubstanceBase<T, System.Func<T, T>>
{
	protected override T Result()
	{
		var result = localBase;
		if (intrusions != null) {
			foreach (var intr in intrusions) {
				result = intr.influence(result);
			}
		}
		return result;
	}
}
