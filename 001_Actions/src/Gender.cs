/// <summary>
/// Social profile gender; none is 0, the default.
/// </summary>
public enum Gender
{
    none,
    female,
    male,
    developer
}
