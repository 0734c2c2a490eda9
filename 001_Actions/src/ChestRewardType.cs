public enum ChestRewardType
{
    /// <summary>
    /// Cards is 0, the default reward type.
    /// </summary>
    Cards,
    Consumables,
    Resources,
    Gem,
    Experience
}
