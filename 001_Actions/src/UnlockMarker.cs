/*
 * Unlocks the next campaign marker in a chapter, found by the ids of the previous and next
 * markers. With both marker views present, it plays the hide and fill on the previous marker and
 * the unlock animation and sound on the next, each only when that marker has an animator. It then
 * fills the next marker and sets both unlocked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnlockMarker : MenuAction
{
	private readonly string prev;

	private readonly string next;

	private readonly string locationId;

	public UnlockMarker(string prevId, string nextId, string locationId)
	{
		this.prev = prevId;
		this.next = nextId;
		this.locationId = locationId;
	}

	public override IEnumerator ApplyCoro(GameController gc)
	{
		LocalMapView localMap = LocalMapView.Instance;
		LocalMapMarker prevMarker = localMap.mapView.FindMarker(this.prev);
		LocalMapMarker nextMarker = localMap.mapView.FindMarker(this.next);
		// The states come from the chapter's marker list by id. They are used only when a view is
		// missing; otherwise each view's own state is set.
		MarkerState pState = gc.primalBody.GetChapter(this.locationId).markers.FirstOrDefault((MarkerState val) => val.id == this.prev);
		MarkerState nState = gc.primalBody.GetChapter(this.locationId).markers.FirstOrDefault((MarkerState val) => val.id == this.next);
		// Without both views there is nothing to animate, so both marker states are set unlocked
		// at once.
		if (prevMarker == null || nextMarker == null)
		{
			pState.unlocked.value = true;
			nState.unlocked.value = true;
		}
		else
		{
			if (prevMarker.animator != null)
			{
				prevMarker.animator.SetTrigger("hide");
				yield return new BattleWait(0.5);
				prevMarker.FillComplete();
				yield return new BattleWait(0.5);
			}
			if (nextMarker.animator != null)
			{
				nextMarker.animator.SetTrigger("unlock");
				SoundManager.PlaySoundUI("CampaignNodeUnlock");
				yield return new BattleWait(1.0);
			}
			nextMarker.FillUnlock(false);
			prevMarker.state.unlocked.value = true;
			nextMarker.state.unlocked.value = true;
		}
		yield break;
	}
}
