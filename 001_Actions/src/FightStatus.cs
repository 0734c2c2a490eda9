/// <summary>
/// Analytics outcome of a fight: won, lost (player dead), or exceeded (left without a win).
/// </summary>
public enum FightStatus
{
    win,
    lost,
    exeed
}
