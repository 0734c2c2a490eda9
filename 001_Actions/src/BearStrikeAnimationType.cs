/// <summary>
/// Side of a melee swing; None for hits that are not swings.
/// </summary>
public enum BearStrikeAnimationType
{
	None,
	Left,
	Right
}
