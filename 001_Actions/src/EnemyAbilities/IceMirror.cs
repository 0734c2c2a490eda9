/*
 * Gives the casting enemy a new Evasion effect and ends immediately, without waiting.
 */
using System;
using System.Collections;
using Actions;

namespace EnemyAbilities
{
    [Serializable]
    public class IceMirror : EnemyAbility
    {
        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            e.PushEffect(new Evasion());
            yield break;

        }
    }
}
