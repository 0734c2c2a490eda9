/// <summary>
/// Kind of level; Any is 0, the mode a campaign marker's level keeps (LevelGenerator sets none; the marker branches
/// of InstanceController and RewardPack test Any, and difficulty adaptation tests for 0).
/// </summary>
public enum GameMode
{
	Any,
	Campaign,
	Random,
	FreeRoam,
	Tournament
}
