/// <summary>
/// Kind of level; Campaign is 0 (difficulty adaptation tests for it by number).
/// </summary>
public enum GameMode
{
	Campaign,
	Random,
	FreeRoam,
	Tournament,
	Any
}
