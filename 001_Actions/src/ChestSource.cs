/// <summary>
/// Where a held chest came from; Shop marks chests made straight from a prototype.
/// </summary>
public enum ChestSource
{
    Campaign,
    RandomMap,
    PetRandomMap,
    TournamentWin,
    Quest,
    DailyReward,
    Shop
}
