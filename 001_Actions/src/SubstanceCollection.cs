/*
 * Cell whose value is an ImmutableList of all active influences in the order they were added. It
 * is rebuilt from an array on every recompute and is empty when there are none.
 */
using UnityEngine;
using UniRx;

using UniRx.InternalUtil;

[System.Serializable]
public class SubstanceCollection<T> : SubstanceBase<ImmutableList<T>, T>
{
	public SubstanceCollection() : base(new ImmutableList<T>())
	{
	}

	protected override ImmutableList<T> Result()
	{
        if (intrusions == null) return new ImmutableList<T>();
        T[] result = new T[intrusions.Count];
        var num = 0;
		foreach (var intr in intrusions) {
            result[num] = intr.influence;
            num++;
		}
        return new ImmutableList<T>(result);
	}
}
