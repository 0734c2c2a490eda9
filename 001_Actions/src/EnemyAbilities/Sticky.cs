using System;

namespace EnemyAbilities
{
	/// <summary>
	/// While it lasts the player's weapon hits deal their damage divided by devider.
	/// </summary>
	[Serializable]
	public class Sticky : EnemyEffect
	{
		public float devider = 1f;

		public override void Spread()
		{
			base.Spread();
			collect = root.meleeHitProcessor.Affect(this, hit =>
			{
				hit.damage /= devider;
				return hit;
			});
		}
	}
}
