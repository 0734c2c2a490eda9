/// <summary>
/// Declares five shop sections numbered 0 to 4, with Cards first.
/// </summary>
public enum ShopSection
{
    Cards,
    Chests,
    Acorns,
    Resources,
    Boosters
}
