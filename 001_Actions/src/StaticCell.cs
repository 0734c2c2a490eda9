using System;

/// <summary>
/// A cell whose value never changes, so its listeners are never called.
/// </summary>
[Serializable]
public class StaticCell<T> : ICell<T>
{
	readonly T val;

	public StaticCell(T value)
	{
		val = value;
	}

	public T value
	{
		get { return val; }
	}

	public IDisposable ListenUpdates(Action<T> action)
	{
		return new CellUtils.EmptyDisposable();
	}
}
