/*
 * Holds a bear's experience, next-level threshold and level as reactive cells, and lets it level
 * up once experience reaches the threshold.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

[Serializable]
public class Bear : Organism<PrimalBody, PrimalBody>
{
	public Cell<float> xp = new Cell<float>();
	public Cell<float> nextLevelXp = new Cell<float>(1);
	public Cell<int> level = new Cell<int>(1);

	[NonSerialized]
	public ICell<float> currentMaxLife;

	public ICell<bool> levelUpAvailable
	{
		get { return xp.SelectMany(val1 => nextLevelXp, (val1, val2) => val1 >= val2); }
	}

	public void LevelUp()
	{
		if (!levelUpAvailable.value)
		{
			return;
		}
		
		// Leftover experience carries over: xp 5 with a threshold of 3 leaves 2.
		xp.value -= nextLevelXp.value;
		level.value++;
	}

	public override void WakeUp()
	{
		base.WakeUp();
	}
}
