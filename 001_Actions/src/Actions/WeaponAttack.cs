/*
 * A melee weapon attack. It resolves targets from the ability target and stops if there are none.
 * It starts the melee animation through the view without waiting for it, and, when canApply is
 * set, runs Do. By default Do yields a weapon damage action on the targets. Show and Do can be
 * overridden to change the animation or the effect.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;


namespace Actions
{
	public class WeaponAttack : TargetedAction
	{
		protected BearStrikeAnimationType side;
		protected AbilityTarget abilityTarget;

		public WeaponAttack(AbilityTarget target, HitInfo hitInfo, BaseAbility src, BearStrikeAnimationType animationSide) : base(target, hitInfo, src)
		{
			side = animationSide;
			abilityTarget = target;
		}

		public override bool sequential
		{
			get
			{
				return true;
			}
		}

		public override bool timeBlocking
		{
			get
			{
				return true;
			}
		}

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			var enemies = ResolveTarget(ic);
			if (enemies == null || enemies.Count() == 0)
			{
				yield break;
			}
			// Show goes to the view's Execute rather than being yielded, so the damage below is
			// not held back by the animation.
			ic.view.Execute(Show(ic, enemies));
			if (canApply)
				yield return new ActionProcess(Do(ic, enemies), ic);
		}

		public virtual IEnumerator Show(InstanceController ic, IEnumerable<Unit> targets)
		{
			// ShowMeleeAttack returns the duration that is then waited on.
			yield return ic.view.GetWait(ic.view.ShowMeleeAttack(side));
		}

		public virtual IEnumerator Do(InstanceController ic, IEnumerable<Unit> targets)
		{
			yield return new DamageEnemiesWeapon(targets, hit);
		}

		/// <summary>
		/// All hits every alive enemy, BackRow the side enemies, RandomSingle one random enemy, and
		/// any other value the front enemy.
		/// </summary>
		public IEnumerable<Unit> ResolveTarget(InstanceController ic)
		{
			switch (abilityTarget)
			{
				case AbilityTarget.All:
					return ic.enemies.aliveEnemies;
				case AbilityTarget.BackRow:
					return ic.enemies.sideEnemies;
				case AbilityTarget.RandomSingle:
					return ic.enemies.random.Lift();
				default:
					return ic.enemies.front.Lift();
			}
		}
	}
}
