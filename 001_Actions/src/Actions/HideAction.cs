/*
 * Unless the hide target already stands in slot 2, swaps it with the highest-role alive enemy and
 * shows a "Hide" line; it then gets a hide effect either way.
 */
using System.Linq;
using System.Collections;

namespace Actions
{
	public class HideAction : BattleAction
	{
		public Unit hideTarget;

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			// Ordering by role descending puts the highest role value first.
			Unit sortedTarget = (from e in ic.enemies.aliveEnemies orderby e.mi.role descending select e).First();
			if (hideTarget.position.value != 2) {
				yield return new SwapTwoAction
				{
					slot1 = hideTarget.position.value,
					slot2 = sortedTarget.position.value
				};
				ic.view.SayIt(hideTarget, "Hide");

			}
			hideTarget.PushEffect(ic.NewEnemyEffect<HideEffect>(), false);
		}
	}
}
