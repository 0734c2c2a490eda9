/// <summary>
/// The side of the screen a dialogue actor stands on; its name is the id of the
/// DialogueNodeLocator the actor is placed under.
/// </summary>
public enum DialogueViewParent
{
	Left,
	Right
}
