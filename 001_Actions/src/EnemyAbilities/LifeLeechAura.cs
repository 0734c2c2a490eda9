/*
 * Each time an EndUnitSpawn action completes, the carrier pushes a fresh LifeLeech aura effect
 * carrying this effect's hpCoeff.
 */
using System;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class LifeLeechAura : LifeLeech
	{
		public override void Spread()
		{
			base.Spread();
			this.collect = this.root.actionDone.Where((BattleAction val) => val is Actions.EndUnitSpawn).Listen(delegate
			{
				LifeLeech lifeLeech = this.root.NewEnemyEffect<LifeLeech>();
				lifeLeech.hpCoeff = this.hpCoeff;
				this.carrier.PushAuraEffect(lifeLeech, false);
			});
		}
	}
}
