/*
 * Sync message that moves a resting pet to Free once its rest time is over.
 */
using System.Linq;

public class SyncPetStatus : SyncMessage
{
	public string petId;

	public override void Do(PrimalBody body)
	{
		var petContainer = body.availableCards.OfType<PassiveContainer>().First(container => container.id == petId);

		// A time equal to restEnd still counts as resting; First throws if no container has petId.
		if(petContainer.battleState.value != PetBattleState.Rest 
		   || body.GetNow() <= petContainer.restEnd.value)
		{ 
			return;
		}
		petContainer.battleState.value = PetBattleState.Free;
	}
}
