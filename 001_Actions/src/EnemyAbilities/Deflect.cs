/*
 * Pushes a DeflectEffect carrying damagePercent and duration onto the casting enemy, .05 for 10
 * with the defaults, and ends at once.
 */
using System;
using System.Collections;

namespace EnemyAbilities
{
    [Serializable]
    public class Deflect : EnemyAbility
    {
        [AbilityAttrib(0), IsPercentValue]
        public float damagePercent = .05f;

        [AbilityAttrib(1)]
        public float duration = 10;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            e.PushEffect(new DeflectEffect {duration = duration, damagePercent = damagePercent});
            yield break;
        }
    }
}
