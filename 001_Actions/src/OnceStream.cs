using System;

/// <summary>
/// A stream that delivers only its first value; later sends are ignored.
/// </summary>
[Serializable]
public class OnceStream<T> : Stream<T>
{
	bool sent;

	public override void Send(T val)
	{
		if (sent)
			return;
		sent = true;
		base.Send(val);
		ClearListeners();
	}
}
