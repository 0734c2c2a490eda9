/*
 * BlindAction is an untargeted battle action tied to a Consumable. ApplyCoro starts Show on the
 * view without waiting for it, then awaits Do through an ActionProcess. Subclasses override both,
 * and the canShow and canApply flags can suppress either half.
 */
using System.Collections;

public class BlindAction : BattleAction
{
    public Consumable source;
    protected HitInfo hit;
    public bool canShow = true;
    public bool canApply = true;

    public BlindAction()
    {
    }

    public BlindAction(HitInfo hitinfo, Consumable src)
    {
        hit = hitinfo;
        source = src;
    }

    public override IEnumerator ApplyCoro(InstanceController ic)
    {
        if (canShow) { ic.view.Execute(Show(ic)); }
        if (canApply) { yield return new ActionProcess(Do(ic), ic); }
    }

    public virtual IEnumerator Do(InstanceController ic)
    {
        yield break;
    }

    public virtual IEnumerator Show(InstanceController ic)
    {
        yield break;
    }

    public override bool sequential { get { return true; } }
    public override bool timeBlocking { get { return true; } }
}
