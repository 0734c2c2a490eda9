/*
 * Sync message that restarts the bonus timer of a marker in the first chapter.
 */
using System;

public class SyncMarkerBonusTimer : SyncMessage
{
	public int markerIndex;

	public override void Do(PrimalBody body)
	{
		// Does nothing when there are no chapters or the index is past the marker count.
		if(body.chapters.Count > 0 && body.chapters[0].markers.Count > markerIndex)
		{
			MarkerState marker = body.chapters[0].markers[markerIndex];

			// bonusResourceTimerLength is read as minutes; a value of 30 sets the timer to now
			// plus 30 minutes.
			marker.bonusDateTime.value = body.GetNow() + TimeSpan.FromMinutes(GameData.instance.battleDesign.bonusResourceTimerLength);
		}
	}
}
