/*
 * Holds the saved state of one passive card: level data from the base class plus a persisted
 * battle status and rest end time. It derives the upgrade price from the friend upgrade table,
 * builds the description text and reports a mana cost that is always zero.
 */
using System;
using MsgPack.Serialization;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
[Serializable]
public class PassiveState : CardState {
  [NotAChild] public Passive impl;

  /// <summary>
  /// New passives start Free with a rest end of DateTime.MinValue. Both cells are saved as JSON
  /// properties and as MessagePack members 6 and 7.
  /// </summary>
  [JsonProperty] [MessagePackMember(6)] public Cell<PetBattleState> battleState = new Cell<PetBattleState>(PetBattleState.Free);

  [JsonProperty] [MessagePackMember(7)] public Cell<DateTime> restEnd = new Cell<DateTime>(DateTime.MinValue);
  public PassiveState() {}

  public PassiveState(string id) :base(id) { }

  public string filledDescription {
    get { return Utils.ComposeDescription(impl.filledDescription, this, 0f, 1); }
  }

  public override ICell<UpgradeResource> resourceNeededToUpgrade {
    get {
      // Cached on first use; level l below 60 reads friendUpgradeCost[l - 1], so level must be at
      // least 1. Level 60 or more is free.
      return upPrice
      ?? (upPrice = level.Select(
        l => l < 60
          ? new UpgradeResource(
            (int) root.gameData.friendUpgradeCost[l - 1],
            carrier.resType,
            carrier.color)
          : new UpgradeResource(0, carrier.resType, carrier.color)));
    }
  }

  public ICell<float> manaCost {
    // Each read creates a new constant cell holding 0.
    get { return new StaticCell<float>(0); }
  }

  public ICell<float> Cost() {
    return manaCost;
  }
}
