/*
 * Each time an EndUnitSpawn action completes, the carrier pushes a new AoeImmune aura effect
 * carrying this effect's abilityids.
 */
using System;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class AoeImmuneAura : AoeImmune
	{
		public override void Spread()
		{
			base.Spread();
			this.collect = this.root.actionDone.Where((BattleAction val) => val is Actions.EndUnitSpawn).Listen(delegate
			{
				AoeImmune aoeImmune = this.root.NewEnemyEffect<AoeImmune>();
				aoeImmune.abilityids = this.abilityids;
				this.carrier.PushAuraEffect(aoeImmune, false);
			});
		}
	}
}
