/*
 * Weapon ability that multiplies attack damage by buff when the first target is frozen. PushAttack
 * yields an IceAxeAttack, whose Do reads the Freeze effect when the attack runs and then yields
 * the weapon damage action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class IceAxe:WeaponAbility
{
	[AbilityAttrib(3)]
	public Stats.DamageBuff buff = new Stats.DamageBuff();

	public override IEnumerator PushAttack(int attackNumber)
	{
		yield return new IceAxeAttack(target, Hit(), GetSequencedSide(attackNumber), this);
	}
	
	public class IceAxeAttack:Actions.WeaponAttack
	{
		private IceAxe source;
		public IceAxeAttack(AbilityTarget target, HitInfo hitInfo, BearStrikeAnimationType animationSide, BaseAbility src)
			: base(target, hitInfo, src, animationSide)
		{
			source = src as IceAxe;
		}
		
		public override IEnumerator Do(InstanceController ic, IEnumerable<Unit> targets)
		{
			Freeze frost = targets.First().GetEffect<Freeze>();
			if (frost != null)
			{
				// This is a multiplier: damage 10 with buff 1.5 becomes 15.
				hit.damage *= source.buff.value;
			}
			
			yield return new Actions.DamageEnemiesWeapon(targets, hit);
		}
	}
}
