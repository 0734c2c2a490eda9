/// <summary>
/// Declares a holder of a settable chestList MenuScreen reference.
/// </summary>
public interface IChestListReference
{
    MenuScreen chestList { get; set; }
}
