/*
 * Sync message that sends PetFightResultData(false, false) to the random level slot whose
 * numericId is slotId.
 */
using System.Linq;

public class SyncStopPetBattle : SyncMessage
{
	public int slotId;

	public override void Do(PrimalBody body)
	{
		var slot = body.randomMapController.levelSlots.OfType<RandomLevelSlot>().FirstOrDefault(
			val => val.GetDesc().numericId == slotId);
		// A missing slot is logged and skipped instead of throwing.
		if(slot == null)
		{
			body.logger.Log("SyncStopPetBattle Eroor. Slot : " + slotId + " is null", false);
			return;
		}
		slot.petFightResult.Send(new PetFightResultData(false, false));
	}
}
