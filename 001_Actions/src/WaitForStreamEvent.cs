using System;

/// <summary>
/// Finishes on the first event of an empty stream, after the action (if any) has run.
/// </summary>
public class WaitForStreamEvent : IProcess
{
	protected IDisposable connection;

	protected bool finished_;

	public WaitForStreamEvent(IEmptyStream stream, Action act = null)
	{
		connection = StreamAPI.FirstOnly(stream).Listen(() =>
		{
			if (act != null)
				act();
			finished_ = true;
		});
	}

	public virtual bool finished => finished_;

	public virtual void Tick(double dt)
	{
	}

	public void Dispose()
	{
		connection.Dispose();
	}
}
