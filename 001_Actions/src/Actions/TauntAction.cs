/*
 * Brings the taunt target to slot 0 if it is elsewhere, then pushes a siege effect of the given
 * duration onto it.
 */
using System.Collections;

namespace Actions
{
	public class TauntAction : BattleAction
	{
		public float duration;
		public Unit tauntTarget;

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			if (tauntTarget.position.value != 0)
				yield return new SwapTwoAction {slot1 = 0, slot2 = tauntTarget.position.value};
			tauntTarget.PushEffect(ic.NewEnemyEffect<SiegeEffect>(duration, 99999f), false);
		}

		public override bool sequential
		{
			get
			{
				return true;
			}
		}
	}
}
