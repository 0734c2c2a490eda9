/*
 * Hidden from the player; on spread it waits for the first value of streamEvent, which must be
 * assigned beforehand, then purges the carrier.
 */
using System;
using UniRx;
using UnityEngine;

[Serializable]
public class PurgeAfterEvent : EnemyEffect
{
	[NonSerialized]
	public IEmptyStream streamEvent;

	public PurgeAfterEvent()
	{
	}

	public override ICell<bool> visibleToPlayer
	{
		get
		{
			return new StaticCell<bool>(false);
		}
	}

	public override void Spread()
	{
		base.Spread();
		this.collect = StreamAPI.Once(this.streamEvent).Listen(delegate
		{
			carrier.PurgeNotVisual(99999f,99999f);
		});
	}
}
