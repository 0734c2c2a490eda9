/// <summary>
/// Enemy ability classes as player cards name them.
/// </summary>
public static class AbilityClass
{
	public const EnemyAbilityClassEnum Attack = EnemyAbilityClassEnum.Attack;
}
