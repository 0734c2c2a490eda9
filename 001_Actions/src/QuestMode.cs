/// <summary>
/// Declares quest modes with Any as 0, followed by four specific modes.
/// </summary>
public enum QuestMode
{
    Any,
    Camp,
    SandBox,
    Event,
    Tourney
}
