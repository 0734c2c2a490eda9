/*
 * Piranhas queues a PiranhasAction. Show picks a "fail" animation for a target with TurtleEffect
 * or FullInvulnerability and a "normal" one otherwise. Do waits 0.25 s and sends the damage in
 * either case.
 */
using MsgPack.Serialization;
using System;
using System.Collections;

[Serializable]
class Piranhas : DamageAbility
{
    public override IEnumerator Push()
    {
        root.PushCommand(new PiranhasAction(target, Hit(), this));
        yield break;
    }

    public class PiranhasAction : TargetedAction
    {
        public PiranhasAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) : base(intarget, hitinfo, src) { }

        public override IEnumerator Show(InstanceController ic, Unit target)
        {
            var fx = ic.view.ApplyEffectToEnemy("Piranhas", target.position.value, 2.4f);
            if (target.HasEffect<TurtleEffect>() || target.HasEffect<FullInvulnerability>())
                fx.SetTrigger("fail");
            else
                fx.SetTrigger("normal");
            yield break;
        }

        public override IEnumerator Do(InstanceController ic, Unit target)
        {
            yield return ic.view.GetWait(0.25f);
            yield return new Actions.DamageEnemies(target, hit);
        }
    }
}
