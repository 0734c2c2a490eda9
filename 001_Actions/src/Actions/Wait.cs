/*
 * Waits the given number of seconds through the view's wait, as a sequential, time-blocking
 * action.
 */
using System.Collections;

namespace Actions
{
	public class Wait : BattleAction
	{
		float duration;

		public Wait(float seconds)
		{
			duration = seconds;
		}

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			yield return ic.view.GetWait(duration);
		}

		public override bool sequential
		{
			get
			{
				return true;
			}
		}

		public override bool timeBlocking
		{
			get
			{
				return true;
			}
		}
	}
}
