/*
 * Whenever a Freeze lands on an enemy that has neither FullInvulnerability nor TurtleEffect,
 * pushes a level-scaled dot with zero crit chance onto that enemy. The dot's duration of -1 means
 * no timer ends it. The dot's fellAsleep is then reported through activateStreamWithOption.
 */
using System;
using MsgPack.Serialization;
using Actions;
using UniRx;
using Stats;

[Serializable]
public class Kriomaniac : Passive
    {
	[AbilityAttrib (3)]
	[IsDamage]
    public FreezeDamage freezeDamage = new FreezeDamage ();
	[AbilityAttrib (2)]
	[IsDamage]
	public DamageFreezePerSec damageFreezePerSec = new DamageFreezePerSec ();
    public override void Spread ()
        {
        base.Spread ();
        collect = root.appliedEnemyEffect.Listen (e=>
        {
            if (!(e is Freeze) )
                {
                return;
                }
            if(e.carrier.HasEffect<FullInvulnerability>() ||e.carrier.HasEffect<TurtleEffect>())
                {
                return;
                }
            var dEf = new DotEffect ()
                {
                dps = GetStatOfCurrentLevel (damageFreezePerSec),
                critChance = 0,
                duration = -1   
                };
            e.carrier.PushEffect (dEf, true);
            activateStreamWithOption.Send (dEf.fellAsleep);
            // This ties the dot's life to the freeze: when the freeze sleeps, the dot sleeps too.
            collect = e.fellAsleep.Listen (dEf.ToSleep);
        });
        }
    }
