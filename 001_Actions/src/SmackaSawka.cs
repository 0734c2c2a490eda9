/*
 * Weapon ability whose hits grow as the first target loses health. The target's max HP is split
 * into chargeInterval-sized slices, and each fully lost slice adds buff times the hit's damage.
 * The count is computed when the attack runs and stored back into the ability's times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class SmackaSawka:WeaponAbility
{
	private int times;
	[AbilityAttrib(3)] [IsPercentValue]
	public AbilityStat buff = new AbilityStat();

	[AbilityAttrib(4)] [IsPercentValue]
	public AbilityStat chargeInterval = new AbilityStat();

	public override IEnumerator PushAttack(int attackNumber)
	{
		yield return new SmackaSawkaAttack(target, Hit(), GetSequencedSide(attackNumber), this);
	}
	
	public class SmackaSawkaAttack:Actions.WeaponAttack
	{
		private SmackaSawka source;
		public SmackaSawkaAttack(AbilityTarget target, HitInfo hitInfo, BearStrikeAnimationType animationSide, BaseAbility src)
			: base(target, hitInfo, src, animationSide)
		{
			source = src as SmackaSawka;
		}
		
		public override IEnumerator Do(InstanceController ic, IEnumerable<Unit> targets)
		{
			var e = targets.First();
			var maxTime = (int) (e.maxHp.value / (e.maxHp.value * source.chargeInterval.value));
			var curent = (int) (e.hp.value / (e.maxHp.value * source.chargeInterval.value));
			if (curent != maxTime)
			{
				// A partly lost slice counts as still held. With interval 0.25, max HP 100 and hp
				// 60, maxTime is 4 and curent 2 becomes 3, giving times 1, while at full health
				// times is 0.
				curent++;
			}

			source.times = maxTime - curent;
			hit.damage += hit.damage * source.buff.value * source.times;
			
			yield return new Actions.DamageEnemiesWeapon(targets, hit);
		}
	}
}
