/// <summary>
/// Declares two swipe directions, with Left as the default 0.
/// </summary>
public enum SwipeDirection
{
    Left,
    Right
}
