using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TutorialUtils
{
	/// <summary>
	/// A scripted step of a cutscene or a level (highlight, forced tap, window...). A cutscene step
	/// runs each of its actions in this order: Activate(ic) at once, then ActivateCoro(ic) alongside,
	/// then Activate(gc) and ActivateBlocking(ic), each waited for. An action overrides the forms it
	/// needs; the others do nothing.
	/// </summary>
	[Serializable]
	public class AnimationCustomAction
	{
		public virtual void Activate(InstanceController ic)
		{
		}

		public virtual IEnumerator Activate(GameController gc)
		{
			yield break;
		}

		public virtual IEnumerator ActivateCoro(InstanceController ic)
		{
			yield break;
		}

		public virtual IEnumerator ActivateBlocking(InstanceController ic)
		{
			yield break;
		}

		/// <summary>
		/// The effects the level loader must load before the action runs.
		/// </summary>
		public virtual IEnumerable<string> RequireEffects(InstanceController ic)
		{
			return Enumerable.Empty<string>();
		}
	}
}
