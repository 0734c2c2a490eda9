/// <summary>
/// Sync message that clears the isNew flag on every quest in the body.
/// </summary>
public class SetAllQuestNewProperty : SyncMessage
{
	public override void Do(PrimalBody body)
	{
		Utils.ForEach(body.questController.quests, (quest) => quest.isNew.value = false);
	}
}
