/// <summary>
/// Fixed balance values: base monster HP 200, monster attack time 20, player HP 300, and an unlock
/// flag.
/// </summary>
public class GarbageConstants
{
    public static bool unlockAllLevels;
    public static float baseMonsterHp
    {
        get
        {
            return 200;
        }
    }

    public static float avgTimeForMonsterAttack
    {
        get
        {
           return 20;
        }
    }

    public static float basePlayerHp = 300;
}
