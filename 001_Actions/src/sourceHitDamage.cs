/// <summary>
/// Declares four hit damage sources numbered 0 to 3, with Card first.
/// </summary>
public enum sourceHitDamage
{
    Card,
    weapon,
    Pets,
    Consumable
}
