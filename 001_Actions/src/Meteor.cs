/*
 * Meteor hits one enemy after a short delay and leaves a lava pool on that enemy's slot. The pool
 * deals damage over time for the stated duration.
 */
using System;
using System.Collections;

[Serializable]
public class Meteor : DamageAbility {
	[AbilityAttrib(4)]
	public Stats.Duration duration = new Stats.Duration();
	[AbilityAttrib(5)]
	public Stats.TotalDotDamage dotDamage = new Stats.TotalDotDamage();
	
	public override IEnumerator Push() {
		yield return new MeteorAction(target, Hit(), this);
	}

	public class MeteorAction : TargetedAction {
        
		public MeteorAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) :
			base(intarget, hitinfo, src) {}

		public override IEnumerator Do(InstanceController ic, Unit target) {
			var actual = source as Meteor;
			yield return ic.view.GetWait(0.6F);
			// Direct damage lands before the pool is created.
			yield return new Actions.DamageEnemies(target, hit);
			// The effect is bound to the slot number, not to the unit, so it keeps hurting whoever
			// occupies that slot.
			SlotDot effect = new SlotDot {
				damage = actual.dotDamage.value,
				duration = actual.duration.value,
				slot = target.position.value,
				effectName = "Meteor_lava_pool",
				fakeEffectIcon = "burn_status"
			};
			ic.PushEffect(effect);
		}

		public override IEnumerator Show(InstanceController ic, Unit target) {
			ic.view.ApplyEffectToEnemy("Meteor", target.position.value, 2F);
			yield break;
		}
	}
}
