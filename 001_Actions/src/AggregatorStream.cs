using System;

/// <summary>
/// Collects the small steps sent to it and passes them on in chunks of at least the given size:
/// with a chunk of 0.1, steps of 0.04 go out as 0.12 on every third send.
/// </summary>
[Serializable]
public class AggregatorStream : Stream<float>
{
	readonly float chunk;
	float accumulated;

	public AggregatorStream(float chunk)
	{
		this.chunk = chunk;
	}

	public override void Send(float val)
	{
		accumulated += val;
		if (accumulated < chunk)
			return;
		var sum = accumulated;
		accumulated = 0f;
		base.Send(sum);
	}

	/// <summary>
	/// Drops what has been collected but not yet sent.
	/// </summary>
	public void Clear()
	{
		accumulated = 0f;
	}
}
