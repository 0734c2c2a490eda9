/*
 * Counts melee hits and, after chargeInterval of them, multiplies the damage of the next
 * buffDuration hits by mult. Spread resets both counters and registers the melee hit processor
 * that drives this cycle.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class SpikeHammer:WeaponAbility
{
	private int curr;
	private int charged;
	
	[AbilityAttrib(3)]
	public Stats.Duration chargeInterval = new Stats.Duration();
	
	[AbilityAttrib(4)]
	public Stats.DamageBuff buffDuration = new Stats.DamageBuff();
	
	[AbilityAttrib(5)]
	public Stats.DamageBuff mult = new Stats.DamageBuff();

	public override void Spread()
	{
		base.Spread();

		curr = 0;
		charged = 0;

		root.meleeHitProcessor.Affect(this, hit =>
		                                    {
												if (charged > 0)
												{
													charged--;
													hit.damage *= mult.value;
													return hit;
												}
												else if (curr == chargeInterval.value)
												{
													charged = (int)buffDuration.value;
													curr = 0;
												}
												
												curr++;
												return hit;
		                                    });
	}
}
