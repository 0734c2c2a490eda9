/*
 * Runs the inherited heal to completion, then deals DamageEnemies damage equal to damageCoef of
 * the caster's maxHp; with maxHp 200 and .20 that is 40.
 */
using System;
using System.Collections;

namespace EnemyAbilities
{
    [Serializable]
    public class BloodTransfusion : HealOther
    {
        public float damageCoef = .20f;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);
            yield return new Actions.DamageEnemies(e, new HitInfo {damage = e.maxHp.value * damageCoef});
        }
    }
}
