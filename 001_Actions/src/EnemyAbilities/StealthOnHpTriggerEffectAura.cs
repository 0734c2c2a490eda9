/*
 * After the base Spread, each completed EndUnitSpawn action makes the carrier push a new
 * StealthOnHpTriggerEffect aura effect that copies this effect's procent value.
 */
using System;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class StealthOnHpTriggerEffectAura : StealthOnHpTriggerEffect
	{
		public override void Spread()
		{
			base.Spread();
			this.collect = this.root.actionDone.Where((BattleAction val) => val is Actions.EndUnitSpawn).Listen(delegate
			{
				StealthOnHpTriggerEffect stealthOnHpTriggerEffect = this.root.NewEnemyEffect<StealthOnHpTriggerEffect>();
				stealthOnHpTriggerEffect.procent = this.procent;
				this.carrier.PushAuraEffect(stealthOnHpTriggerEffect, false);
			});
		}
	}
}
