/*
 * JackHammer strikes one target repeatedly, with a short pause between blows. The number of blows
 * comes from the ability's strike count.
 */
using System;
using System.Collections;

[Serializable]
public class JackHammer : DamageAbility {
	[AbilityAttrib(4)]
	public Stats.ProcChance purgePower = new Stats.ProcChance();
	[AbilityAttrib(5)]
	public Stats.InterruptPower stunPower = new Stats.InterruptPower();
	[AbilityAttrib(6)]
	public Stats.StunDuration duration = new Stats.StunDuration();
	public override IEnumerator Push() {
		yield return new JackHammerAction(target, Hit(), this);
	}

	public class JackHammerAction : TargetedAction {
        
		public JackHammerAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) :
			base(intarget, hitinfo, src) {}

		public override IEnumerator Do(InstanceController ic, Unit target) {
			var abil = source as JackHammer;
			// The count is truncated, so 2.9 gives 2 blows, and a count below 1 gives none. Every
			// blow reuses the same hit.
			for (int i = 0; i < (int)abil.strikeCount.value; i++) {
				yield return new Actions.DamageEnemies(target, hit);
				yield return ic.view.GetWait(0.3F);
			}
			yield break;
		}

		/// <summary>
		/// The visual lasts 1.5 seconds, but Show waits only 0.5 before returning.
		/// </summary>
		public override IEnumerator Show(InstanceController ic, Unit target) {
			ic.view.ApplyEffectToEnemy("Jackhammer", target.position.value, 1.5F);
			yield return ic.view.GetWait(0.5F);
			yield break;
		}
	}
}
