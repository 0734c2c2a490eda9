/*
 * After each critical weapon damage action, applies a charge multiplier of 1 / buff to the damaged
 * unit, tied to a DurationAffect lasting duration monster ticks.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class SteamHummer:WeaponAbility
{
	[AbilityAttrib(3)]
	public AbilityStat buff = new AbilityStat();

	[AbilityAttrib(4)]
	public AbilityStat duration = new AbilityStat();

	public override void Spread()
	{
		base.Spread();

		collect = root.actionDone.Listen(val =>
		                                 {
			                                 var subval = val as Actions.DamageEnemiesWeapon;
			                                 if (subval != null && subval.damageDone.critical)
			                                 {
				                                 var affect = new DurationAffect(duration.value, root);
				                                 // With buff 2 the multiplier is 0.5, and each crit
				                                 // creates its own DurationAffect as the affect's
				                                 // source.
				                                 subval.damageDone.unit.chargeMultiplier.Affect(affect, 1 / buff.value);
			                                 }
				});
	}
}
