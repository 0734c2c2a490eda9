/*
 * Sync message that restores the pet-battle tutorial state after disconnecting the tutorial's
 * inner connections. When the tutorial slot is missing, not green or hard, it ends the tutorial
 * and resets the rabbit passive. Otherwise it ends the slot's pet battle now without a reward,
 * frees every pet passive, and queues the SendFriendDlg cutscene.
 */
using System.Linq;

public class SyncFuckingPetRestoreTutorial : SyncMessage
{
	public override void Do(PrimalBody body)
	{
		var connContainer = body.tutorialCustomTrigger.RestorePetBattleTutorialInnerConnections;

		// This runs before either branch, so no earlier connection stays attached.
		connContainer.DisconnectAll();

		var map = body.randomMapController;

		var rndLvls = map.levelSlots.OfType<RandomLevelSlot>().ToList();

		var levelSlot = rndLvls.FirstOrDefault((val) => val.id == "TutorialRandomLevel");

		if (levelSlot == null || levelSlot.collor != CollorType.Green || levelSlot.difficulty == Difficulty.Hard) //под тютор нрандомная локация или слот была удалена
		{
			body.tutorialCustomTrigger.endPetBattleTutorial.value = true;
			body.instanceController.passivesController.Reset("rabbit");
			return;
		}

		levelSlot.petBattleEnd.value = body.GetNow();
		levelSlot.petInBattle.value = false;
		levelSlot.haveReward.value = false;

		var passives = body.availablePassives.OfType<PassiveContainer>();

		foreach(var pass in passives)
		{
			pass.restEnd.value = body.GetNow();
			pass.battleState.value = PetBattleState.Free;
		}

		GameController.instance.PushCommand(new PlayCutscene("SendFriendDlg", false, true), false, false);
	}
}
