/// <summary>
/// Declares six registration states numbered 0 to 5, with Error last.
/// </summary>
public enum RegStatus
{
    readySubscribing,
    subscribed,
    turnamentEnabled,
    rewardTimer,
    technicalTimer,
    Error
}
