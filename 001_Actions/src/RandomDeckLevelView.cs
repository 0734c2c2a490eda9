/*
 * Map slot view for a random-deck event. Fill binds the slot's reload state and the current time
 * to the reload timer, skip cost and active timer, and runs Activate to switch between the active
 * and reloading looks. A tap opens the fight preview or the skip popup. Activate resets all
 * triggers, then either snaps to an idle state or plays the hide, appear and timer transitions
 * with waits, greying the material while the slot reloads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomDeckLevelView : LevelSlotView
{
	public Text timerActiveText;
	public Image arialICon;

	void Awake()
	{
		// Creates the material before base.Awake, which assigns it to the background.
		cachedMaterial = Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material;
		base.Awake();
		arialICon.material = cachedMaterial;
	}

	public override void Fill(LevelSlot slot)
	{
		// Drops the bindings from a previous Fill so refills do not update this view twice.
		collector.DisconnectAll();
		SlotData = slot;
		var data = SlotData as RandomDeckSlot;
		isNew = data.oldPosition != null && data.isNew.value;
		// A new slot that has an old position blocks all trigger calls and makes Activate exit at
		// once.
		stopAnimator = isNew;

		var isShow = primalBody.tutorialCustomTrigger.randomExploreTutorial.value;
		if (isShow)
			gameController.menuProducer.Execute(Activate(!data.isReloading.value || isNew, 0f, true));
		else
		{
			SetTrigger("hide");
			SetTimerTrigger("hideIdle");
		}
		// Each later reload change plays the full transition with a 1 s delay before the timer
		// animation.
		collector.add = data.isReloading.ListenUpdates(val => gameController.menuProducer.Execute(Activate(!val, 1f, false)));
		collector.add = primalBody.nowIgnoreCutscene.Bind(val => {
			if (data.isReloading.value)
			{
				timerText.text = Utils.FormatDateTime(data.reloadDate.value - val);
				costText.text = data.GetSkipCostByTime(false).ToString();
			}
			else
				timerActiveText.text = Utils.FormatDateTime(data.activeDate.value - val);
		});

		collector.add = ZergEngineTools.ClickStream(startLevel, "TapButton").Listen(() =>
		{		
			if (!data.isReloading.value)
				PopupController.Show<EventSlot>(PopupType.EventFightPreview, data, true);
			else
				PopupController.Show<LevelSlot>(PopupType.SkipRandomMarker, slot, true);
		});
	}

	public override IEnumerator Activate(bool appear, float timerDelay, bool forceIdle, bool activeOnly = false)
	{
		if (stopAnimator)
			yield break;
		ResetAlltrigger();
		if (forceIdle)
		{
			// Sets the idle state without transition; appear selects idleActive.
			SetTimerTrigger(appear? "idleActive" : "idleTimer");
			cachedMaterial.SetFloat("isGrey", !appear ? 1 : 0);
			yield break;
		}

		// activeOnly skips the hide step and its one-second wait.
		if (!activeOnly)
		{
			SetTimerTrigger(appear ? "hideTimer" : "hideActive");
			yield return new BattleWait(1);
		}
		
		cachedMaterial.SetFloat("isGrey", !appear ? 1 : 0);
		SetTrigger("appear");
		yield return new BattleWait(timerDelay);
		SetTimerTrigger(appear ? "appearActive" : "appearTimer");
	}

	public void ResetAlltrigger()
	{
		animator.ResetTrigger("appear");
		animator.ResetTrigger("timer");
		animator.ResetTrigger("hide");
		timerAnimator.ResetTrigger("idleActive");
		timerAnimator.ResetTrigger("idleTimer");
		timerAnimator.ResetTrigger("hideTimer");
		timerAnimator.ResetTrigger("hideActive");
		timerAnimator.ResetTrigger("appearActive");
		timerAnimator.ResetTrigger("appearTimer");
	}
}
