/// <summary>
/// Slots are sorted by this value: the free-chest slot first, then slots holding a chest, then
/// empty slots, then slots still to be bought.
/// </summary>
public enum ChestSlotStatus
{
    Free,
    Fill,
    Empty,
    NeedBuy
}
