/*
 * Each enemy swap grants critCount guaranteed critical melee hits, but the streak ends once a hit
 * lands on a different unit than the last crit. Spread resets the counter on every swap and
 * registers a melee hit processor that spends it.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class SomeStick:WeaponAbility
{
	private int _critCount;
	private bool isActivate;
	private string lastTarget;

	[AbilityAttrib(3)]
	public AbilityStat critCount = new AbilityStat();

	public override void Spread()
	{
		base.Spread();

		collect = root.enemies.swapStream.Listen(val => 
		                                         {
			                                         _critCount = (int) critCount.value;
													 lastTarget = String.Empty;
												 });

		root.meleeHitProcessor.Affect(this, hit =>
		                                    {
				                                    // Right after a swap lastTarget is empty, so the
				                                    // first hit on any unit keeps the counter. Later
				                                    // hits compare the unit's hash code as a string.
				                                    if (lastTarget != String.Empty)
				                                    {
					                                    if (hit.unit.GetHashCode().ToString() != lastTarget)
					                                    {
						                                    _critCount = 0;
					                                    }
				                                    }
				                                    

				                                    if (_critCount > 0)
				                                    {
					                                    hit.info.guaranteeCrit = true;
	                                       				_critCount--;
														lastTarget = hit.unit.GetHashCode().ToString();
				                                    }

				                                    return hit;
			                                    });
	}
}
