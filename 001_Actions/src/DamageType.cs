/// <summary>
/// Source filter of damage quests; none counts every hit.
/// </summary>
public enum DamageType
{
	none,
	Ability,
	Weapon,
	Friends
}
