/*
 * Brings the target to slot 0 with a swap if it is elsewhere, then pushes an overheat effect of
 * the given duration that carries the immunity list.
 */
using System.Collections;
using System.Collections.Generic;


namespace Actions
{
	public class OverheatAction : BattleAction
	{
		public float duration;
		public List<string> immuns;
		public Unit target;

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			if (target.position.value != 0)
				yield return new SwapTwoAction {slot1 = 0, slot2 = target.position.value};
			var heat = ic.NewEnemyEffect<OverheatEffect>(duration, 99999f);
			heat.immuns = immuns;
			target.PushEffect(heat, false);
		}
	}
}
