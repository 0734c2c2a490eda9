/*
 * Extinguisher damages every living enemy. Then, on each survivor that burns, it strips all
 * purgeable positive effects and one Fire effect. It is rated optimal when a burning enemy carries
 * such a buff.
 */
using System;
using System.Collections;
using System.Linq;

[Serializable]
public class Extinguisher : DamageAbility {

    public override IEnumerator Push() {
		yield return new ExtinguisherAction(target, Hit(), this);
	}

    public override void CheckEffectiveness(InstanceController ic) {
        isEffective.value = ic.enemies.aliveEnemies.Where(e => e.effects.Any(eff => eff is Fire)).Any(e => e.effects.Any(eff => eff.canBePurged && eff.isPositive)) ? Efficiency.Optimal : Efficiency.Working;
    }

	public class ExtinguisherAction : TargetedAction {
		public ExtinguisherAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) :
			base(intarget, hitinfo, src) {}

		public override IEnumerator Do(InstanceController ic, Unit target) {
            yield return new Actions.DamageEnemies(ic.enemies.aliveEnemies, hit);
			// The list is taken after damage, so enemies killed by the hit are skipped.
			var enemies = ic.enemies.aliveEnemies.Where(enemy => enemy.effects.Any(eff => eff is Fire)).ToList();
			foreach (Unit unit in enemies) {
				// The loop runs over a copy, because effects are removed from the collection while
				// it is walked.
				unit.effects.ToList().ForEach(eff => {
					if (eff != null && eff.canBePurged && eff.isPositive && !(eff is Fire)) {
						unit.effects.Remove(eff);
					}
				});
				// Only the first Fire found is removed, so a unit with several Fire effects keeps
				// the rest.
				unit.effects.Remove(unit.effects.FirstOrDefault(val => val is Fire));
			}
			yield break;
		}

		public override IEnumerator Show(InstanceController ic, Unit target) {
            // The visual plays on all living enemies, not only on the target.
            foreach (var unit in ic.enemies.aliveEnemies) {
                ic.view.ApplyEffectToEnemy("Extinguisher", unit.position.value, 2F);
            }
			yield break;
		}
	}
}
