using System;

/// <summary>
/// Runs its action on the first Dispose; later calls do nothing.
/// </summary>
public class DisposableAction : IDisposable
{
	Action action;

	public DisposableAction(Action action)
	{
		this.action = action;
	}

	public void Dispose()
	{
		var a = action;
		action = null;
		if (a != null)
			a();
	}
}
