using System;

namespace EnemyAbilities
{
	/// <summary>
	/// The carrier charges its casts faster while this lasts.
	/// </summary>
	[Serializable]
	public class BuffAttackRate : EnemyEffect
	{
		public float rateMultiplier = 2f;

		public BuffAttackRate()
		{
			isPositive = true;
			canBePurged = true;
		}

		public override void Spread()
		{
			base.Spread();
			carrier.chargeMultiplier.Affect(this, rateMultiplier);
		}
	}
}
