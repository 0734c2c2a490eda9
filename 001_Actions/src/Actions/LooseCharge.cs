/*
 * With the given chance, removes one charge from the enemy; Math.Max keeps it at zero or above, so
 * a charge of 0 stays 0.
 */
namespace Actions
{
	public class LooseCharge : InstantAction
	{
		float chance;
		Unit enemy;

		public LooseCharge(Unit e, float chnce)
		{
			chance = chnce;
			enemy = e;
		}

		public override void Apply(InstanceController ic)
		{
			if (ic.randomValue <= chance)
			{
				enemy.charge.value = System.Math.Max(enemy.charge.value - 1, 0);
			}
		}
	}
}
