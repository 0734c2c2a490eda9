using System;

/// <summary>
/// Waits for the first event of an empty stream, or for the timeout, whichever comes first; on
/// timeout the stream is let go and the action does not run. With logTimeout the timeout is
/// logged.
/// </summary>
public class WaitForStreamEventTimeout : WaitForStreamEvent
{
	double timeout;
	readonly bool logTimeout;

	public WaitForStreamEventTimeout(IEmptyStream stream, double timeout, Action act = null, bool logTimeout = false) : base(stream, act)
	{
		this.timeout = timeout;
		this.logTimeout = logTimeout;
	}

	public override bool finished
	{
		get { return base.finished || timeout <= 0; }
	}

	public override void Tick(double dt)
	{
		if (base.finished || timeout <= 0)
			return;
		timeout -= dt;
		if (timeout > 0)
			return;
		Dispose();
		if (logTimeout)
			Logger.Say("wait for stream event timed out");
	}
}
