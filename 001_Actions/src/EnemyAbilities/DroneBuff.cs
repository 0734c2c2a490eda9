/*
 * Lets a drone buff the first living boss: after the boost visual it clones the enemy effect whose
 * id matches the effect field and attaches a PurgeAfterEvent given the drone's fellAsleep stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class DroneBuff : EnemyAbility
	{
		public string effect;

		public override IEnumerator Activate(Unit enemy, InstanceController ic)
		{
			Unit target = ic.enemies.aliveEnemies.FirstOrDefault((Unit e) => e.mi.monsterType == MonsterType.Boss);
			if (target == null)
			{
				yield break;
			}
			Utils.PlayRustyBossSound("DroneBoost");
			ic.view.ApplyEffectToEnemyNode("drone_action_fx", enemy.position.value, 1, 2.8f).SetTrigger("boost");
			yield return ic.view.GetWait(0.9f);
			EnemyEffect newEffect = GameData.instance.enemyEffects.FirstOrDefault((EnemyEffect val) => val.id == this.effect);
			// The clone is skipped if the boss already holds an effect with that id, so repeated
			// casts do not stack it.
			if (!target.effects.Any((EnemyEffect e) => e.id == newEffect.id))
			{
				target.PushEffect(newEffect.Clone<EnemyEffect>(), false);
			}
			if (!target.HasEffect<PurgeAfterEvent>())
			{
				PurgeAfterEvent purgeAfterEvent = this.root.NewEnemyEffect<PurgeAfterEvent>();
				purgeAfterEvent.streamEvent = this.carrier.fellAsleep;
				target.PushEffect(purgeAfterEvent, false);
			}
			yield break;
		}
	}
}
