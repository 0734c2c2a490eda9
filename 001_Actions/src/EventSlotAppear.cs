/*
 * Replays an event slot's marker appearance on the random map. After a half-second pause it hides
 * the marker, moves it into the region whose collor matches the slot's, and activates it through
 * the menu producer. A slot with no marker view does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventSlotAppear : MenuAction
{
	private readonly EventSlot _slot;

	public EventSlotAppear(EventSlot slot)
	{
		this._slot = slot;
	}

	public override IEnumerator ApplyCoro(GameController gc)
	{
		LevelSlotView marker = RandomMapView.Instance.Markers.FirstOrDefault((LevelSlotView val) => val.SlotData == this._slot);
		if (marker == null)
		{
			yield break;
		}
		yield return new BattleWait(0.5);
		marker.animator.enabled = true;
		marker.animator.SetTrigger("hide");
		yield return new BattleWait(1.0);
		RandomRegion randomRegion = RandomMapView.Instance.regions.FirstOrDefault((RandomRegion val) => val.collor == this._slot.collor);
		randomRegion.SetRegion(marker);
		// The hide triggers set before the move are cleared before activation.
		marker.animator.ResetTrigger("hide");
		marker.timerAnimator.ResetTrigger("hideActive");
		marker.stopAnimator = false;
		yield return gc.menuProducer.Execute(marker.Activate(false, 0.1f, false, true), null);
		yield break;
	}
}
