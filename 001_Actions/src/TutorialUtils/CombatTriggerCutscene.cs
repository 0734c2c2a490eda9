using System;
using System.Collections;
using System.Collections.Generic;
using MsgPack.Serialization;

namespace TutorialUtils
{
	/// <summary>
	/// A battle trigger that plays cutscenes (animationId) when its moment comes.
	/// </summary>
	[Serializable]
	public class CombatTriggerCutscene : CombatTrigger
	{
		[AbilityAttrib(0)]
		[MessagePackMember(0)]
		public List<string> animationId = new List<string>();

		/// <summary>
		/// Queues the trigger's cutscenes in order, then the trigger sleeps: it fires once.
		/// </summary>
		public virtual IEnumerator Activate()
		{
			foreach (string id in animationId)
				carrier.PushCommand(new Actions.Cutscene(id, false), false, false, false);
			ToSleep();
			yield break;
		}

		/// <summary>
		/// The organism's own spread, for triggers that set up everything else themselves.
		/// </summary>
		protected void BaseSpread()
		{
			base.Spread();
		}

		/// <summary>
		/// What the custom actions of the trigger's cutscenes need.
		/// </summary>
		public override IEnumerable<string> RequireEffects()
		{
			List<string> effects = new List<string>();
			foreach (string id in animationId)
			{
				CutsceneDescription cutscene = GameData.instance.cutscenes.Find(c => c.name == id);
				if (cutscene != null)
					InstanceLoader.CacheCusceneSteps(cutscene, effects);
			}
			return effects;
		}
	}
}
