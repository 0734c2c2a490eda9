/// <summary>
/// What an enemy ability does to the fight; Attack is the offensive attitude.
/// </summary>
public enum EnemyAbilityAttitude
{
	Offensive,
	Support,
	Swap,
	None,
	Attack = Offensive
}
