using System;

namespace Actions
{
	/// <summary>
	/// Dug in at the front: the carrier cannot be swapped out, and incoming damage is cut by
	/// damageReduction.
	/// </summary>
	[Serializable]
	public class TrenchEffect : SwapBlockerEffect
	{
		public float damageReduction;

		public override void Spread()
		{
			base.Spread();
			collect = carrier.hitProcessor.Affect(this, hit =>
			{
				hit.damage -= hit.damage * damageReduction;
				return hit;
			});
		}
	}
}
