/// <summary>
/// Restriction on an enemy's state; Any is 0, the default value.
/// </summary>
public enum EnemyStateRestriction
{
	Any,
	Damaged,
	Healthy,
	DeathDoor,
	SlightlyDamaged,
	Stealthed
}
