/*
 * When more than one enemy exists, and with the given chance, moves the front enemy to a slot
 * picked by RandomRange(1, count).
 */
namespace Actions
{
	public class MoveRandom : InstantAction
	{
		private float chance;

		public MoveRandom(float chnce)
		{
			chance = chnce;
		}

		public override void Apply(InstanceController ic)
		{
			if (ic.enemies.count > 1)
			{
				if (ic.randomValue < chance)
				{
					ic.enemies.MoveFrontTo(ic.RandomRange(1, ic.enemies.count));
				}
			}
		}
	}
}
