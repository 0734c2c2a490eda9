using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level's asset: the monster and boss models its bundles must bring.
/// </summary>
public class LevelDescriptor : ScriptableObject
{
	public List<string> monsterNames = new List<string>();
	public List<string> bossNames = new List<string>();
}
