/*
 * Adds level-scaled bonus damage to every hit on a Tank-role unit and signals activation. When a
 * card hit's damage ability is found in the hand, the bonus is split across its strikes, so the
 * card as a whole gains it once.
 */
using System;
using MsgPack.Serialization;
using Actions;
using System.Linq;
using UniRx;
using Stats;

[Serializable]
public class Ferocious : Passive
    {
	[ViewAbilityAttrib (0)]
	[AbilityAttrib (2)]
	[IsDamage]
	public DamageDefenders damageDefenders = new DamageDefenders ();
	public override void Spread ()
		{
		base.Spread ();
		collect = root.globHitProcessor.Affect (this, (hit)=>
        {
        if (hit.unit.mi.role != Role.Tank)
			{
				return hit;
			}
			activateStream.Send ();
		if (hit.info.sourceDamage == sourceHitDamage.Card)
			{
			var damageAbility = root.abilityController.hand.FirstOrDefault (a=>a.id == hit.info.id) as DamageAbility;
			if (damageAbility!=null)
				{
				// A bonus of 9 over 3 strikes adds 3 per strike.
				hit.damage += GetStatOfCurrentLevel (damageDefenders) / damageAbility.strikeCount.value;
				return hit;
				}
			}
		hit.damage += GetStatOfCurrentLevel (damageDefenders);
        return hit;
        });
		}
    }
