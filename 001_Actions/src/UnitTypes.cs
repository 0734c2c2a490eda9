/// <summary>
/// Unit type names used by views.
/// </summary>
public static class UnitTypes
{
	public const EnemyType Enemy = EnemyType.Monster;
}
