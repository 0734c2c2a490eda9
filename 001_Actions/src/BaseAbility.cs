/*
 * Holds one ability card: its saved setup (cost, power, use count, sounds, unlocks) and the
 * reactive cells that battle code reads. WakeUp clears effects, restores the use count, stops the
 * cast-delay accumulator and subscribes to end-of-spawn actions so isUnderleveled is recomputed.
 * Mana cost is one merged cell, built on first read, that combines root-wide and per-color
 * surcharges with this card's own extra cost and override. Lock drives the cast delay from the
 * squad delta stream, and isLocked and lockProgress read from that accumulator. Title, description
 * and lore are looked up in localization by id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Newtonsoft.Json;


[TypeRequired]
[Serializable]
public class BaseAbility : Organism<AbilityController, InstanceController>, ICardImplementation, IId
{
    public bool vip;

	public string icon = "Beaver";

	public int numericId;
	public CollorType color;
    public UpResourceType resType;
	[System.NonSerialized] [NotAChild] [JsonIgnore] 
	public CardContainerBase container;
	[System.NonSerialized][NotAChild][JsonIgnore] 
	public AbilityState state;
	public AbilityTarget target;
	public bool fragile;

	public AbilityPower power = new AbilityPower();

	public List<string> parameterList = new List<string>();

	public List<string> usedEffects = new List<string>();
    public List<string> usedSounds = new List<string>();

	public Stats.TargetType targetStat = new Stats.TargetType();

    public float castChance = 1;

	public ForwardAccumulator cardCastDelay = new ForwardAccumulator();

    [JsonIgnore]
    public BioCollection<AbilityEffect> effects = new BioCollection<AbilityEffect>();


    public Cell<Efficiency> isEffective = new Cell<Efficiency>();

    public Cell<bool> isUnderleveled = new Cell<bool>();

	public int useCount = 1;

    public Cell<int> currUseCount = new Cell<int>();

    public float baseCost = 2;
    public AdditiveSubstance extraCost = new AdditiveSubstance(0);
    public LastValueSubstance<float> manaCostOverride = new LastValueSubstance<float>(-1);
    [System.NonSerialized]
    private ICell<float> manaCost_;
    [JsonIgnore]
    public ICell<float> manaCost
    {
        get
        {
            // The merged cell is built once and cached, so the per-color cell is looked up with
            // the color this card has at the first read.
            if (manaCost_ == null)
            {
                // A non-negative override replaces both baseCost and the global increase, while
                // the per-color and extra costs still apply, and the result never goes below 0.
                // With no override (-1), baseCost 2, perColor 1, global 0.5 and extra -1 the cost
                // is 2.5; with override 0 it is 0.
                manaCost_ = CellReactiveApi.Merge(root.manaCostAdditive, manaCostOverride, root.additionalCardCostForColor[color], extraCost, (globalIncrease, over, perColor, extra) =>
                Mathf.Max(over >= 0 ? over + perColor + extra : baseCost + perColor + globalIncrease + extra, 0));
                return manaCost_;
            }
            else
                return manaCost_;
        }
    }
    
    public BioCollection<Unlock> availableUnlocks = new BioCollection<Unlock>();

    public List<Unlock> allUnlocks = new List<Unlock>();

    public List<string> marks;

    [JsonIgnore]
    public virtual bool playDefaultSound
    {
        get
        {
            return true;
        }

    }

    public string id
    {
        get;
        set;
    }

    public CardType type
    {
        get
        {
            return CardType.Ability;
        }
    }

    [JsonIgnore]
	public BaseLocalization localization
	{
		get
		{
			// Falls back to BaseLocalization.empty when no entry has this ID, so name, description
			// and lore never read from null.
			return LocalizationManager.instance.abilities.Find(val => val.ID == id) ?? BaseLocalization.empty;
		}
	}

	[JsonIgnore]
	public string name
	{
		get
		{
			return localization.GetValue("Title");
		}
	}

    [JsonIgnore]
	public string description
	{
		get
		{
			return localization.GetValue("Description");
		}
	}

    [JsonIgnore]
    public string lore
    {
        get
        {
            return localization.GetValue("Lore");
        }
    }

    [JsonIgnore]
    public virtual string filledDescription
    {
        get
        {
            return Utils.ComposeDescription(description, this, 0, 1);
        }
    }

    public ICell<bool> isLocked
    {
        get
        {
            return cardCastDelay.active;
        }
    }

    [JsonIgnore]
    public ICell<double> lockProgress
    {
        get
        {
            return cardCastDelay.revertedProgress;
        }
    }

    public override void WakeUp()
    {
        // Order matters: effects and use count are reset and the delay accumulator is stopped and
        // zeroed before the subscription is made.
        OnRecycle();
        currUseCount.value = useCount;
        cardCastDelay.Stop();
        cardCastDelay.target = 0f;
        // Re-evaluates isUnderleveled after every EndUnitSpawn action.
        collect = ((IEmptyStream)root.ActionsOfTypeDone<Actions.EndUnitSpawn>()).Listen(IsUnderleveledUpdate);
        base.WakeUp();
    }

    private void IsUnderleveledUpdate()
    {
        // Only abilities carrying one of these control marks are checked; the others keep their
        // previous isUnderleveled value.
        if (!marks.ContainsAny(new string[] { "Freeze", "Purge", "Stun", "Swap", "Interrupt", "Block"}))
            return;

        var fr = root.enemies.aliveEnemies.FirstOrDefault();
        // Uses the first alive enemy's level, or the root level when no enemy is alive. Enemy
        // level 5 against power 4 gives true.
        isUnderleveled.value = (fr?.mi.level ?? root.level.level) > power.value;        

    }

    public void Lock(float ticks)
    {
        // The tick target must be set before Restart, because the accumulator runs toward it on
        // the squad delta stream.
        cardCastDelay.target = ticks;
        cardCastDelay.SetPushStream(root.squadDt);
        cardCastDelay.Restart();
    }

    public virtual IEnumerator Push()
    {
        yield break;
    }

    public virtual void CheckEffectiveness(InstanceController ic)
    {
        isEffective.value = Efficiency.normal;
    }

    public void OnRecycle()
    {
        effects.Clear();
    }

    public void PlayDefaultSound()
    {
        if (usedSounds.Count > 0)
        {
            SoundManager.PlayBattleSound(usedSounds.First(), false);
        }
    }

    protected void DecreaseManaByUseFreindColorCard(float value)
    {
        // For each ActivateAbility action of another card, if that card is in hand, has this
        // card's color, and this ability has no CurseEffect, the value is fed into extraCost and
        // so into manaCost.
        collect = root.actionPrepare.BattleActionIs<Actions.ActivateAbility>().Where(ab => ab.abilHash != numericId).Listen(val =>
        {
            var abCard = root.abilityController.GetIfExistsInHand(val.abilHash);
            if (abCard != null && abCard.color == color && !HasEffect<CurseEffect>())
            {
                extraCost.Affect(this, value);
            }
        });
    }

    #region Pull

    /// <summary>
    /// Retunns param value with level appliance
    /// NOTE! do not pass default-level things like "weapon:param"
    /// </summary>
    public float GetParamWithLevel(AbilityStat attr)
    {
        // Uses the container's own current level.
        return container.GetParamLevel(attr, container.level.value);
    }

    public float GetPowerWithLevel(int level = -1)
    {
        // At level 1 this gives baseValue. For example, with baseValue 3 and increasePerLevel 1,
        // level 4 gives 3 - 1 + 4 = 6. Passing a negative level uses state.level.
        return power.baseValue - power.increasePerLevel + (level>=0 ? level : state.level.value)* power.increasePerLevel;
    }

    public bool HasEffect<T>()
    {
        // Matches subclasses of T too.
        return effects.Any(eff => eff is T);
    }

    #endregion
}
