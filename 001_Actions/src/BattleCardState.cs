/// <summary>
/// The states a battle card can be in; Idle is the only one.
/// </summary>
public enum BattleCardState
{
	Idle
}
