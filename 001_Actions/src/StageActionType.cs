/// <summary>
/// Declares ten stage action kinds numbered 0 to 9, with WalkALot first.
/// </summary>
public enum StageActionType
{
    WalkALot,
	WalkABit,
	Text,
	Enemy,
	Chest,
	Animation,
	StumpsNTimes,
	Walk,
    FadeIn,
    FadeOut
}
