  /// <summary>
  /// Derives from ObjectLocator with its own type as the argument and adds no members.
  /// </summary>
  public class BattleCardViewLocator : ObjectLocator<BattleCardViewLocator> { }
