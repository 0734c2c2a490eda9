/// <summary>
/// Declares three lower-case internal quest kinds numbered 0 to 2.
/// </summary>
public enum QuestInternalType
{
    single,
    advanced,
    reachable
}
