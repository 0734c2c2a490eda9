/*
 * Subtracts a flat, level-scaled amount from each hit on the player, with a floor of zero. It then
 * signals activation and shows a shield effect on the HP bar.
 */
using System;
using MsgPack.Serialization;
using Actions;
using System.Linq;
using UniRx;
using Stats;

[Serializable]
public class LivingShield : Passive
    {
	[ViewAbilityAttrib (0)]
	[AbilityAttrib (2)]
	[IsDamage]
    public DamageReduction damageReduction = new DamageReduction ();
    public override void Spread ()
        {
        base.Spread ();
        root.playerHitProcessor.Affect (this, (result) =>
        {
		// A reduction of 5 turns 12 into 7 and 3 into 0.
		result.damage = System.Math.Max (0, result.damage - GetStatOfCurrentLevel (damageReduction));
		activateStream.Send ();
		root.view.ApplyEffectToPlayerHp ("TurtleShield", 2f, 0);
        return result;
        });
        }
    public override bool isHaveEffect
        {
        get
            {
            return true;
            }
        }
    }
