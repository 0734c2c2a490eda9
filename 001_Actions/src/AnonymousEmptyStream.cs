using System;

/// <summary>
/// An empty stream defined by the function that connects a listener and returns its handle.
/// </summary>
public class AnonymousEmptyStream : IEmptyStream
{
	readonly Func<Action, IDisposable> listen;

	public AnonymousEmptyStream(Func<Action, IDisposable> listen)
	{
		this.listen = listen;
	}

	public IDisposable Listen(Action action)
	{
		return listen(action);
	}
}
