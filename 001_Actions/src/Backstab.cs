/*
 * Backstab queues a BackstabAction on root. The action's Show and Do run on matching timelines:
 * after 0.7 s the effect freezes the target's view while Do deals the damage, and 0.25 s later the
 * target is unfrozen. A hit that deals nonzero damage may also interrupt the target, using the
 * ability's power and stun duration.
 */
using System;
using MsgPack.Serialization;

[Serializable]
class Backstab : DamageAbility
{
    [AbilityAttrib(4)]
    public Stats.ProcChance interruptPower = new Stats.ProcChance();
    [AbilityAttrib(5)]
    public Stats.StunDuration duration = new Stats.StunDuration();

    public override System.Collections.IEnumerator Push()
    {
        root.PushCommand(new BackstabAction(target , Hit(), this));
        yield break;
    }

    public class BackstabAction : TargetedAction
    {
        public BackstabAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) : base(intarget, hitinfo, src) { }

        public override System.Collections.IEnumerator Show(InstanceController ic, Unit target)
        {
            ic.view.ApplyEffectToEnemy("backstab", target.position.value, lifeTime: 1.19f);
            yield return ic.view.GetWait(0.7f);
            // The freeze and unfreeze are skipped for a unit that died in the meantime.
            if (target.isAlive) ic.view.FreezeEnemy(target, true, false);
            yield return ic.view.GetWait(0.25f);
            if (target.isAlive) ic.view.FreezeEnemy(target, false, true);
        }

        public override System.Collections.IEnumerator Do(InstanceController ic ,Unit target)
        {
            var actual = source as Backstab;
            yield return ic.view.GetWait(0.7f);
            var damage = new Actions.DamageEnemies(target, hit);
            yield return damage;
            // The interrupt needs nonzero damage and a roll at or below interruptPower, so a value
            // of 0.3 interrupts on a roll of 0.2 but not on 0.5.
            if (damage.damageDone.damage != 0 && ic.RandomRange(0f, 1f) <= actual.interruptPower.value)
                yield return new Actions.Interrupt(target, actual.power.value, actual.duration.value);
            yield return ic.view.GetWait(0.25f);
        }
    }
}
