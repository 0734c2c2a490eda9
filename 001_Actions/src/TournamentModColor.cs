/// <summary>
/// Declares tournament modifier colors with Any as 0 and four colors numbered from 1.
/// </summary>
public enum TournamentModColor
{
	Any,
	Red,
	Blue,
	Green,
	Purple
}
