/*
 * Boosts melee damage as the player loses health. Health is split into slices of max HP times
 * chargeInterval, and each lost slice adds buff times the hit's damage. Spread recomputes the
 * lost-slice count on every health change and registers a melee hit processor that applies it.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class GordonsLegasy:WeaponAbility
{
	private int times;
	[AbilityAttrib(3)] [IsPercentValue]
	public AbilityStat buff = new AbilityStat();

	[AbilityAttrib(4)] [IsPercentValue]
	public AbilityStat chargeInterval = new AbilityStat();

	public override void Spread()
	{
		base.Spread();
		
		collect = root.player.health.Bind(val =>
		                                  {
			                                  var maxTimes = (int) (root.player.maxHp.value / (root.player.maxHp.value * chargeInterval.value));
			                                  var currTimes = (int) (val / (root.player.maxHp.value * chargeInterval.value));
			                                  
			                                  // With chargeInterval 0.25, max HP 100 and health
			                                  // 60, maxTimes is 4, currTimes is 2 and times is 2.
			                                  times = maxTimes - currTimes;
		                                  });
		
		root.meleeHitProcessor.Affect(this, hit =>
		                                   {
			                                   hit.damage += hit.damage * buff.value * times;
			                                   return hit;
		                                   });
	}
}
