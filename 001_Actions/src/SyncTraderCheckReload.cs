/// <summary>
/// Sync message asking the trader controller to check for a reload; Single returns true.
/// </summary>
public class SyncTraderCheckReload : SyncMessage
{
	public override void Do(PrimalBody body)
	{
		body.traderController.CheckReload();
	}

	public override bool Single()
	{
		return true;
	}
}
