/*
 * Bat queues a BatAction that has no visuals. After a one-unit wait it damages the target and then
 * reshuffles the enemy line with a swap whose slots depend on how many enemies there are.
 */
using System.Collections;
using MsgPack.Serialization;
using System;

[Serializable]
class Bat : DamageAbility
{
    public override IEnumerator Push()
    {
        root.PushCommand(new BatAction(target, Hit(), this));
        yield break;
    }

    public class BatAction : TargetedAction
    {
        public BatAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src)
            : base(intarget, hitinfo, src)
        {
        }

        public override IEnumerator Show(InstanceController ic, Unit target)
        {
            yield break;
        }

        public override IEnumerator Do(InstanceController ic, Unit target)
        {
            yield return new BattleWait(1);
            yield return new Actions.DamageEnemies(target, hit);
            // With two enemies the first two alive enemies trade places.
            if (ic.enemies.count == 2)
            {
                yield return new Actions.SwapTwoAction { slot1 = ic.enemies.aliveEnemies[0].position.value, slot2 = ic.enemies.aliveEnemies[1].position.value, source = this.source };
            }
            else if (ic.enemies.count == 3)
            {
                // With three enemies the first alive enemy swaps with the second of two indices
                // drawn from the range 3 by the controller's random.
                var slots = Utils.RandomNonoverlappedIndices(2, 3, ic.random);
                yield return new Actions.SwapTwoAction { slot1 = ic.enemies.aliveEnemies[0].position.value, slot2 = slots[1], source = this.source };
            }
        }
    }
}
