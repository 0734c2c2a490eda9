/*
 * IronBall crushes one target. The hit multiplier becomes tankMultiplier when the target's role is
 * Tank or Champion. It is rated optimal when the front enemy is a Tank that is not fully
 * invulnerable.
 */
using System;
using System.Collections;
using System.Linq;

[Serializable]
public class IronBall : DamageAbility {
    [AbilityAttrib(4)]
    public float tankMultiplier = 0.5F;
    public override IEnumerator Push() {
        yield return new IronBallAction(target, Hit(), this);
    }

    public override void CheckEffectiveness(InstanceController ic) {
        // The rating checks only the Tank role, while the multiplier below also applies to
        // Champions.
        isEffective.value = ic.enemies.front != null && !ic.enemies.front.effects.OfType<FullInvulnerability>().Any() && ic.enemies.front.mi.role == Role.Tank ? Efficiency.Optimal : Efficiency.Working;
    }

    public class IronBallAction : TargetedAction {
        public IronBallAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) :
            base(intarget, hitinfo, src) {}
        /// <summary>
        /// This overload targets a slot index directly rather than an AbilityTarget.
        /// </summary>
        public IronBallAction(int intarget, HitInfo hitinfo, BaseAbility src) :
            base(intarget, hitinfo, src) {}

        public override IEnumerator Do(InstanceController ic, Unit target) {
            yield return ic.view.GetWait(0.65F);
            var ironBall = source as IronBall;
            if (target.mi.role == Role.Tank || target.mi.role == Role.Champion) {
                // With the default 0.5, the hit's multiplier becomes 0.5 for these roles. The
                // change is written into this action's hit object.
                hit.multiplier = ironBall.tankMultiplier;
            }
            yield return new Actions.DamageEnemies(target, hit);
        }

        public override IEnumerator Show(InstanceController ic, Unit target) {
            ic.view.ApplyEffectToEnemy("Spike_ball", target.position.value, 2F);
            yield break;
        }
    }
}
