/*
 * TargetedAction is the base for actions aimed at one enemy. A constructor installs resolve,
 * Prepare stores its result in resolvedTarget, and ApplyCoro runs only for a target that exists
 * and is alive. ApplyCoro starts Show on the view without awaiting it, then awaits Do through an
 * ActionProcess, so Do's own waits must line up with Show's timing.
 */
using System;
using System.Collections;
using System.Linq;

public class TargetedAction : BattleAction
{
    public BaseAbility source;
    protected HitInfo hit;
    protected AbilityTarget target;
    public Func<InstanceController, Unit> resolve = null;
    public Unit resolvedTarget;
    public bool canShow = true;
    public bool canApply = true;

    public TargetedAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src)
    {
        target = intarget;
        hit = hitinfo;
        source = src;
        resolve = ic =>
        {
            switch (target)
            {
                case AbilityTarget.Front: return ic.enemies.front;
                // Back and BackRow fall back to the front enemy when there are no side enemies.
                // All and RandomSingle both pick one random enemy, so each action still hits a
                // single unit.
                case AbilityTarget.Back: return ic.enemies.randomSideEnemy ?? ic.enemies.front;
                case AbilityTarget.BackRow: return ic.enemies.randomSideEnemy ?? ic.enemies.front;
                case AbilityTarget.All: return ic.enemies.random;
                // RandomMulty also filters out units with hp at or below 0.
                case AbilityTarget.RandomMulty: return ic.enemies.aliveEnemies.Where(e => e.hp.value > 0).RandomElement(ic.random);
                case AbilityTarget.RandomSingle: return ic.enemies.random;
            }
            // Any other targeting value resolves to null, and ApplyCoro then does nothing.
            return null;
        };
    }

    public TargetedAction(int intarget, HitInfo hitinfo, BaseAbility src)
    {
        hit = hitinfo;
        source = src;
        // This targets the alive enemy whose slot equals intarget at Prepare time, or null if that
        // slot is empty, and leaves target at its default.
        resolve = ic => ic.enemies.aliveEnemies.FirstOrDefault(val => val .position.value == intarget);
    }

    public override bool timeBlocking { get { return true; } }
    public override bool sequential { get { return true; } }

    public override void Prepare(InstanceController ic)
    {
        resolvedTarget = resolve(ic);
    }

    public override IEnumerator ApplyCoro(InstanceController ic)
    {
        // The target is checked again here because it may have died between Prepare and execution.
        if (resolvedTarget == null || !resolvedTarget.isAlive) { yield break; }
        if (canShow) { ic.view.Execute(Show(ic, resolvedTarget)); }
        if (canApply && resolvedTarget != null) { yield return new ActionProcess(Do(ic, resolvedTarget), ic); }
    }

    public virtual IEnumerator Do(InstanceController ic, Unit target)
    {
        yield break;
    }

    public virtual IEnumerator Show(InstanceController ic, Unit target)
    {
        yield break;
    }
}
