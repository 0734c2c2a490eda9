/// <summary>
/// Analytics action of a crystal flow.
/// </summary>
public enum CrystalActionType
{
    get,
    buy,
    speed_up,
    ressurrection,
    add_res,
    inapp
}
