/// <summary>
/// Restriction on the count of enemies; Any is 0, the default.
/// </summary>
public enum EnemyCountRestriction
{
	Any,
	Alone,
	NotAlone,
	EmptySlot,
	All
}
