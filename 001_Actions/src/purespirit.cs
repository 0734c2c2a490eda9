/*
 * On each melee hit, with chance chanseInterrupt, queues a Purge on the front enemy if there is
 * one. The hit itself passes through unchanged.
 */
using System;
using MsgPack.Serialization;
using Actions;
using UniRx;
using Stats;

[Serializable]
public class PureSpirit : Passive
    {
	[AbilityAttrib (0)]
	[IsPercentValue]
    public float chanseInterrupt = 0.1f;
    public override void Spread ()
        {
        base.Spread ();
        collect = root.meleeHitProcessor.Affect (this, (result) =>
        {
            var unit = root.enemies.front;
            if (root.randomValue < chanseInterrupt && unit != null)
               {
			    root.PushCommand (new Actions.Purge (unit, 100, 1));
			    }
			return result;
		});
        }
    }
