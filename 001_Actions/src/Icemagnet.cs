/*
 * Icemagnet pulls a targeted enemy to the front slot, then tries to freeze it with the ability's
 * duration, power and chance.
 */
using System;
using System.Collections;

[Serializable]
public class Icemagnet : DamageAbility {
	[AbilityAttrib(4)]
	public Stats.FreezeDuration duration = new Stats.FreezeDuration();
	[AbilityAttrib(5)]
	public Stats.FreezeChance chance = new Stats.FreezeChance();
	public override IEnumerator Push() {
		yield return new IcemagnetAction(target, Hit(), this);
	}

	public class IcemagnetAction : TargetedAction {
		public IcemagnetAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) :
			base(intarget, hitinfo, src) {}

		public override IEnumerator Show(InstanceController ic, Unit target) {
			// Only targets in slot 1 or 2 get a visual, mirrored according to the side; other
			// slots show nothing.
			if (target.position.value == 1)
				ic.view.ApplyEffectToSquad("Ice_magnet", 1.7F);
			else if(target.position.value == 2)
				ic.view.ApplyEffectToSquad("Ice_magnet_flip", 1.7F);
			yield break;
		}

		public override IEnumerator Do(InstanceController ic, Unit target) {
			var actual = source as Icemagnet;
			yield return ic.view.GetWait(1.5F);
            // The swap is skipped when only one enemy remains or the target has died. The freeze
            // attempt still follows in both cases.
            if (ic.enemies.count > 1 && target.isAlive) {
                // Moves the target to slot 0, the front position.
                ic.enemies.Swap(target.position.value, 0, true, false, source);
                yield return new BattleWait(1);
            }
			target.Freeze(actual.duration.value, actual.power.value, actual.chance.value);
		}
	}
}
