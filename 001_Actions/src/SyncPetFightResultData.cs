/*
 * Sync message that reports a finished pet fight for the slot whose descriptor id is levelId.
 */
using System.Linq;

public class SyncPetFightResultData : SyncMessage
{
	public string levelId;

	public override void Do(PrimalBody body)
	{
		var slot = (RandomLevelSlot)body.randomMapController.levelSlots.First(levelSlot => levelSlot.GetDesc().id == levelId);

		// Sends a result only when the pet is in battle and its battle end time has passed.
		if(!slot.petInBattle.value || body.GetNow() < slot.petBattleEnd.value)
			return;

		slot.petFightResult.Send(new PetFightResultData(true, false));
	}
}
