/*
 * Adds bonus damage for burning enemies: each alive enemy whose effect list holds a Fire adds 1 to
 * an additive counter, and each attack adds buff times that counter to its damage. Spread wires
 * nested bindings over the alive-enemy list and each enemy's effects, and PushAttack reads the
 * current total.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class FlamingAxe:WeaponAbility
{
	[AbilityAttrib(3)]
	public Stats.DamageBuff buff = new Stats.DamageBuff();

	private AdditiveSubstance times = new AdditiveSubstance();

	public override void Spread()
	{
		base.Spread();

		// Inner subscriptions are added to conns, so they belong to the outer binding for the
		// current enemy list.
		collect = root.enemies.aliveEnemies.asCell.WhateverBind((enemies, conns) =>
		                                                        {
			                                                        foreach (var en in enemies)
			                                                        {
				                                                        conns.add = en.effects.asCell.WhateverBind((val, connections) =>
				                                                                                                   {
					                                                                                                   if (val.Any(eff => eff is Fire))
					                                                                                                   {
						                                                                                                   // With two burning enemies and a buff of 5, times is
						                                                                                                   // 2 and an attack gains 10 damage.
						                                                                                                   connections.add = times.Affect(en, 1f);
					                                                                                                   }
				                                                                                                   });
			                                                        }
		                                                        });
	}

	public override IEnumerator PushAttack(int attackNumber)
	{
		var hit = Hit();
		if (times.value > 0)
		{
			hit.damage += buff.value * times.value;
		}

		yield return new Actions.WeaponAttack(target, hit, this, GetSequencedSide(attackNumber));
	}
}
