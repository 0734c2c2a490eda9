/*
 * For a non-null target, brings it to slot 0 and pushes a trench effect of the given duration. The
 * effect's damageReduction is taken from damageReflection.
 */
using System.Collections;

namespace Actions
{
	public class TrenchAction : BattleAction
	{
		public float duration;
		public float damageReflection;
		public Unit tauntTarget;

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			if (tauntTarget == null)
				yield break;
			if (tauntTarget.position.value != 0)
				yield return new SwapTwoAction {slot1 = 0, slot2 = tauntTarget.position.value};
			var trench = ic.NewEnemyEffect<TrenchEffect>(duration, 99999f);
			trench.damageReduction = damageReflection;
			tauntTarget.PushEffect(trench, false);
		}
	}
}
