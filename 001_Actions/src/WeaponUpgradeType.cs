/// <summary>
/// Declares four weapon upgrade kinds numbered 0 to 3, with CritChance first.
/// </summary>
public enum WeaponUpgradeType
{
    CritChance,
    CritMultiplier,
    MeleeDamageModifier,
    StrikeDamage
}
