using System;

/// <summary>
/// Each Send calls the current listeners and then forgets them, so every listener hears at most
/// one Send; a listener added later waits for the next one.
/// </summary>
[Serializable]
public class OnceEmptyStream : EmptyStream, IOnceEmptyStream, IDisposable
{
	public override void Send()
	{
		base.Send();
		ClearListeners();
	}

	public void Dispose()
	{
		ClearListeners();
	}
}
