/// <summary>
/// A stored chest's state, worked out from its activation and timer: locked until activated, in
/// progress while its timer runs, ready to open once the timer has passed.
/// </summary>
public enum ChestStatus
{
    Lock,
    InProgress,
    Ready,
    /// <summary>
    /// The same state as InProgress, under the name the countdown and tutorial code use.
    /// </summary>
    Unlocking = InProgress
}
