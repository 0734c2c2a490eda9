/// <summary>
/// Declares six reward sprite kinds numbered 0 to 5, with Resource first.
/// </summary>
public enum RewardInfoSpriteType
{
    Resource,
    Pet,
    Weapon,
    Ability,
    Gem,
    Consumable
}
