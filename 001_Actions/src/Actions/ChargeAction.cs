/*
 * Moves the charge target into front slot 0 with a swap, unless it is already there or it is the
 * only enemy.
 */
using System.Collections;

namespace Actions
{
	public class ChargeAction : BattleAction
	{
		public Unit chargeTerget;
		
		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			if (ic.enemies.count == 1)
				yield break;
			if (chargeTerget.position.value != 0)
				yield return new SwapTwoAction {slot1 = chargeTerget.position.value, slot2 = 0};
		}
	}
}
