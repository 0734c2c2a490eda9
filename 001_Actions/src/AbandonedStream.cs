using System;

/// <summary>
/// A stream nothing is ever sent to: listening to it costs nothing and never calls back.
/// </summary>
[Serializable]
public class AbandonedStream<T> : IStream<T>
{
	public IDisposable Listen(Action<T> action)
	{
		return new CellUtils.EmptyDisposable();
	}

	public IDisposable Listen(Action action)
	{
		return new CellUtils.EmptyDisposable();
	}
}
