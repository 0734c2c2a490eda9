/*
 * Unless the target is the only enemy or is frozen, plays its special animation and waits 0.5
 * seconds. If it stands in slot 0, it is then swapped with the highest-role other enemy.
 */
using System.Linq;
using System.Collections;

namespace Actions
{
	public class StealthAction : BattleAction
	{
		public Unit stealthTarget;

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			if (ic.enemies.count == 1 || stealthTarget.HasEffect<global::Freeze>())
				yield break;
			ic.view.GetEnemyNode(stealthTarget).enemyView.SendTrigger("special");
			yield return new BattleWait(0.5f);
			Unit sortedTarget = (from e in ic.enemies.EveryOneButNotThis(stealthTarget) orderby e.mi.role descending select e).First();
			if (stealthTarget.position.value == 0)
				yield return new SwapTwoAction {slot1 = stealthTarget.position.value, slot2 = sortedTarget.position.value};
		}
	}
}
