/// <summary>
/// Declares a position restriction as a sign: Front is -1, Any is 0 and Back is 1.
/// </summary>
public enum PositionRestriction
{
	Any = 0,
	Front = -1,
	Back = 1
}
