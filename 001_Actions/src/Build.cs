/*
 * Keeps one player loadout as three groups of card slots, each slot an empty-or-filled cell.
 * Callers pick a group by card type, either whole or by its first empty slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class Build {
  /// <summary>
  /// The outer list is indexed by the numeric CardType value, so the three types handled below must
  /// map to 0, 1 and 2. The enum order decides which group gets the eight slots and which get two.
  /// </summary>
  [NotAChild] private List<List<Cell<ICardInfo>>> cards = new List<List<Cell<ICardInfo>>> {
    new List<Cell<ICardInfo>> {
      new Cell<ICardInfo>(),
      new Cell<ICardInfo>(),
      new Cell<ICardInfo>(),
      new Cell<ICardInfo>(),
      new Cell<ICardInfo>(),
      new Cell<ICardInfo>(),
      new Cell<ICardInfo>(),
      new Cell<ICardInfo>()
    },
    new List<Cell<ICardInfo>> {new Cell<ICardInfo>(), new Cell<ICardInfo>()},
    new List<Cell<ICardInfo>> {new Cell<ICardInfo>(), new Cell<ICardInfo>()}
  };

  /// <summary>
  /// Returns the live slot list, so changes made through it alter this build.
  /// </summary>
  public List<Cell<ICardInfo>> currBuild(CardType type) {
    switch (type) {
      case CardType.Ability:
        return cards[(int) CardType.Ability];
      case CardType.Passives:
        return cards[(int) CardType.Passives];
      case CardType.Consumable:
        return cards[(int) CardType.Consumable];
      default:
        throw new ArgumentOutOfRangeException("type", type, null);
    }
  }

  /// <summary>
  /// Returns the first slot whose value is null, or null when every slot in the group is filled.
  /// Any other card type throws.
  /// </summary>
  public Cell<ICardInfo> GetFreeSlot(CardType type) {
    switch (type) {
      case CardType.Ability:
        return cards[(int) CardType.Ability].FirstOrDefault(val => val.value == null);
      case CardType.Passives:
        return cards[(int) CardType.Passives].FirstOrDefault(val => val.value == null);
      case CardType.Consumable:
        return cards[(int) CardType.Consumable].FirstOrDefault(val => val.value == null);
      default:
        throw new ArgumentOutOfRangeException("type", type, null);
    }
  }
}
