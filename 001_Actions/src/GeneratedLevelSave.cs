/*
 * Serializable save of a generated level: its id plus one list of enemy pack ids for each step.
 */
using System.Collections.Generic;
using MsgPack.Serialization;

[System.Serializable]
public class GeneratedLevelSave
{
	[MessagePackMemberAttribute(0)]
	public string id;

	[MessagePackMemberAttribute(1)]
	public List<List<string>> enemies = new List<List<string>>();
}
