using System;

namespace EnemyAbilities
{
	/// <summary>
	/// The carrier dodges the next avoidable hit; the dodge uses the effect up.
	/// </summary>
	[Serializable]
	public class Evasion : EnemyEffect
	{
		public Evasion()
		{
			isPositive = true;
			canBePurged = true;
		}
	}
}
