/*
 * While active, multiplies the damage of card hits of one color by damageCoeff before
 * DamageEnemies resolves. With the default of 0.8, a 100 damage hit becomes 80.
 */
using UnityEngine;
using System;
using Actions;
using MsgPack.Serialization;
[Serializable]
public class DamageModifier : IslandEffect
	{
	[AbilityAttrib (0)]
	public CollorType cardColor;
	[AbilityAttrib (1)]
	public float damageCoeff = 0.8f;
	public override void Spread ()
		{
		base.Spread ();
		collect = root.ActionsOfTypePreparing<DamageEnemies> ().
			Listen (damage =>
			{
				if (damage.hit.sourceDamage == sourceHitDamage.Card && damage.hit.color == cardColor)
					{
					damage.hit.damage *= damageCoeff;
					}
			});
		}
	}
