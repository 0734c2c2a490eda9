/// <summary>
/// Class of an enemy ability; None is 0, the default value.
/// </summary>
public enum EnemyAbilityClassEnum
{
	None,
	Attack
}
