/*
 * A living-state token that stays alive for a set number of monster-time ticks. When its timer
 * fills, it marks itself not alive, fires fellAsleep and disposes whatever was last handed to
 * DisposeWhenAsleep.
 */
using System;
using UniRx;

public class DurationAffect:ILiving, ILivingState
{
	public float ticks;
	InstanceController ic;
	private IDisposable disposable;
	private ForwardAccumulator timer;

	public DurationAffect(float ticks, InstanceController root)
	{
		this.ticks = ticks;
		ic = root;

		isAlive = true;

		timer = new ForwardAccumulator(ic.monsterDt, ticks);
		timer.Restart();
		var asleep = new OnceEmptyStream();
		fellAsleep = asleep;

		timer.filled.Listen(() => {
			isAlive = false;
			asleep.Send();
			if (disposable != null)
				disposable.Dispose();
		});
	}

	public bool isAlive { get; private set; }
	public IOnceEmptyStream fellAsleep { get; private set; }

	public void DisposeWhenAsleep(IDisposable disposable)
	{
		this.disposable = disposable;
	}
}
