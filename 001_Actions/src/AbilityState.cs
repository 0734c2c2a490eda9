/*
 * Holds the saved progress of one ability card, with a back-reference to the ability it describes.
 * It derives the upgrade price from the level cell and builds the description text from the
 * ability's template.
 */
using System;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
[Serializable]
public class AbilityState : CardState {
  [NotAChild] public BaseAbility impl;

  public AbilityState() {}

  public AbilityState(string id) : base(id) { }

  [JsonIgnore]
  public string filledDescription {
    get { return Utils.ComposeDescription(impl.filledDescription, this, 0f, 1); }
  }

  public override ICell<UpgradeResource> resourceNeededToUpgrade {
    get {
      // The derived cell is created on first use and cached in upPrice. Level l below 60 reads
      // abilityUpgradeCost[l - 1], so level 1 uses entry 0 and level must be at least 1. Level 60
      // or more costs 0.
      return upPrice
      ?? (upPrice = level.Select(
        l => l < 60
          ? new UpgradeResource((int) root.gameData.abilityUpgradeCost[l - 1], carrier.resType, carrier.color)
          : new UpgradeResource(0, carrier.resType, carrier.color)));
    }
  }
}
