/*
 * Time-based processes map elapsed time onto a 0 to 1 progress value and pass it to Update.
 * ChronoLerp and Pulse turn that progress into a value for a callback, and InfinitePulse never
 * finishes. TimeScalerBase wrappers keep their own clock and feed a reshaped progress into an
 * inner process's Update.
 */
using System;

public abstract class FiniteTimeProc : IProcess {
	public float timeTotal;
	/// <summary>
	/// Counts down from the duration and goes negative on the final tick rather than stopping at
	/// zero.
	/// </summary>
	double timeLeft;

	public abstract void Update(float relativeTime);

	public FiniteTimeProc(float duration) {
		timeTotal = duration;
		timeLeft = timeTotal;
	}
	/// <summary>
	/// relativeTime runs from 0 to 1 and is held at 1 once finished; a process that never finishes keeps
	/// growing past 1. With duration 1, ticks of 0.6 and 0.6 give 0.6 and then 1.0.
	/// </summary>
	public void Tick(double dt) {
		timeLeft -= dt;
		Update(finished ? 1.0f : 1.0f - (float)timeLeft / timeTotal);
	}
	public virtual bool finished {
		get {
			return timeLeft <= 0.0;
		}
	}

	public virtual void Dispose() { }
}

public class ChronoLerp : FiniteTimeProc {
	float from;
	float to;
	Action<float> action;

	public ChronoLerp(float duration, float inFrom, float inTo, Action<float> inAction) : base(duration) {
		from = inFrom;
		to = inTo;
		action = inAction;
	}
	public override void Update(float relativeTime) {
		// From 2 to 10 at relative time 0.25 gives 2 + 8 × 0.25 = 4.
		action(from + (to - from) * relativeTime);
	}
}

public class Pulse : FiniteTimeProc {
	float from;
	float to;
	float wave;
	Action<float> action;

	public Pulse(float duration, float inFrom, float inTo, float waveLength, Action<float> inAction) : base(duration) {
		from = inFrom;
		to = inTo;
		action = inAction;
		wave = waveLength;
	}
	public override void Update(float relativeTime) {
		// Progress is measured in half wavelengths before PingPong; with wave 0.5, a relative time
		// of 0.5 passes 2.
		action(MathUtil.Lerp(from, to, MathUtil.PingPong(relativeTime / (wave * 0.5f), 1.0f)));
	}
	public override void Dispose() {
		base.Dispose();
		// After stopping, the callback is sent 0, not from or to.
		action(0.0f);
	}
}

public class InfinitePulse : Pulse {
	public InfinitePulse(float inFrom, float inTo, float waveLength, Action<float> inAction) : base(1.0f, inFrom, inTo, waveLength, inAction) { }
	public override bool finished { get {
		return false;
	} }
}

public abstract class TimeScalerBase : FiniteTimeProc {
	protected FiniteTimeProc proc;

	/// <summary>
	/// The wrapper copies the inner duration and runs the clock itself; the inner process is never
	/// ticked, only updated.
	/// </summary>
	public TimeScalerBase(FiniteTimeProc inProc) : base(inProc.timeTotal) {
		proc = inProc;
	}

	public override void Dispose() {
		proc.Dispose();
	}
}

public class Elastic : TimeScalerBase {
	public Elastic(FiniteTimeProc inProc) : base(inProc) { }

	public override void Update(float t) {
		var period = 0.3f;
		// At t = 0 the sine is sin(−π/2) = −1, giving 0; at t = 1 the result is about 1.0005, just
		// past 1.
		proc.Update((float)((Math.Pow(2, -10 * t) * Math.Sin((t - period / 4.0f) * (2.0f * Math.PI) / period) + 1.0f)));
	}
}
