using System;

namespace EnemyAbilities
{
	/// <summary>
	/// The carrier is in cover: incoming damage is cut by damageReduce.
	/// </summary>
	[Serializable]
	public class TakeCoverEffect : EnemyEffect
	{
		[IsPercentValue]
		[AbilityAttrib(0)]
		public float damageReduce = 0.5f;

		public TakeCoverEffect()
		{
			isPositive = true;
		}

		public override void Spread()
		{
			base.Spread();
			collect = carrier.hitProcessor.Affect(this, hit =>
			{
				hit.damage -= hit.damage * damageReduce;
				return hit;
			});
		}
	}
}
