/*
 * Shotgun returns its action from Push instead of queuing it on root. Do waits, deals the hit, and
 * then sets the target on fire with a damage-over-time effect built from the ability's total dot
 * damage, duration and crit stats. Show plays the blast, waits 0.9 s, shakes the camera and adds
 * wound effects.
 */
using MsgPack.Serialization;
using System;
using System.Collections;

[Serializable]
internal class Shotgun : DamageAbility
{
    [AbilityAttrib(4), IsDamage]
    public Stats.TotalDotDamage dotFullDamage = new Stats.TotalDotDamage();

    [AbilityAttrib(5)]
    public Stats.BurnDuration duration = new Stats.BurnDuration();

    public override IEnumerator Push()
    {
        yield return new ShotgunAction(target, Hit(), this);
    }

    public class ShotgunAction : TargetedAction
    {
        public ShotgunAction(AbilityTarget intarget, HitInfo hitinfo, Shotgun src) : base(intarget, hitinfo, src) { }

        public override IEnumerator Do(InstanceController ic, Unit target)
        {
            var actualAbility = source as Shotgun;
            yield return new BattleWait(1);
            var dmg = new Actions.DamageEnemies(target, hit);
            yield return dmg;
            // The burn is applied after the hit, whatever the hit actually did.
            target.ApplyDot( ic.NewEnemyEffect<Fire>(), actualAbility.dotFullDamage.value, actualAbility.duration.value, actualAbility.critChance.value, actualAbility.critMultiplier.value);
        }

        public override IEnumerator Show(InstanceController ic, Unit target)
        {
            ic.view.ApplyEffectToSquad("shotgun", 1f);
            yield return new BattleWait(0.9f);
            ic.view.ShakeCamera();
            ic.view.ApplyEffectToEnemy("Shotgun_wounds", target.position.value, 0.5f);
        }
    }
}
