/*
 * Puts a DamageReductionEnemyEffect on the caster, and refuses to cast while any living enemy is
 * already casting Curse or carries that effect.
 */
using System;
using System.Collections;
using System.Linq;

namespace EnemyAbilities
{
    [Serializable]
    public class Curse : EnemyAbility
    {
        [AbilityAttrib(0), IsPercentValue]
        public float damageReduction = .5f;

        [AbilityAttrib(1)]
        public float duration = 10;

        /// <summary>
        /// Checking both the cast in progress and the active effect stops a second Curse from
        /// stacking on a running one.
        /// </summary>
        public override bool Forbidden(Unit e, InstanceController ic)
        {
            return base.Forbidden(e, ic) || ic.enemies.aliveEnemies.Any(unit => unit.castingAbility.value is Curse || unit.effects.Any(ef=>ef is DamageReductionEnemyEffect));
        }

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            e.PushEffect(new DamageReductionEnemyEffect {damageReduction = damageReduction, duration = duration});
            yield break;
        }
    }
}
