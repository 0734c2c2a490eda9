/*
 * These are several self-contained damaging abilities. RatAbility damages the player from
 * GetTotalDamage. Grenade, ImSorry and BeatEmUp hit enemies directly or through actions. DeathMark
 * places a Mark effect whose animation ends when the mark falls asleep. SnowBallMachine and
 * Refrigerator combine damage with freezing, and VampireStrike heals the player by the damage it
 * dealt.
 */
using System.Collections;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
internal class RatAbility : DamageAbility
{
    /// <summary>
    /// This is passed as the level coefficient, so while it stays 0 the player takes floor(base ×
    /// 0) = 0 damage.
    /// </summary>
    public float multiplier = 0;

    public override IEnumerator Push()
    {
        root.DamagePlayer(GetTotalDamage(multiplier));
        yield break;
    }

    /// <summary>
    /// This uses repeated multiplication: (2, 3) gives 8, and any count of 0 or less gives 1.
    /// </summary>
    float Pow(float value, int count)
    {
        var result = 1f;
        for (var i = 0; i < count; i++) result *= value;
        return result;
    }

    public override string filledDescription
    {
        get
        {
            // The description is a format string whose {0} receives the same total that Push
            // deals.
            return string.Format(description, GetTotalDamage(multiplier));
        }
    }
}

[Serializable]
internal class Grenade : DamageAbility
{
    public override IEnumerator Push()
    {
        yield return new GrenadeAction(target, Hit(), this);
    }

    public class GrenadeAction : TargetedAction
    {
        public GrenadeAction(AbilityTarget intarget, HitInfo hitinfo, Grenade src) : base(intarget, hitinfo, src) { }

        public override IEnumerator Show(InstanceController ic, Unit target)
        {
            ic.view.ApplyEffectToSquad("grenade", 3f);
            yield break;
        }

        /// <summary>
        /// Each alive enemy gets its own DamageAvoidable by slot, all sharing one HitInfo.
        /// </summary>
        public override IEnumerator Do(InstanceController ic, Unit target)
        {
            yield return new BattleWait(0.5);
            foreach (var enemy in ic.enemies.aliveEnemies)
            {
                yield return new DamageAvoidable(enemy.position.value, hit, source);
            }
        }
    }
}

[Serializable]
internal class ImSorry : DamageAbility
{
    public override IEnumerator Push()
    {
        var enemies = root.enemies.aliveEnemies;
        root.view.ApplyEffectToSquad("grenade", 1.7f);
        // A single Hit is shared, so the player takes the same hit.damage that each enemy was
        // sent.
        var hit = Hit();
        yield return new Actions.DamageEnemies(enemies, hit);
        yield return new Actions.DamagePlayer { damage = hit.damage };
    }
}

[Serializable]
internal class BeatEmUp : DamageAbility
{
    /// <summary>
    /// This is the pause before each strike.
    /// </summary>
    float delay = 0.13f;

    public override IEnumerator Push()
    {
        // The front enemy is captured once, so every strike hits that unit.
        var e = root.enemies.front;
        // Each strike builds a fresh Hit. A fractional count rounds up in effect: 2.5 strikes run
        // i = 0, 1, 2, which is three strikes.
        for (var i = 0; i < strikeCount.value; i++)
        {
            yield return root.view.GetWait(delay);
            yield return new Actions.DamageEnemies(e, Hit());
        }
    }
}

[Serializable]
internal class DeathMark : DamageAbility
{
    [AbilityAttrib(4), IsXDamage]
    public Stats.DamageBuff damageBuff = new Stats.DamageBuff();
    [AbilityAttrib(5)]
    public Stats.Duration times = new Stats.Duration();

    public override IEnumerator Push()
    {
        // The buff value is captured when the command is queued.
        root.PushCommand(new DeathMarkAction(target, Hit(), this, damageBuff.value));
        yield break;
    }

    public class DeathMarkAction : TargetedAction
    {
        private readonly float _damageBuff;
        public DeathMarkAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src, float damageBuff) : base(intarget, hitinfo, src)
        {
            _damageBuff = damageBuff;
        }

        public override IEnumerator Do(InstanceController ic, Unit target)
        {
            var src = source as DeathMark;
            var mark = ic.NewEnemyEffect<Mark>();
            mark.bonusDamage = _damageBuff;
            mark.power = src.power.value;
            // The number of times is truncated, so 2.9 becomes 2.
            mark.times = (int)src.times.value;
            var anim = ic.view.ApplyEffectToEnemy("DeathMark", target.position.value, mark, 1f);
            yield return new BattleWait(1);
            yield return new Actions.PushEnemyEffect(mark, target, 1f);
            // Subscribing after the push lets the mark's animation end when the mark falls asleep.
            mark.fellAsleep.Listen(() =>
            {
                if (anim != null)
                    anim.SetTrigger("end");
            });
        }

    }
}

[Serializable]
internal class SnowBallMachine : DamageAbility
{
    [AbilityAttrib(4), IsChance]
    public Stats.FreezeChance freezeChance = new Stats.FreezeChance();

    [AbilityAttrib(5)]
    public Stats.FreezeDuration duration = new Stats.FreezeDuration();

    /// <summary>
    /// Each snowball's Show plays a random sound from usedSounds instead of the default sound.
    /// </summary>
    public override bool playDefaultSound { get { return false; } }

    public override IEnumerator Push()
    {
        // One sequential action is queued per strike, each with its own Hit, so 3 strikes mean
        // three separate damage-and-freeze rolls.
        for (var i = 0; i < strikeCount.value; i++)
        {
            root.PushCommand(new SnowballAction(target, Hit(), this));
        }
        yield break;
    }

    class SnowballAction : TargetedAction
    {
        SnowBallMachine abil;
        public SnowballAction(AbilityTarget target, HitInfo hitinfo, SnowBallMachine ab) : base(target, hitinfo, ab) { abil = ab; }

        public override bool sequential { get { return true; } }

        public override IEnumerator Do(InstanceController ic, Unit target)
        {
            yield return new BattleWait(0.3f);
            yield return new Actions.DamageEnemies(target, hit);
            // The freeze attempt uses the ability's freezeChance and duration and runs after each
            // hit.
            yield return new Actions.Freeze(target, abil.power.value, abil.freezeChance.value, abil.duration.value);
        }

        public override IEnumerator Show(InstanceController ic, Unit target)
        {
            if (target != null)
            {
                ic.view.SnowballAnimation(target.position.value);
                SoundManager.PlayBattleSound(abil.usedSounds.RandomElement(Utils.Random.Global));
                yield return new BattleWait(0.3f);
            }
        }
    }
}

[Serializable]
internal class Refrigerator : DamageAbility
{
    [AbilityAttrib(4)]
    public Stats.ProcChance freezePower = new Stats.ProcChance();

    [AbilityAttrib(5)]
    public Stats.FreezeDuration duration = new Stats.FreezeDuration();

    public override IEnumerator Push()
    {
        yield return new RefrigeratorAction(target, Hit(), this);
    }

    public class RefrigeratorAction : TargetedAction
    {
        public RefrigeratorAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) : base(intarget, hitinfo, src) { }

        public override IEnumerator Show(InstanceController ic, Unit target)
        {
            ic.view.ApplyEffectToEnemy("refrigerator", target.position.value, lifeTime: 1.5f);
            var enode = ic.view.GetEnemyNode(target);
            // The enemy's view is scaled to zero for one second and then restored. A missing node
            // skips both steps.
            if (enode != null) enode.viewNode.transform.localScale = UnityEngine.Vector3.zero;
            ic.view.ShakeCamera(amount:2);
            yield return ic.view.GetWait(1);
            if (enode != null) enode.viewNode.transform.localScale = UnityEngine.Vector3.one;
        }

        public override IEnumerator Do(InstanceController ic, Unit target)
        {
            var actual = source as Refrigerator;
            // The freeze is passed as a callback to DamageAvoidable rather than applied
            // unconditionally.
            yield return new DamageAvoidable(target.position.value, hit, actual, (result) =>
            {
                target.Freeze(actual.duration.value, actual.power.value, actual.freezePower.value);
            });
            yield return ic.view.GetWait(0.55f);
        }
    }
}

[Serializable]
internal class VampireStrike : DamageAbility
{
    public override IEnumerator Push()
    {
        var e = root.enemies.front;
        var da = new Actions.DamageEnemies(e, Hit());
        yield return da;
        // The heal equals the damage reported once the hit has finished.
        root.HealPlayer(da.damageDone.damage);
    }
}
