/// <summary>
/// Declares three quest kinds, with Simple as the default 0.
/// </summary>
public enum QuestType
{
    Simple,
    Super,
    Challenge
}
