/// <summary>
/// A drag starts waiting, then its movement decides whether it scrolls or drags the object.
/// </summary>
public enum DragListenerState
{
    WaitForDrag,
    DragTypeDetermination,
    DragScroll,
    DragObject
}
