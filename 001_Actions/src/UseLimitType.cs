/// <summary>
/// Declares three use limit kinds, Ability, Mana and Time, numbered 0 to 2.
/// </summary>
public enum UseLimitType
{
    Ability,
    Mana,
    Time
}
