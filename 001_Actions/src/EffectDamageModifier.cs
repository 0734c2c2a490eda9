/*
 * Multiplies the damage of DamageEnemies hits whose dot type matches dotType. With the defaults,
 * an Acid tick of 10 becomes 5.
 */
using UnityEngine;
using System;
using Actions;
using MsgPack.Serialization;
[Serializable]
public class EffectDamageModifier : IslandEffect
	{
	[AbilityAttrib (0)]
	public DotEffectType dotType = DotEffectType.Acid;
	[AbilityAttrib (1)]
	public float damagenModifier = 0.5f;
	public override void Spread ()
		{
		base.Spread ();
		collect = root.ActionsOfTypePreparing<DamageEnemies> ().
			Listen (damage =>
			{
				if (damage.hit.dotType == dotType)
					{
					damage.hit.damage *= damagenModifier;
					}
			});
		}
	}
