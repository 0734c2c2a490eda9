using System;

/// <summary>
/// The player's side of the tournament cycle: the pause between tournaments is the registration
/// window, then registered players fight while the tournament runs, then wait for the reward.
/// Dates come from DynamicGameData, in local time like the registration screen's timers.
/// </summary>
[Serializable]
public class TournamentBase
{
	/// <summary>
	/// When the player registered; the minimum date means not registered.
	/// </summary>
	public DateTime date = DateTime.MinValue;
	public int score;
	public string GoodModifId;
	public string BadModifId;

	bool Registered(DynamicGameData.Tournament t)
	{
		return date >= t.startPauseDate && date != DateTime.MinValue;
	}

	public RegStatus TournamentRegistrStatus(DynamicGameData dgData, PrimalBody body)
	{
		var t = dgData.tournament.value;
		if (t == null)
			return RegStatus.Error;
		var now = DateTime.Now;
		if (now >= t.startPauseDate && now < t.endPauseDate)
			return Registered(t) ? RegStatus.subscribed : RegStatus.readySubscribing;
		if (now >= t.startTournamentDate && now < t.endTournamentDate)
			return Registered(t) ? RegStatus.turnamentEnabled : RegStatus.technicalTimer;
		if (now >= t.endTournamentDate)
			return Registered(t) ? RegStatus.rewardTimer : RegStatus.technicalTimer;
		return RegStatus.Error;
	}

	/// <summary>
	/// The end of the phase the cycle is in now: the next of the cycle's dates after now, or the
	/// tournament's end once all have passed.
	/// </summary>
	public DateTime TournamentOtherPouse(DynamicGameData dgData, PrimalBody body)
	{
		var t = dgData.tournament.value;
		var now = DateTime.Now;
		foreach (var d in new[] { t.startPauseDate, t.endPauseDate, t.startTournamentDate, t.endTournamentDate })
		{
			if (d > now)
				return d;
		}
		return t.endTournamentDate;
	}

	/// <summary>
	/// Registration is open during the pause, for a player not yet registered.
	/// </summary>
	public bool canRegistration(PrimalBody body)
	{
		var t = DynamicGameData.instance.tournament.value;
		var now = DateTime.Now;
		return now >= t.startPauseDate && now < t.endPauseDate && !Registered(t);
	}

	/// <summary>
	/// Registers the player for the coming tournament with a fresh score; false when registration
	/// is not open.
	/// </summary>
	public bool registrationForTournament(PrimalBody body)
	{
		if (!canRegistration(body))
			return false;
		var t = DynamicGameData.instance.tournament.value;
		date = DateTime.Now;
		score = 0;
		GoodModifId = t.positiveMods != null && t.positiveMods.Count > 0 ? t.positiveMods[0] : null;
		BadModifId = t.negativeMods != null && t.negativeMods.Count > 0 ? t.negativeMods[0] : null;
		return true;
	}
}
