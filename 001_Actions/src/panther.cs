/*
 * Adds level-scaled bonus damage to damage abilities that cost less than manaCost, and signals
 * activation.
 */
using System;
using MsgPack.Serialization;
using Actions;
using UniRx;
using Stats;

[Serializable]
public class Panther : Passive
    {
	[AbilityAttrib (0)]
    public int manaCost;
	[ViewAbilityAttrib (0)]
	[AbilityAttrib (2)]
	[IsDamage]
	public DamageLowCost damageLowCost = new DamageLowCost ();
    public override void Spread ()
        {
        base.Spread ();
        root.abilityController.activateProcessor.Affect (this, ( a )=>
        {
        var tDa = a as DamageAbility;
        // The comparison is strictly less: with a manaCost of 3, a cost-2 ability qualifies and a
        // cost-3 ability does not.
        if (tDa != null && tDa.manaCost.value < manaCost)
            {
				tDa.bonusDamageTemporary += GetStatOfCurrentLevel (damageLowCost);
				activateStream.Send ();
			}
        return a;
        });
        }
    }
