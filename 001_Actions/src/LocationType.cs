/// <summary>
/// Declares location kinds with Any as the default 0, followed by seven specific kinds.
/// </summary>
public enum LocationType
{
    Any,
    Campaign,
    Dungeon,
    ChampionArena,
    RandomDeck,
    OppositeColor,
    BigBoss,
    RandomLevel
}
