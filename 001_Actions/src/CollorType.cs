public enum CollorType
{
    /// <summary>
    /// The four colours are 0 to 3 (code picks a colour with a random 0..3 and casts it); Any
    /// follows them.
    /// </summary>
    Red,
    Green,
    Blue,
    Purple,
    Any
}
