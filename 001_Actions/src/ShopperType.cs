/// <summary>
/// Declares five shopper kinds numbered 0 to 4, with Defaulter first.
/// </summary>
public enum ShopperType
{
    Defaulter,
    Minnow,
    Dolphin,
    SmallWhale,
    Whale
}
