/*
 * Sync message that reloads the event slot whose descriptor numericId equals id; First throws if
 * none matches.
 */
using System.Linq;

public class SyncReloadEventSlot : SyncMessage
{
	public int id;

	public override void Do(PrimalBody body)
	{
		var slot = (EventSlot)body.randomMapController.levelSlots.First(val => val.GetDesc().numericId == id);
		slot.ReloadTime(false);
	}
}
