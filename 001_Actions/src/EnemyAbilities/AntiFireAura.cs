/*
 * Whenever an EndUnitSpawn action passes through the root's actionDone stream, the carrier pushes
 * a fresh AntiFire as an aura effect.
 */
using System;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class AntiFireAura : AntiFire
	{
		public override void Spread()
		{
			base.Spread();
			this.collect = this.root.actionDone.Where((BattleAction val) => val is Actions.EndUnitSpawn).Listen(delegate
			{
				AntiFire antiFire = this.root.NewEnemyEffect<AntiFire>();
				this.carrier.PushAuraEffect(antiFire, false);
			});
		}
	}
}
