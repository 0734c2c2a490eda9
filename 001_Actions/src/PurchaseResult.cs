/// <summary>
/// Declares purchase check states, with NotChecked as the default 0.
/// </summary>
public enum PurchaseResult
{
    NotChecked,
    Checked,
    AlreadyConsumed
}
