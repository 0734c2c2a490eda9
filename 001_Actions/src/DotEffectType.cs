/// <summary>
/// Kind of damage-over-time a hit comes from; None for direct hits.
/// </summary>
public enum DotEffectType
{
	None,
	Acid,
	Fire
}
