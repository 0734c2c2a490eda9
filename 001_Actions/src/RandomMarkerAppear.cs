/*
 * Swaps random map markers. It first waits for any open popup to close, giving up after 3 seconds.
 * It then plays idle and hide on the first temp marker before removing it, and starts the first
 * new marker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RandomMarkerAppear : MenuAction
{
	public override IEnumerator ApplyCoro(GameController gc)
	{
		if (PopupController.inst.current.value != PopupType.None)
		{
			yield return new WaitForStreamEventTimeout(PopupController.inst.current.WhenOnce((PopupType val) => val == PopupType.None), 3f, null, false);
		}
		List<LevelSlotView> markers = RandomMapView.Instance.Markers;
		RandomLevelView newView = markers.OfType<RandomLevelView>().FirstOrDefault((RandomLevelView val) => val.isNew);
		// The temp marker is removed even when no new marker exists; the early exit below comes
		// after the removal.
		RandomLevelView oldView = markers.OfType<RandomLevelView>().FirstOrDefault((RandomLevelView val) => val.temp);
		if (oldView != null)
		{
			oldView.animator.SetTrigger("idle");
			yield return new BattleWait(1.0);
			oldView.animator.SetTrigger("hide");
			yield return new BattleWait(1.0);
			RandomMapView.Instance.RemoveMarker(oldView);
		}
		if (newView == null)
		{
			yield break;
		}
		newView.ResetAllTriggers();
		// A reloading slot's marker plays its timer animation instead of appear.
		newView.animator.SetTrigger(newView.SlotData.isReloading.value ? "timer" : "appear");
		newView.stopAnimator = false;
		yield break;
	}
}
