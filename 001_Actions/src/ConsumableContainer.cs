/*
 * Wraps one consumable card, with a fixed colour and resource type. The constructor clones the
 * consumable and links it both ways with a new ConsumableState. Apply grants a number of copies to
 * a body: it reuses the body's own container for this id, and when the stock was empty it first
 * puts the card into every build. Spread ties the card level to the root's level and removes the
 * card from builds when its count reaches zero.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;

[JsonObject(MemberSerialization.OptIn)]
[Serializable]
public class ConsumableContainer : CardContainer<Consumable> {
  public ConsumableContainer(Consumable impl) {
    // Cloning gives this container its own implementation, so state and container links set below
    // do not touch the source data.
    implementation = GameDataLoader.Clone(impl);
    state = new ConsumableState(impl.id);
    ((ConsumableState) state).impl = implementation;
    implementation.state = (ConsumableState) state;

    implementation.container = this;
  }

  public override string id {
    get { return implementation.id; }
  }
  public override int numericId {
    get { return implementation.numericId; }
  }

  public override CardType type {
    get { return CardType.Consumable; }
  }
  public override CollorType color {
    get { return CollorType.Red; }
  }
  public override UpResourceType resType {
    get { return UpResourceType.Res0; }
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
  public override string name {
    get { return implementation.name; }
  }

  /// <summary>
  /// Lets a loaded state replace the one the constructor made, re-linking state and implementation.
  /// </summary>
  public override void BindState(CardState newState) {
    state = newState;
    ((ConsumableState) state).impl = implementation;
    implementation.state = (ConsumableState) newState;
  }

  public override float GetParamLevel(AbilityStat stat, int level) {
    // Only damage stats scale with level, as stat.value * abilityScalePerLevel^(level-1); every
    // other stat returns its current value unchanged.
    var pow = stat.value;
    if (stat is Stats.Damage) pow *= Mathf.Pow(GameData.bd.abilityScalePerLevel, level - 1);

    return pow;
  }

  public override void Apply(PrimalBody body, int count = 0) {
    // The body's own container for this id is the one updated, not necessarily this instance; when
    // the body has none, this one is added and then looked up again.
    var cont = body.availableCards.FirstOrDefault(c => c.id == id);
    if (cont == null) {
      body.AddToAvailableAndBuild(this);
      cont = body.availableCards.FirstOrDefault(c => c.id == id);
    }

    var state = cont.GetState<ConsumableState>();

    // A stock of zero means the card was taken out of the builds, so it is put back into each
    // build before the count grows.
    if (state.count.value == 0)
      foreach (var build in body.build)
        body.AddToBuild(build, id, CardType.Consumable);

    // With the default count of 0, this only ensures the card is present and in the builds.
    state.count.value += count;
  }

  public override void Spread() {
    base.Spread();
    // Consumables take their level from the root's level cell.
    state.level.SetInputCell(root.level);
    if (state is ConsumableState)
      collect = ((ConsumableState) state).count.Bind(count => {
        if (count == 0) root.RemoveFromBuilds(id, (int) CardType.Consumable);
      });
  }
}
