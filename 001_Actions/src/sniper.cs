/*
 * Adds level-scaled bonus damage to every hit on a unit not at position 0, and signals activation.
 * Hits on position 0 pass through unchanged.
 */
using System;
using MsgPack.Serialization;
using Actions;
using UniRx;
using Stats;

[Serializable]
public class Sniper : Passive
    {
	[ViewAbilityAttrib (0)]
	[AbilityAttrib (2)]
	[IsDamage]
	public DamageBack damageBack = new DamageBack ();
	public override void Spread ()
		{
		base.Spread ();
		collect = root.globHitProcessor.Affect (this, (hit)=>
        {
        if (hit.unit.position.value == 0)
            {
                return hit;
            }
			hit.damage += GetStatOfCurrentLevel (damageBack);
		activateStream.Send ();
            return hit;
        });
		}
    }
