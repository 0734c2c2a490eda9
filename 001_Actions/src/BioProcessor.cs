using System;
using System.Collections.Generic;

/// <summary>
/// A chain of changes that living owners put on values passing through: Process runs a value
/// through each change in the order they were added. A change lasts until its owner falls asleep
/// or the returned connection is disposed; an owner that is not alive adds nothing.
/// </summary>
[Serializable]
public class BioProcessor<T>
{
	[NonSerialized]
	List<Func<T, T>> affects;

	public IDisposable Affect(ILiving owner, Func<T, T> affect)
	{
		if (!owner.isAlive)
			return new CellUtils.EmptyDisposable();
		if (affects == null)
			affects = new List<Func<T, T>>();
		var list = affects;
		Func<T, T> entry = val => affect(val);
		list.Add(entry);
		var connection = new DisposableAction(() => list.Remove(entry));
		owner.DisposeWhenAsleep(connection);
		return connection;
	}

	/// <summary>
	/// A change removed while the value passes is skipped.
	/// </summary>
	public T Process(T value)
	{
		if (affects == null)
			return value;
		var list = affects;
		foreach (var affect in list.ToArray())
		{
			if (list.Contains(affect))
				value = affect(value);
		}
		return value;
	}
}
