/*
 * Holds a tutorial step by taking a stop-time effect, forcing use of one card and waiting until
 * that card's ability is successfully used, then releasing the effect and optionally reporting the
 * wait to analytics. Activate takes the effect handle, queues the waiting coroutine as a command,
 * then calls ForceToUse.
 */
using System.Collections;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using MsgPack;
using MsgPack.Serialization;
using System.Linq;

namespace TutorialUtils
{
    [System.Serializable]
    public class ForceUseAbility : AnimationCustomAction
    {
		[AbilityAttrib(0)]
		[MessagePackMember(0)]
		public string cardId;

		[AbilityAttrib(1)]
		[MessagePackMember(1)]
		public int count = 1;

			[AbilityAttrib(2)]
			[MessagePackMember(2)]
			public List<string> localiticInfo;

		IDisposable _stopTimeAffect;
		
		public override void Activate(InstanceController ic)
		{
			// Kept in a field so the coroutine can dispose it after the card is used.
			_stopTimeAffect = ic.stopTime.Affect(ic, true);
			
			ic.PushCommand(new CustomBattleActionBlind(stopRightThereCriminalScum(ic)));

				ic.abilityController.ForceToUse(cardId, count > 0 ? count : 1);
		}

		IEnumerator stopRightThereCriminalScum(InstanceController ic)
		{
			ic.tickCount++;
				string tutorialId = string.Empty;
				string tutorialStep = string.Empty;
				bool hasLocalitic = false;
				if(localiticInfo != null && localiticInfo.Count == 2)
				{
					tutorialId = localiticInfo[0];
					tutorialStep = localiticInfo[1];
					hasLocalitic = true;
				}

				Stopwatch sw = new Stopwatch();
				sw.Start();
				ic.root.logger.Log("ForceUseAbility start " + ic.tickCount);
            MainMenu.inst.dimState.value = new DimState(0f, 0.5f, -1, true);
			// Resumes on the first successful use whose id equals cardId; the stopwatch times this
			// wait.
			yield return new WaitForStreamEvent(ic.abilitySuccesfullyUsed.Where(ability => ability.id == cardId).FirstOnly());
			_stopTimeAffect.Dispose();
			ic.root.logger.Log("ForceUseAbility end " + ic.tickCount);
				sw.Stop();
				if(hasLocalitic)
				{
					// Analytics are sent only when a cutscene with the tutorial id as its name
					// exists.
					var descr = GameData.instance.cutscenes.FirstOrDefault(val => val.name == tutorialId);
					if(descr != null)
					{
						// Elapsed time is rounded to two decimals, so 3.456 seconds is reported as
						// 3.46.
						AnalyticsUtils.Tutorial(descr.localyticsName, Math.Round(sw.Elapsed.TotalSeconds, 2).ToString(), tutorialStep, tutorialId);
					}
				}
		}
	}
}
