/*
 * Boomerang pulls the chosen enemy to the front, then damages both it and the unit that held the
 * front before the swap. If the target was already in front, only that one unit is hit.
 */
using System;
using System.Collections;
using System.Linq;

[Serializable]
public class Boomerang : DamageAbility {

	public override IEnumerator Push() {
        yield return new BoomerangAction(target, Hit(), this);
    }

    public class BoomerangAction : TargetedAction {
        public BoomerangAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) :
            base(intarget, hitinfo, src) {}

        public override IEnumerator Show(InstanceController ic, Unit target) {
            ic.view.ApplyEffectToEnemy("backstab", target.position.value, 1.19F);
            yield return ic.view.GetWait(0.7F);
        }

        public override IEnumerator Do(InstanceController ic, Unit target) {
            // The front unit is captured before the swap, so the old front can still be damaged
            // afterwards.
            var oldTarget = ic.enemies.front;
            if (oldTarget != target)
                yield return new Actions.SwapTwoAction { slot1 = ic.enemies.front.position.value, slot2 = target.position.value };
            // ToList snapshots the one or two units first, so deaths during damage do not change
            // the loop.
            foreach (var e in ic.enemies.aliveEnemies.Where(e => e == target || e == oldTarget).ToList()) 
                yield return new DamageAvoidable(e.position.value, hit, source);
        }
    }
}
