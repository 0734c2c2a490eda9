/*
 * Serializable tournament modifier with a color, a type, an effect and description, two further
 * effects with two attributes each, and a modRemove string list.
 */
using System.Collections.Generic;

[System.Serializable]
public class TournamentMod
{
	public string id;

	public string name;

	public TournamentModColor modColor;

	public TournamentModType modType;

	public string effect;
	public string description;

	public string effect1;

	public string effect1Attribute1;
	public string effect1Attribute2;

	public string effect2;

	public string effect2Attribute1;
	public string effect2Attribute2;

	public List<string> modRemove = new List<string>();
}
