/*
 * Gives the casting enemy a BuffAttackRate effect lasting duration, then yields once so the
 * coroutine ends after one step.
 */
using System;
using System.Collections;
using Actions;
using UnityEngine.Assertions;

namespace EnemyAbilities
{
    [Serializable]
    public class AttackRate : EnemyAbility
    {
        public float duration;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            e.PushEffect(new BuffAttackRate() {duration = duration});
            yield return null;
        }
    }
}
