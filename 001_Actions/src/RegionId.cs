/// <summary>
/// Declares four region ids numbered 0 to 3; unlike RegionName, it has no Any entry.
/// </summary>
public enum RegionId
{
    Swamp,
    Snow,
    Lava,
    Castle
}
