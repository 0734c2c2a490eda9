/// <summary>
/// Serializable tournament timing and room-size settings, all plain ints.
/// </summary>
[System.Serializable]
public class TournamentOrg
{
	public int tournamentDuration;
	public int tournamentRest;
	public int timeBetween;
	public int roomMembers;
}
