/*
 * Cuts each hit on the player by the fraction damageReduction; a value of 0.25 turns 40 damage
 * into 30.
 */
using System;
using MsgPack.Serialization;
[Serializable]
public class DamageResist : InstanceEffect
	{
	public float damageReduction;

	public override void Spread ()
		{
		base.Spread ();
		root.playerHitProcessor.Affect (this, (result) =>
		{
			result.damage -= result.damage * damageReduction;
			return result;
		});
		}
	}
