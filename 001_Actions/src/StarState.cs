/// <summary>
/// Declares star states normal, locked and upgraded, numbered 0 to 2.
/// </summary>
public enum StarState
{
    normal,
    locked,
    upgraded
}
