using System;
using System.Collections.Generic;

namespace EnemyAbilities
{
	/// <summary>
	/// Makes the carrier immune to the hits of the listed abilities.
	/// </summary>
	[Serializable]
	public class AoeImmune : EnemyEffect
	{
		public List<string> abilityids = new List<string>();

		public override void Spread()
		{
			base.Spread();
			collect = carrier.hitProcessor.Affect(this, hit =>
			{
				if (abilityids != null && abilityids.Contains(hit.info.id))
				{
					hit.damage = 0;
					hit.succesful = false;
					root.view.ShowImmuneEffect(1, carrier.position.value);
				}
				return hit;
			});
		}
	}
}
