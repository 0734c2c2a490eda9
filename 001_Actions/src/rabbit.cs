/*
 * Adds level-scaled bonus damage to any activated damage ability carrying the Burn mark, and
 * signals activation. The bonus goes into bonusDamageTemporary, not into the ability's own damage
 * stats.
 */
using System;
using MsgPack.Serialization;
using Actions;
using System.Linq;
using UniRx;
using Stats;

[Serializable]
public class Rabbit : Passive
    {
	[ViewAbilityAttrib (0)]
	[AbilityAttrib (2)]
	[IsDamage]
    public DamageBurn damageBurn = new DamageBurn ();
    public override void Spread ()
        {
        base.Spread ();
        root.abilityController.activateProcessor.Affect (this, ( a )=>
        {
        var tDa = a as DamageAbility;
        if (tDa != null && tDa.marks.Contains ("Burn"))
            {
				tDa.bonusDamageTemporary += GetStatOfCurrentLevel (damageBurn);
				activateStream.Send ();
			}
        return a;
        });
        }
    }
