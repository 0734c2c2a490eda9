/*
 * A slot dot that draws its own view. Every hitsUntilTravels ticks, it moves to a slot picked by
 * RandomButNot(0, 3, slot), recycles the old view and redraws at the new slot.
 */
using System;
using MsgPack.Serialization;
[Serializable]
public class SlotDotTravelling : SlotDot
	{
	public int hitsUntilTravels = 1;
	int hitCount = 0;
	public override bool isCustomShow
		{
		get
			{
			return true;
			}
		}

	public override void Show ()
		{
		if (currentView != null)
			{
			currentView.Recycle ();
			}
		currentView = root.view.ApplyEffectToSlot (effectName, slot, this, 0);
		}

	public override int GetNewTarget ()
		{
		hitCount++;
		if (hitCount >= hitsUntilTravels)
			{
			hitCount = 0;
			slot = root.RandomButNot (0, 3, slot);
			Show ();
			}
		return slot;
		}
	}
