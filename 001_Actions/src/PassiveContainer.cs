/*
 * Wraps one passive card, here also used for pets. The constructor clones the passive and links it
 * both ways with a new PassiveState. The battle status and rest end time are forwarded from that
 * state. GetParamLevel turns a stat and a level into a display number by stat type. WakeUp
 * restores the implementation's link back to this container.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
[Serializable]
public class PassiveContainer : CardContainer<Passive> {
  public PassiveContainer(Passive passive) {
    implementation = GameDataLoader.Clone(passive);
    state = new PassiveState(passive.id);
    ((PassiveState) state).impl = implementation;
    implementation.state = (PassiveState) state;

    implementation.container = this;
  }

  public override string id {
    get { return implementation.id; }
  }
  public override int numericId {
    get { return implementation.numericId; }
  }

  public override CardType type {
    get { return CardType.Passives; }
  }
  public override CollorType color {
    get { return implementation.cardColor; }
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
  /// <summary>
  /// These return the state's live cells, so changes through them are saved with the card state.
  /// </summary>
  public Cell<PetBattleState> battleState {
    get { return implementation.state.battleState; }
  }
  public Cell<DateTime> restEnd {
    get { return implementation.state.restEnd; }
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

  public override void BindState(CardState newState) {
    state = newState;
    ((PassiveState) state).impl = implementation;
    implementation.state = (PassiveState) newState;
  }

  /// <summary>
  /// Freeze damage is the level's stat converted with RoundToInt and then multiplied by the base
  /// freeze duration. Damage, damage reduction and heal percent come straight from the passive's
  /// per-level value.
  /// </summary>
  public override float GetParamLevel(AbilityStat stat, int level) {
    if (stat is Stats.FreezeDamage)
      return implementation.GetStatOfLevel(stat, level).RoundToInt() * root.gameData.battleDesign.baseFreezeDuration;

    if (stat is Stats.Damage || stat is Stats.DamageReduction || stat is Stats.HealPercent)
      return implementation.GetStatOfLevel(stat, level);

    if (stat is AbilityPower) {
      // Rebinds the stat to follow this card's own level and resets it, while the returned value
      // uses the level argument plus baseFriendPower.
      stat.scalingSource = state.level.Select(val => (float) val);
      stat.Reset();
      return level + GameData.bd.baseFriendPower;
    }

    return stat.value;
  }

  public override void WakeUp() {
    base.WakeUp();
    // Runs after base wake-up so the implementation points back to this container again.
    implementation.container = this;
  }
}
