/*
 * Cannon queues a CannonAction. Its Show plays a squad effect. After 0.7 s, Do first swaps the
 * target with a random side enemy when at least two enemies exist, then damages the same Unit
 * object in whatever slot it now holds.
 */
using MsgPack.Serialization;
using System;
using System.Collections;

[Serializable]
internal class Cannon : DamageAbility
{
    public override IEnumerator Push()
    {
        root.PushCommand(new CannonAction(target, Hit(), this));
        yield break;
    }

    public class CannonAction : TargetedAction
    {
        public CannonAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility source) : base(intarget, hitinfo, source)
        {
        }

        public override IEnumerator Show(InstanceController ic, Unit target)
        {
            ic.view.ApplyEffectToSquad("Naval_cannon", 1.3f);
            yield break;
        }

        public override IEnumerator Do(InstanceController ic, Unit target)
        {
            yield return ic.view.GetWait(0.7f);
            // With a single enemy there is no swap and only the damage applies.
            if (ic.enemies.count >= 2)
            {
                yield return new Actions.SwapTwoAction { slot1 = target.position.value, slot2 = ic.enemies.randomSideEnemy.position.value, source = this.source };
            }
            yield return new Actions.DamageEnemies(target, hit);
        }
    }
}
