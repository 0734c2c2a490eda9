/*
 * Builds a Sticky enemy effect for duration with devider set from debuff, 4 by default, and waits
 * on a PushEnemyEffect that applies it to the caster.
 */
using System;
using System.Collections;
using Actions;
using UnityEngine.Assertions;

namespace EnemyAbilities
{
    [Serializable]
    public class StickyWeapon : EnemyAbility
    {
        [AbilityAttrib(0)]
        public float duration;

        [AbilityAttrib(1)]
        float debuff = 4;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            var eff = ic.NewEnemyEffect<Sticky>(duration, 99999);
            eff.devider = debuff;
            yield return new PushEnemyEffect(eff, e, 1);
        }
    }
}
