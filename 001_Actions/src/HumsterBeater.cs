/*
 * Weapon ability whose attacks deal buff extra flat damage when the first target carries a
 * SiegeEffect. PushAttack yields a HumsterAttack, which checks for the effect when the attack runs
 * and then yields the weapon damage action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class HumsterBeater:WeaponAbility
{
	[AbilityAttrib(3)] [IsDamage]
	public Stats.DamageBuff buff = new Stats.DamageBuff();

	public override IEnumerator PushAttack(int attackNumber)
	{
		yield return new HumsterAttack(target, Hit(), GetSequencedSide(attackNumber), this);
	}
	
	public class HumsterAttack:Actions.WeaponAttack
	{
		private HumsterBeater source;
		public HumsterAttack(AbilityTarget target, HitInfo hitInfo, BearStrikeAnimationType animationSide, BaseAbility src)
			: base(target, hitInfo, src, animationSide)
		{
			source = src as HumsterBeater;
		}
		
		public override IEnumerator Do(InstanceController ic, IEnumerable<Unit> targets)
		{
			// Only the first target is checked, but the bonus goes into the single hit dealt to
			// all targets.
			SiegeEffect siege = targets.First().GetEffect<SiegeEffect>();
			if (siege != null)
			{
				hit.damage += source.buff.value;
			}
			
			yield return new Actions.DamageEnemiesWeapon(targets, hit);
		}
	}
}
