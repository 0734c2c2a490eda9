/*
 * Wraps one ability card: the constructor deep-copies the given ability, so each container owns a
 * separate implementation, and then links it both ways with a fresh AbilityState. Most card
 * properties read through to that copy. The card level comes from the shared state's level cell.
 * GetParamLevel turns a stat and a level into a number for display, scaling damage-type stats by a
 * per-level power curve unless the stat carries its own scaling source.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
[Serializable]
public class AbilityContainer : CardContainer<BaseAbility> {
  public AbilityContainer(BaseAbility impl) {
    // The copy keeps the ability's id, so the state built from impl.id on the next line matches
    // it.
    implementation = (BaseAbility) Utils.DeepCopy(impl);
    // BindState must run before anything reads implementation.state or state.impl, because it is
    // the only place in this class that sets them.
    BindState(new AbilityState(impl.id));

    implementation.container = this;
  }

  public override string id {
    get { return implementation.id; }
  }
  public override int numericId {
    get { return implementation.numericId; }
  }

  public override CardType type {
    get { return CardType.Ability; }
  }
  public override CollorType color {
    get { return implementation.color; }
  }
  public override UpResourceType resType {
    get { return implementation.resType; }
  }
  public override int cardLevel {
    get { return state.level.value; }
  }
  public override string iconName {
    get { return implementation.icon; }
  }
  public override string filledDescription {
    get { return implementation.filledDescription; }
  }
  public override string lore {
    get { return implementation.lore; }
  }
  public override string name {
    get { return implementation.name; }
  }

  /// <summary>
  /// Replaces the state and points both the state and the implementation at each other, so that a
  /// stored state can be attached to this container.
  /// </summary>
  public override void BindState(CardState newState) {
    state = newState;
    ((AbilityState) state).impl = implementation;
    implementation.state = (AbilityState) newState;
  }

  public override ICell<float> finalCost() {
    return implementation.manaCost;
  }

  public override float baseCost() {
    return implementation.baseCost;
  }

  /// <summary>
  /// The type checks below are not exclusive, and a damage stat can be adjusted by several of them
  /// in turn. The multiplier is abilityScalePerLevel^(level-1) unless the stat has a scalingSource,
  /// whose value is used instead. For example, with scale 2, level 3 and baseValue 50, damage is
  /// Floor(4 * 50) = 200.
  /// </summary>
  public override float GetParamLevel(AbilityStat stat, int level) {
    if (stat is Stats.Damage) {
      var ability = implementation as DamageAbility;
      // Damage stats on an ability that is not a DamageAbility fall through to return 0.
      if (ability != null) {
        var damage = Mathf.Floor(
          (stat.scalingSource == null
            ? Mathf.Pow(root.gameData.battleDesign.abilityScalePerLevel, level - 1)
            : stat.scalingSource.value) *
          stat.baseValue);
        // Reflection finds the first public field whose declared type is exactly
        // Stats.TotalDotDamage; it is null when the ability has none, and then no damage over time
        // is added below.
        var totalDotDamage =
          ability.GetType().GetFields().FirstOrDefault(f => f.FieldType == typeof(Stats.TotalDotDamage));
        // Total damage discards the floored value and asks the ability for its whole damage at
        // this multiplier. It then adds the damage-over-time base, scaled by the same multiplier
        // and the number of targets.
        if (stat is Stats.TotalDamage) {
          damage = ability.GetTotalDamage(stat.scalingSource == null
            ? Mathf.Pow(root.gameData.battleDesign.abilityScalePerLevel, level - 1)
            : stat.scalingSource.value);
          if (totalDotDamage != null)
            damage += ((Stats.TotalDotDamage) totalDotDamage.GetValue(ability)).baseValue *
                      (stat.scalingSource == null
                        ? Mathf.Pow(root.gameData.battleDesign.abilityScalePerLevel, level - 1)
                        : stat.scalingSource.value) *
                      Utils.GetTargetsCount(implementation.target);
        }

        // Multiplies whatever damage has been reached so far by the base strike count.
        if (stat is Stats.FrontAimDamage) damage *= ability.strikeCount.baseValue;

        // Overwrites damage with the ability's total damage times this stat's own baseValue,
        // rather than adding to it.
        if (stat is Stats.DamageMultiplied)
          damage = ability.GetTotalDamage(stat.scalingSource == null
            ? Mathf.Pow(root.gameData.battleDesign.abilityScalePerLevel, level - 1)
            : stat.scalingSource.value) * stat.baseValue;

        // Per-target and per-hit values spread the scaled damage-over-time base across the current
        // strike count.
        if (stat is Stats.DamagePerTarget || stat is Stats.DamagePerHit)
          if (totalDotDamage != null)
            damage += ((Stats.TotalDotDamage) totalDotDamage.GetValue(ability)).baseValue *
                      (stat.scalingSource == null
                        ? Mathf.Pow(root.gameData.battleDesign.abilityScalePerLevel, level - 1)
                        : stat.scalingSource.value) / ability.strikeCount.value;

        return damage;
      }

      return 0;
    }

    // Power grows linearly with level and is divided among hits. For example, with baseValue 10,
    // abilityPowerIncrease 2, level 4 and 3 strikes, it is 10 + 2 * 3 / 3 = 12.
    if (stat is Stats.Power) {
      float hitCount = 1;
      if (implementation is DamageAbility) hitCount = ((DamageAbility) implementation).strikeCount.value;

      return stat.baseValue + root.gameData.battleDesign.abilityPowerIncrease * (level - 1) / hitCount;
    }

    if (stat is AbilityPower)
      return implementation.GetPowerWithLevel(level);

    if (stat is Stats.DamageBuff)
      return
        Mathf.Floor((stat.scalingSource == null
          ? Mathf.Pow(root.gameData.battleDesign.abilityScalePerLevel, level - 1)
          : stat.scalingSource.value) *
        stat.baseValue);

    // Any other stat ignores the level.
    return stat.baseValue;
  }
}
