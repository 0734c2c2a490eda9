/// <summary>
/// Declares six roles numbered 0 to 5; the trailing comma after Boss adds no member.
/// </summary>
public enum Role
{
    Damage,
    Mix,
    Support,
	Tank,
    Champion,
    Boss,
}
