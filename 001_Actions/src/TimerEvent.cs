/// <summary>
/// Declares two timer outcomes: Completed as 0 and Interrupted as 1.
/// </summary>
public enum TimerEvent
{
    Completed,
    Interrupted
}
