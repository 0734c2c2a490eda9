/*
 * Mixer swaps enemy slots 1 and 2, then queues one sequential MixerAction per side enemy. The list
 * of side enemies is captured before the swap. If there are no side enemies, the back enemy is hit
 * instead.
 */
using MsgPack.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
class Mixer : DamageAbility
{
    [AbilityAttrib(4)]
    public float swapChance = 100000;

    public override IEnumerator Push()
    {
        // The list is copied so that the swap cannot change which units get hit.
        var side = new List<Unit>(root.enemies.sideEnemies);
        if (side.Count == 0) side.Add(root.enemies.back);
        root.view.ApplyEffectToSquad("mixer", 1.2f);
        root.enemies.Swap(1, 2, source: this);
        foreach (var elem in side)
            root.PushCommand(new MixerAction(elem.position.value, Hit(), this));
        yield break;
    }

    public class MixerAction : TargetedAction
    {
        public MixerAction(int intarget, HitInfo hitinfo, BaseAbility src) : base(intarget, hitinfo, src) { }

        public override bool sequential { get { return true; } }

        public override IEnumerator Show(InstanceController ic, Unit target)
        {
            return base.Show(ic, target);
        }

        public override IEnumerator Do(InstanceController ic, Unit target)
        {
            yield return new Actions.DamageEnemies(target, hit);
            // The 0.6 s pause spaces out the sequential hits.
            yield return ic.view.GetWait(0.6f);
        }
    }
}
