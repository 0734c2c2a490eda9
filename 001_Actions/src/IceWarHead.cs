/*
 * IceWarHead hits a frozen enemy if there is one and a random enemy otherwise, and applies its
 * DamageOnFrozen multiplier only in the frozen case. CheckEffectiveness separately marks the
 * ability effective when the front enemy has a Frozen effect, which lets the effectiveness display
 * differ from the actual target choice.
 */
using MsgPack.Serialization;
using Newtonsoft.Json;
using System;
using System.Linq;

[Serializable]
public class IceWarHead : DamageAbility
{
    [AbilityAttrib(4), IsDamage]
    public Stats.DamageOnFrozen multiplier = new Stats.DamageOnFrozen();

    [AbilityAttrib(5)]
    public Stats.FreezeDuration freezeTicks = new Stats.FreezeDuration();

    public override void CheckEffectiveness(InstanceController ic)
    {
        if (ic.enemies.front != null && ic.enemies.front.HasEffect<Frozen>())
            isEffective.value = Efficiency.effective;
        else
            isEffective.value = Efficiency.normal;
    }

    public override System.Collections.IEnumerator Push()
    {
        root.PushCommand(new WarHeadAction(target, Hit(), this));
        yield break;
    }

    public class WarHeadAction : TargetedAction
    {
        public WarHeadAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) : base(intarget, hitinfo, src) { }

        private bool targetFrozen;

        /// <summary>
        /// This replaces the base resolve call, so resolvedTarget is set here directly.
        /// </summary>
        public override void Prepare(InstanceController ic)
        {
            // The first alive enemy with a Freeze effect wins. Whether that was found is kept in
            // targetFrozen because Do runs later and must know how the target was chosen.
            resolvedTarget = ic.enemies.aliveEnemies.FirstOrDefault(e => e.HasEffect<Freeze>());
            targetFrozen = resolvedTarget != null;
            if (!targetFrozen)
                resolvedTarget = ic.enemies.random;
        }

        public override System.Collections.IEnumerator Show(InstanceController ic, Unit target)
        {
            // The delay of 1.95 s pushes the visual well past the 0.7 s wait in Do.
            ic.view.ApplyEffectToSlot("IceWarHead", target.position.value, false, delay:1.95f);
            SoundManager.PlayBattleSound("IceWarHead");
            yield break;
        }

        public override System.Collections.IEnumerator Do(InstanceController ic, Unit target)
        {
            var actualAbility = source as IceWarHead;
            yield return ic.view.GetWait(0.7f);
            if (targetFrozen)
                hit.multiplier = actualAbility.multiplier.value;
            yield return new Actions.DamageEnemies(target, hit);
        }
    }
}
