/// <summary>
/// Declares serializable marker kinds: Normal as the default 0, then Champion and Boss.
/// </summary>
[System.Serializable]
public enum MarkerType
{
    Normal,
    Champion,
    Boss
}
