/*
 * Pays out the random level shown in view: it spawns the resources, shows the chest popup and
 * waits for it to close. It then applies the reward, re-enables the start button and runs the
 * random marker appearance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetBattleReward : MenuAction
{
	public RandomLevelView view;

	public override IEnumerator ApplyCoro(GameController gc)
	{
		RandomLevelSlot slot = this.view.SlotData as RandomLevelSlot;
		this.view.SpawnResource(slot.resources.content);
		yield return new BattleWait(1.0);
		PopupController.Show<ChestStored>(PopupType.ChestReward, slot.chest, true);
		yield return new WaitWhile(() => PopupController.inst.current.value == PopupType.ChestReward);
		// Read before the reward is applied. QuestIntro plays only when the pet battle tutorial
		// has not ended and exactly one random tutorial is complete.
		bool hasAfterPetTutorial = !gc.primalBody.tutorialCustomTrigger.endPetBattleTutorial.value && gc.primalBody.tutorialCustomTrigger.randomTutorialCompleteCount == 1;
		slot.Applyreward();
		this.view.startLevel.interactable = true;
		yield return new RandomMarkerAppear();
		if (hasAfterPetTutorial)
		{
			yield return new PlayCutscene("QuestIntro", false, true);
		}
		yield break;
	}
}
