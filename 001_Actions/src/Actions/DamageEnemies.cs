/*
 * Rolls one hit against each target enemy and applies every result in turn.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;


namespace Actions
{
	public class DamageEnemies : InstantAction
	{
		public HitInfo hit;
		public HitResult damageDone = new HitResult();
		List<Unit> enemies;

		public DamageEnemies(Unit _enemy, HitInfo _hit)
			: this(_enemy.Lift(), _hit)
		{
		}

		public DamageEnemies(IEnumerable<Unit> _enemy, HitInfo _hit)
		{
			hit = _hit;
			// ToList copies the targets, so later changes to the passed sequence do not change who
			// is hit.
			enemies = _enemy.ToList();
		}

		public override void Apply(InstanceController ic)
		{
			foreach (var u in enemies)
			{
				var result = hit.Roll(u, ic);
				// damageDone keeps only the latest roll, so with several targets it holds the last
				// enemy's result.
				damageDone = result;
				result.Apply(ic);
			}
		}
	}
}
