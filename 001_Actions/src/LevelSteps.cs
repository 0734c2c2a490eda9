/*
 * Serializable generated level built from a source marker, a game mode and ordered stage actions.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LevelSteps
{
	public LocalMarkerDescription source;
	public GameMode gameMode;
	public List<StageAction> steps = new List<StageAction>();

	/// <summary>
	/// Builds one id list per step, in step order, from each step's pack pool; source must not be
	/// null.
	/// </summary>
	public GeneratedLevelSave SaveData()
	{
		var save = new GeneratedLevelSave { id = source.id };
		foreach(var step in steps)
		{
			var list = new List<string>();
			foreach(var pack in step.packDescription.GetPool())
			{
				list.Add(pack.id);
			}
			save.enemies.Add(list);
		}
		return save;
	}
}
