/// <summary>
/// A node of the dialogue layer that actors are placed under, found by its id (a
/// DialogueViewParent name).
/// </summary>
public class DialogueNodeLocator : ObjectLocator<DialogueNodeLocator>
{
}
