/*
 * Holds the saved state of one consumable card, adding a persisted stack count to the base card
 * state. It derives the upgrade price from the ability upgrade table and builds the description
 * text.
 */
using System;
using MsgPack.Serialization;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
[Serializable]
public class ConsumableState : CardState {
  /// <summary>
  /// The back-reference is excluded from serialization; the owning container restores it in
  /// BindState.
  /// </summary>
  [NonSerialized, NotAChild] public Consumable impl;

  [JsonProperty] [MessagePackMember(6)] public Cell<int> count = new Cell<int>(0);

  public ConsumableState() {}
  public ConsumableState(string id) :base(id) { }

  public override ICell<UpgradeResource> resourceNeededToUpgrade {
    get {
      // Same rule as abilities: cached on first use, entry l - 1 below level 60, free from level
      // 60.
      return upPrice
      ?? (upPrice = level.Select(
        l => l < 60
          ? new UpgradeResource((int) root.gameData.abilityUpgradeCost[l - 1], carrier.resType, carrier.color)
          : new UpgradeResource(0, carrier.resType, carrier.color)));
    }
  }

  [JsonIgnore]
  public string filledDescription {
    get { return Utils.ComposeDescription(impl.filledDescription, this, 0f, 1); }
  }
}
