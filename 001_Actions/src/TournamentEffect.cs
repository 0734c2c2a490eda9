using System;

/// <summary>
/// A tournament modifier from the design data (GameData.tournamentMods), living on the battle's
/// player while a tournament fight runs.
/// </summary>
[Serializable]
public class TournamentEffect : Organism<Player, InstanceController>
{
	public string id;
	public string name;
	public string description;
}
