/// <summary>
/// Declares tournament modifier kinds: Positive as 0 and Negative as 1.
/// </summary>
public enum TournamentModType
{
	Positive,
	Negative
}
