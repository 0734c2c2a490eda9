/*
 * Defines EnemyEffect, the base for effects and passives attached to an enemy Unit, and several
 * concrete effects. The base resolves its localized title and description through its id. When
 * duration is positive, WakeUp starts a timer that puts the effect to sleep when it fills, and
 * MergeWith restarts that timer with another effect's duration. Subclasses do their work in
 * Spread, either by changing modifiers on the carrier or root or by listening to the monster time
 * stream (root.monsterDt). That work covers periodic healing, faster charging, scaled damage,
 * level-based growth, extra mana cost and swap blocking.
 */
using System;
using System.Collections.Generic;
using UniRx;
using Newtonsoft.Json;

[Serializable]
public class EnemyEffect : Organism<Unit, InstanceController>, IEnemyPower
{
    [NonSerialized]
    public ForwardAccumulator timer;
    public List<string> usedEffects = new List<string>();
    public List<string> usedSounds = new List<string>();
    public float duration;
    public bool canBePurged;
    public bool isPositive;
    public float power = 100;

    public EnemyEffect()
    {
    }

    [JsonIgnore]
    public BaseLocalization localization
    {
        get
        {
            // An id with no localization entry falls back to BaseLocalization.empty rather than
            // null.
            return LocalizationManager.instance.monsterEffects.Find(val => val.ID == id) ?? BaseLocalization.empty;
        }
    }

    [JsonIgnore]
    public string name { get{ return localization.GetValue("Title"); } }

    [JsonIgnore]
    public virtual string filledDescription
    {
        get { return Utils.ComposeDescription(description, this); }
    }

    [JsonIgnore]
    public bool revealed { get; set; }

    [JsonIgnore]
    public string description
    {
        get { return localization.GetValue("Description"); }
    }

    public virtual CollorType collor
    {
        get { return CollorType.Green; }
    }

    public virtual ICell<bool> visibleToPlayer
    {
        get { return new StaticCell<bool>(true); }
    }

    public virtual int maxDublicates
    {
        get { return 0; }
    }

    public virtual void MergeWith(EnemyEffect otherOfSameType)
    {
        // A merged effect keeps its running timer but restarts it with the other effect's duration
        // as the new target.
        if (timer != null)
        {
            timer.target = otherOfSameType.duration;
            timer.Restart();
        }
    }

    public virtual bool IsPositive
    {
        get { return isPositive; }
        set { isPositive = value; }
    }

    public override void WakeUp()
    {
        base.WakeUp();
        // A zero or negative duration means the effect has no timer and lasts until something else
        // puts it to sleep.
        if (duration > 0)
        {
            timer = new ForwardAccumulator(root.monsterDt, duration);
            timer.Restart();
            timer.filled.Listen(ToSleep);
            collect = timer;
        }
    }

    public string id { get; set;}
    public string icon { get; set; }

    protected void WasActivated()
    {
        // Reports this effect through the carrier's effectWasActivated stream.
        carrier.effectWasActivated.Send(this);
    }

    public virtual bool IsHasPassiveView
    {
        get { return false; }
    }

    public void PlayDefaultSound()
    {
        if (usedSounds.Count > 0)
            SoundManager.PlayBattleSound(usedSounds[0]);
    }
}

[Serializable]
public class RegenerationEffect : EnemyEffect
{
    private float timeBuffer;
    [EnemyHealCoeff]
    [AbilityAttrib(0)]
    public float hpCoeff = 1;
    public float interval = 2f; //monster percist effect heal interval

    public override string filledDescription
    {
        get
        {
            return
                string.Format(description,
                    Utils.FormatGameNumber(hpCoeff * root.root.gameData.battleDesign.baseHealAmount));
        }
    }

    public override void Spread()
    {
        base.Spread();
        timeBuffer = 0;
        collect = root.monsterDt.Listen(Dot);
    }

    public virtual void Dot(float dt)
    {
        timeBuffer += dt;
        // Time carries over between frames. With interval 2, hpCoeff 1 and baseHealAmount 5, a
        // buffer of 4.5 gives two heals of 10 and leaves 0.5. A buffer of exactly 2 does not heal
        // until it is exceeded.
        while (timeBuffer > interval)
        {
            float heal = hpCoeff*root.root.gameData.battleDesign.baseHealAmount*interval;
            carrier.ChangeHp(heal);
            timeBuffer -= interval;
            UnitView view = root.view.FindEnemyNode(carrier);
            if (view != null)
            {
                view.ShowHeal(heal);
            }
        }
    }
}

[Serializable]
public class PercentRegenerationEffect : EnemyEffect
{
    private float timeBuffer;
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float hpPercent = 1;
    [AbilityAttrib(1)]
    public float interval = 2f;

    public override string filledDescription
    {
        get
        {
            return
                string.Format(description,
                    Utils.FormatGameNumber(hpPercent * carrier.maxHp.value),
                    interval);
        }
    }

    public override void Spread()
    {
        base.Spread();
        timeBuffer = 0;
        collect = root.monsterDt.Listen(Dot);
    }

    public virtual void Dot(float dt)
    {
        timeBuffer += dt;
        while (timeBuffer > interval)
        {
            // With hpPercent 0.05 and 200 max health, this heals 10 each time the buffer passes
            // interval.
            float heal = hpPercent * carrier.maxHp.value;
            carrier.ChangeHp(heal);
            timeBuffer -= interval;
            UnitView view = root.view.FindEnemyNode(carrier);
            if (view != null)
            {
                view.ShowHeal(heal);
            }
        }
    }
}

[Serializable]
public class InspireEffect : EnemyEffect
{
    public override void Spread()
    {
        base.Spread();
        // Doubles the carrier's charge multiplier and raises its offense priority for as long as
        // the effect is active.
        carrier.chargeMultiplier.Affect(this, 2);
        carrier.offensePriority.Affect(this, GameData.instance.battleDesign.OffensivePriorityIncrease);
        root.view.ApplyEffectToEnemy("inspire_apply", carrier.position.value, this);
        SoundManager.PlayBattleSound("Inspire");
    }
}

[Serializable]
public class FakeEffect : EnemyEffect
{
    public override int maxDublicates
    {
        get { return -1; }
    }
}

[Serializable]
public class GoDeeperEffect : EnemyEffect
{
    public float damagePercent = 0;
    public float sizePercent = 0;

    public override void Spread()
    {
        base.Spread();
        carrier.scaleModifier.AffectUnsafe(sizePercent).AddTo(this);
        // Every hit on the carrier has its damage multiplied by damagePercent, so the default of 0
        // removes all damage.
        carrier.hitProcessor.Affect(this, result =>
        {
            result.damage *= damagePercent;
            return result;
        });
    }
}

[Serializable]
public class EvolveEffect : EnemyEffect
{
    public Cell<int> level = new Cell<int>(0);
    [AbilityAttrib(0)]
    public float baseModifier = 1.3f;
    [AbilityAttrib(1)]
    public float ScaleModif = 0;
    public int maxLevel;

    public override void Spread()
    {
        base.Spread();

        // Runs for each level value: it applies a max-health multiplier of 1 + baseModifier ×
        // level / 10 and heals by the gain, so current health rises along with max health. For
        // example, level 1 with 1.3 gives ×1.13, and 100 max health becomes 113 with a 13 heal.
        level.WhateverBind((l, conns) =>
        {
            var hp = carrier.maxHp.value;
            conns.add = carrier.maxHp.AffectUnsafe(1 + baseModifier * l / 10f).AddTo(this);
            var newHp = carrier.maxHp.value - hp;
            carrier.ChangeHp(newHp);

            conns.add = carrier.scaleModifier.AffectUnsafe(1 + ScaleModif).AddTo(this);

            UnitView view = root.view.FindEnemyNode(carrier);
            if (view != null)
            {
                root.view.ShowRisingText("Growth", view.actualEnemy.position.value, UnityEngine.Color.yellow, 1,
                    root.root.gameData.battleDesign.risingTextDuration);
            }
        }).AddTo(this);
    }
}

[Serializable]
public class EvolvePassive : EnemyEffect
{
    [AbilityAttrib(0)]
    public float baseModifier = 1.3f;
    [AbilityAttrib(1)]
    public float ScaleModif = 0;
    [AbilityAttrib(2)]
    public int maxLevel = 3;

    public override void Spread()
    {
        base.Spread();

        // Reacts only to MobAbility actions cast by this carrier. The first one adds an
        // EvolveEffect at level 1 with this passive's settings, and later ones raise its level up
        // to maxLevel.
        root.actionDone.Where(val => val is Actions.MobAbility && (val as Actions.MobAbility).who == carrier).Listen(val =>
        {
            EvolveEffect efft = carrier.GetEffect<EvolveEffect>();
            if (efft == null)
            {
                var effect = root.NewEnemyEffect<EvolveEffect>();
                effect.level.value = 1;
                effect.maxLevel = maxLevel;
                effect.baseModifier = baseModifier;
                effect.ScaleModif = ScaleModif;
                carrier.PushEffect(effect);
            }
            else if (efft.level.value < maxLevel)
            {
                efft.level.value++;
            }
        }).AddTo(this);
    }
}

[Serializable]
public class EnergyDamping : EnemyEffect
{
    [AbilityAttrib(0)]
    public float manaCostIncrease;
    /// <summary>
    /// Hidden from the player while still adding its mana cost increase.
    /// </summary>
    public override ICell<bool> visibleToPlayer
    {
        get{ return new StaticCell<bool>(false); }
    }

    public override void Spread()
    {
        base.Spread();
        // Adds manaCostIncrease to the root's additive mana cost.
        root.manaCostAdditive.Affect(this, manaCostIncrease);
    }
}

[Serializable]
public class SwapBlockerEffect : EnemyEffect
{
    /// <summary>
    /// Carries no logic of its own here; only exposes a stream for resisted swaps.
    /// </summary>
    public EmptyStream wasResisted = new EmptyStream();
}

[Serializable]
public class SwapBlockerHiddenEffect : SwapBlockerEffect
{
    public override ICell<bool> visibleToPlayer
    {
        get { return new StaticCell<bool>(false); }
    }
}
