/*
 * IcicleBow fires a sequence of icicles at the side enemies, padding the list with the front unit
 * so that at least two shots are fired. Each shot is damage against a slot, which falls back to
 * the front unit if the slot's unit has no hp left when the shot resolves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class IcicleBow : DamageAbility {
    public override IEnumerator Push() {
        // With no side enemies the list becomes [front, front]; with one it becomes [side, front].
        var targets = root.enemies.sideEnemies.ToList();
        while (targets.Count < 2) targets.Add(root.enemies.front);
        // A two-shot volley uses the shorter animation and the "2hit" trigger. Anything longer
        // uses 2.3 seconds and "3hit".
        var animator = root.view.ApplyEffectToSquad("Ice_bow", targets.Count == 2 ? 1.8f : 2.3f);
        animator.SetTrigger("appear");
        yield return root.view.GetWait(0.25f);
        animator.SetTrigger(targets.Count == 2 ? "2hit" : "3hit");
        foreach (var unit in targets) {
            yield return root.view.GetWait(0.5f);
            // Null or dead entries are skipped, which also covers a missing front unit used as
            // padding.
            if (unit != null && unit.isAlive) {
                var action = new IcicleBowAction(unit.position.value, Hit(), this);
                yield return action;
                // The splash plays at the unit that actually resolved, which may differ from the
                // unit aimed at.
                root.view.ApplyEffectToSlot("Ice_hit_splash", action.resolvedTarget.position.value);
            }
        }
        yield return root.view.GetWait(targets.Count == 2 ? 0.2f : 1f);
        animator.Recycle();
    }

    public class IcicleBowAction : TargetedAction {
        public IcicleBowAction(int intarget, HitInfo hitinfo, BaseAbility src) :
            base(intarget, hitinfo, src) {}

        public override IEnumerator Do(InstanceController ic, Unit target) {
            yield return new Actions.DamageEnemies(target.hp.value > 0 ? target : ic.enemies.front, hit);
        }
    }
}
