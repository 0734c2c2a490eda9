/// <summary>
/// Declares four rarity levels numbered 0 to 3, from Common up to Legendary.
/// </summary>
public enum Rarity
{
    Common,
    Rare,
    Epic,
    Legendary
}
