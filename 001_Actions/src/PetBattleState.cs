/// <summary>
/// Declares pet battle states: Free as the default 0, then Battle and Rest.
/// </summary>
public enum PetBattleState
{
	Free,
	Battle,
	Rest
}
