/// <summary>
/// Stat an unlock improves.
/// </summary>
public enum AbilityUpgrade
{
	Damage,
	CritChance,
	CritMultiplier,
	Manacost
}
