/*
 * After a damage action whose hit has source damage and colour both equal to 0, the next duration
 * melee hits gain buff times their damage. Spread arms this from finished actions and registers a
 * melee hit processor that spends it.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class RunicSword : WeaponAbility
{
	[AbilityAttrib(3)] [IsPercentValue] 
	public AbilityStat buff = new AbilityStat();

	[AbilityAttrib(4)] 
	public AbilityStat duration = new AbilityStat();

	private bool isActivate;
	private int _duration;

	public override void Spread()
	{
		base.Spread();

		collect = root.actionDone.Listen(val =>
		                                 {
			                                 if (val is Actions.DamageEnemies)
			                                 {
				                                 var info = ((Actions.DamageEnemies) val).hit;
				                                 // Each value is cast to int, so only values equal to
				                                 // 0 arm the buff, and a new match resets the count
				                                 // to duration.
				                                 if ((int) info.sourceDamage == 0 && (int) info.color == 0)
				                                 {
					                                 isActivate = true;
					                                 _duration = (int)duration.value;
				                                 }
			                                 }
		                                 });
		
		root.meleeHitProcessor.Affect(this, hit =>
		      {
			      if (isActivate && _duration > 0)
			      {
				      hit.damage += hit.damage * buff.value;
				      _duration--;
			      }
			      else
			      {
				      // When the count runs out, the flag is cleared on the next hit, which gets
				      // no bonus.
				      isActivate = false;
			      }

			      return hit;
		      });
	}
}
