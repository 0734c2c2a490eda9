/*
 * When any enemy dies, sets the shared minimum damage buff to buff for the next duration attacks,
 * then puts back the value saved at Spread. Spread records the old buff and subscribes to enemy
 * deaths, and PushAttack counts the hits down. Each change refreshes the player's mana stream.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CrystallTraitor:WeaponAbility
{
	private bool isActivate;
	private int hitCount;
	private float oldMinBuff;

	[AbilityAttrib(3)] 
	public AbilityStat buff = new AbilityStat();

	[AbilityAttrib(4)] 
	public AbilityStat duration = new AbilityStat();
	

	public override void Spread()
	{
		base.Spread();
		oldMinBuff = root.minDamageBuff.value;
		collect = root.enemies.enemyDead.Listen(val =>
		                                        {
			                                        isActivate = true;
													// A new kill restarts the count at duration rather
													// than adding to what is left.
													hitCount = (int)duration.value;
													
													root.minDamageBuff.value = buff.value;
													root.player.mana.UpdateStream();
												});

	}

	public override IEnumerator PushAttack(int attackNumber)
	{
		var hit = Hit();

		if (isActivate && hitCount > 0)
		{
			hitCount--;

			if (hitCount <= 0)
			{
				isActivate = false;
				root.minDamageBuff.value = oldMinBuff;
				root.player.mana.UpdateStream();
			}
		}

		yield return new Actions.WeaponAttack(target, hit, this, GetSequencedSide(attackNumber));
	}
}
