/*
 * Sync message that assigns a color to the first level slot of the given marker type.
 */
using System.Linq;

public class ReplaceMarkerToColorSync : SyncMessage
{
	public LocationType markerType;
	public CollorType color;

	public override void Do(PrimalBody body)
	{
		var controller = body.randomMapController;
		// With no match, null is passed to PlaceSlotToColor.
		var slot = controller.levelSlots.FirstOrDefault(val => val.Type == markerType);
		controller.PlaceSlotToColor(slot, color);
	}
}
