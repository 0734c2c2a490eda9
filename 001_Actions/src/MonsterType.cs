public enum MonsterType
{
    /// <summary>
    /// Обычный
    /// </summary>
    Casual,

    /// <summary>
    /// Приближенный к боссу
    /// </summary>
    Miniboss,

    /// <summary>
    /// Финальный босс
    /// </summary>
    Boss,
    
    /// <summary>
    /// None is 3; default(MonsterType) is Casual.
    /// </summary>
    None
}
