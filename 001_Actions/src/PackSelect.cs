/*
 * monsterDesc reads the first pack entry, or the default when the pack is empty; setting it
 * replaces the first entry in place or adds it to an empty pack.
 */
using System.Collections.Generic;
using System.Linq;

public class PackSelect {
	public List<MonsterInformation> preview = new List<MonsterInformation>();
	public List<MonsterInformation> monsterPack = new List<MonsterInformation>();

	public MonsterInformation monsterDesc
	{
		get
		{
			return monsterPack.FirstOrDefault();
		}
		set
		{
			if (monsterPack.Count > 0)
			{
				monsterPack.RemoveAt(0);
				monsterPack.Insert(0, value);
			}
			else
			{
				monsterPack.Add(value);
			}

		}
	}
}
