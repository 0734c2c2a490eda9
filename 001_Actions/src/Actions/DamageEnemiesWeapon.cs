/*
 * Subclass of DamageEnemies that adds no members and only forwards one or many target units plus
 * hit info to base constructors.
 */
using System.Collections.Generic;

namespace Actions
{
	public class DamageEnemiesWeapon : DamageEnemies
	{
		public DamageEnemiesWeapon(Unit _enemy, HitInfo _hit)
			: base(_enemy, _hit)
		{
		}

		public DamageEnemiesWeapon(IEnumerable<Unit> _enemy, HitInfo _hit)
			: base(_enemy, _hit)
		{
		}
	}
}
