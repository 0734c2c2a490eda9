/// <summary>
/// Declares region names with Any as 0 and four regions numbered 1 to 4.
/// </summary>
public enum RegionName
{
	Any,
    Swamp,
    Icelands,
    Rusty_peaks,
    Pigeon_town
}
