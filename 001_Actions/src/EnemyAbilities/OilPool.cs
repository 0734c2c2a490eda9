/*
 * Runs the base Damage attack, waits half a second, then pushes an OilPoolEffect with this
 * duration onto the battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class OilPool : Damage
	{
		[AbilityAttrib(0)]
		public float duration = 10f;

		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			yield return new ActionProcess(base.Activate(e, ic), ic, false);
			yield return ic.view.GetWait(0.5f);
			ic.PushEffect(new OilPoolEffect
			{
				duration = this.duration
			});
			// With a single survivor nobody is left to swap, so slot 0 is swapped with a random
			// side enemy only when another enemy lives.
			if (ic.enemies.aliveEnemies.Count > 1)
			{
				ic.PushCommand(new Actions.SwapTwoAction
				{
					slot1 = 0,
					slot2 = ic.enemies.randomSideEnemy.position.value
				}, false, false, false);
			}
			yield break;
		}
	}
}
