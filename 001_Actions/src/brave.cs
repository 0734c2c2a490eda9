/*
 * Makes the first card-sourced DamageEnemies prepared after Spread a guaranteed crit. FirstOnly
 * limits the listener to that one action, so the crit applies once per Spread.
 */
using System;
using MsgPack.Serialization;
using Actions;
using System.Linq;
using UniRx;
using Stats;

[Serializable]
public class Brave : Passive
    {
    public bool stat = false;
    public override void Spread ()
        {
        base.Spread ();
        collect = root.actionPrepare
            .Where (val => val is DamageEnemies && (val as DamageEnemies).hit.sourceDamage == sourceHitDamage.Card )
                .FirstOnly ()
                .Listen (act=>
				{
				var dam = act as DamageEnemies;
				if (dam != null)
					{
					dam.hit.guaranteeCrit = true;
					}
				});
        }
    }
