/// <summary>
/// Declares two resource sources: chest as 0 and shop as 1.
/// </summary>
public enum ResourceGetFromType
{
	chest,
	shop
}
