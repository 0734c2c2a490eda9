using System;

/// <summary>
/// Owner for affects that nothing living owns: it is always alive and never falls asleep, so such
/// an affect lasts until its own disposable is disposed.
/// </summary>
public class TagCollector : ILiving
{
	private OnceEmptyStream asleep;

	public bool isAlive
	{
		get { return true; }
	}

	public IOnceEmptyStream fellAsleep
	{
		get { return asleep ?? (asleep = new OnceEmptyStream()); }
	}

	public void DisposeWhenAsleep(IDisposable disposable)
	{
		// Never asleep, so nothing handed over here is ever disposed by it.
	}
}
