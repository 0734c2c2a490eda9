/// <summary>
/// What stands in an enemy slot. Default is the plain monster.
/// </summary>
public enum EnemyType
{
	Monster,
	Item,
	Chest,
	Default = Monster
}
