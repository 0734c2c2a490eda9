/// <summary>
/// Declares location progress Lock, Unlock and Done, numbered 0 to 2.
/// </summary>
public enum ProgressLocation
{
    Lock,
    Unlock,
    Done
}
