/*
 * OrbitalStrike seeks the enemy carrying the most purgeable positive effects. It strips those
 * effects, then deals damage. Its effectiveness rating uses the same test as its targeting, so it
 * is optimal exactly when at least one such effect exists.
 */
using System;
using System.Collections;
using System.Linq;

[Serializable]
public class OrbitalStrike : DamageAbility {
    [AbilityAttrib(4)]
    public Stats.ProcChance purgePower = new Stats.ProcChance();

    public override IEnumerator Push() {
        yield return new OrbitalStrikeAction(target, Hit(), this);
    }

    public override void CheckEffectiveness(InstanceController ic) {
        isEffective.value = ic.enemies.aliveEnemies.Any(e => e.effects.Any(eff => eff.isPositive && eff.canBePurged)) ? Efficiency.Optimal : Efficiency.Working;
    }

    public class OrbitalStrikeAction : TargetedAction {
        public OrbitalStrikeAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) :
            base(intarget, hitinfo, src) {
            // This target chooser is assigned inside the constructor, so it belongs to each action
            // created.
            resolve = controller => {
                var max = 0;
                Unit result = null;
                foreach (var unit in controller.enemies.aliveEnemies) {
                    var count = unit.effects.Count(ef => ef.isPositive && ef.canBePurged);
                    // The strict comparison keeps the first unit found on ties. With counts of 1,
                    // 3 and 3, the second unit is chosen.
                    if (max < count) {
                        max = count;
                        result = unit;
                    }
                }
                // When no enemy has a purgeable buff, max stays 0 and a random enemy is picked
                // instead.
                return result ?? controller.enemies.random;
            };
        }

        public override IEnumerator Do(InstanceController ic, Unit target) {
            var actual = source as OrbitalStrike;
            // Purging runs before damage, so buffs removed here cannot affect the hit that
            // follows.
            yield return new Actions.ClearMonsterEffect(target, actual.power.value, actual.purgePower.value);
            yield return new Actions.DamageEnemies(target, hit);
            yield break;
        }

        public override IEnumerator Show(InstanceController ic, Unit target) {
            ic.view.ApplyEffectToSlot("Orbital_lazer", target.position.value, false, 2.5f);
            yield break;
        }
    }
}
