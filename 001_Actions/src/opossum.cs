/*
 * Adds level-scaled bonus damage to damage abilities whose target, taken as its enum name, is in
 * targetTypes, and signals activation. The check is a string Contains on the list, so entries must
 * match the AbilityTarget member names exactly.
 */
using System;
using MsgPack.Serialization;
using Actions;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Stats;


[Serializable]
public class Opossum : Passive
    {
	[ViewAbilityAttrib (0)]
	[AbilityAttrib (2)]
	[IsDamage]
	public DamageRandom damageRandom = new DamageRandom ();
	[AbilityAttrib (0)]
	public List<string> targetTypes = new List<string> ();
    public override void Spread ()
        {
        base.Spread ();
        root.abilityController.activateProcessor.Affect (this, ( a )=>
        {
        var tDa = a as DamageAbility;
        if (tDa != null && targetTypes.Contains (tDa.target.ToString()))
            {
				tDa.bonusDamageTemporary += GetStatOfCurrentLevel (damageRandom);
				activateStream.Send ();
			}
        return a;
        });
        }

    }
