/*
 * Pushes the stored effect onto one unit when the random roll is at most the given chance; the
 * same effect instance is pushed on every Apply.
 */
namespace Actions
{
	public class PushEnemyEffect : InstantAction
	{
		private float chance;
		private EnemyEffect effect;
		private Unit enemy;

		public PushEnemyEffect(EnemyEffect eff, Unit e, float chnce)
		{
			effect = eff;
			chance = chnce;
			enemy = e;
		}

		public override void Apply(InstanceController ic)
		{
			if (ic.randomValue <= chance)
			{
				enemy.PushEffect(effect, false);
			}
		}
	}
}
