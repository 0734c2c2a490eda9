/// <summary>
/// Declares quest progress stages Started, InProcess and Complete, numbered 0 to 2.
/// </summary>
public enum QuestProgress
{
    Started,
    InProcess,
    Complete
}
