/// <summary>
/// Card categories. Ability, Passives and Consumable are 0, 1 and 2: builds keep their card lists
/// in that order and are indexed by this value.
/// </summary>
public enum CardType
{
	Ability,
	Passives,
	Consumable,
	Creature,
	Leader,
	BossNode,
	weapon
}
