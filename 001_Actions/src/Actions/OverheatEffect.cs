using System;
using System.Collections.Generic;
using System.Linq;

namespace Actions
{
	/// <summary>
	/// An overheated monster: while it lasts it holds the listed immunity effects, which cannot be
	/// purged and end with it.
	/// </summary>
	[Serializable]
	public class OverheatEffect : EnemyEffect
	{
		public List<string> immuns;

		public override void Spread()
		{
			base.Spread();
			if (immuns == null)
				return;
			foreach (var immune in immuns)
			{
				var effect = root.root.gameData.enemyEffects.FirstOrDefault(a => a.id == immune).Clone();
				effect.canBePurged = false;
				effect.isPositive = false;
				carrier.PushEffect(effect);
				collect = fellAsleep.Listen(() => effect.ToSleep());
			}
		}
	}
}
