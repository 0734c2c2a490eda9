using System;

/// <summary>
/// A cell for values set from SDK callbacks: a listener that throws is logged and does not keep
/// the others, or the caller that set the value, from going on.
/// </summary>
[Serializable]
public class CellSafe<T> : Cell<T>
{
	public CellSafe()
	{
	}

	public CellSafe(T initial) : base(initial)
	{
	}

	public override IDisposable ListenUpdates(Action<T> action)
	{
		return base.ListenUpdates(val =>
		{
			try
			{
				action(val);
			}
			catch (Exception e)
			{
				Logger.Say(e, error: true);
			}
		});
	}
}
