/*
 * Heals enemies in two passes. It first plays the heal effect on each enemy's slot and waits 0.2
 * seconds. It then adds hp to each enemy and shows the number on the enemy's node, where one is
 * found.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Actions
{
	public class HealEnemies : BattleAction
	{
		public float hp;
		public IEnumerable<Unit> enemies;

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			foreach (var u in enemies)
			{
				// A failing effect for one enemy is only logged, so the other effects and the
				// heals still run.
				try
				{
					ic.view.ApplyEffectToEnemy("get_heal", u.position.value, 3);
				}
				catch (Exception ex)
				{
					ic.root.logger.Log(ex.Message);
				}
			}
			yield return ic.view.GetWait(0.2f);
			foreach (var u in enemies)
			{
				u.ChangeHp(hp);
				var node = ic.view.FindEnemyNode(u);
				if (node != null)
				{
					node.ShowHeal(hp);
				}
			}
		}
	}
}
