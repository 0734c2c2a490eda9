using System;

/// <summary>
/// One row of the tournament leaderboard.
/// </summary>
[Serializable]
public class TournamentMembers
{
	public string userId;
	public string nickname;
	public int score;
}
