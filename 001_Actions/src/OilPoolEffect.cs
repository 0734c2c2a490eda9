/*
 * Shows an oil pool on slot 0. Each ability-caused swap that touches slot 0 queues a wait, a slide
 * animation and a follow-up swap. A DiscoBalls swap triggers a CycleSwap. With three enemies, two
 * slots derived from the pair are swapped; otherwise the same pair is swapped again.
 */
using UnityEngine;
using System;
using MsgPack.Serialization;
[Serializable]
public class OilPoolEffect : InstanceEffect
	{
	IEffectViewProxy anim;

	public override void Spread ()
		{
		base.Spread ();
		anim = root.view.ApplyEffectToSlot ("OilPool", 0, this, 0.5f);
		collect = root.enemies.swapStream.Listen ((first, second, byAbility, byDeath) =>
		{
			if (byAbility != null)
				{
				if (first == 0 || second == 0)
					{
					root.PushCommand (new Actions.Wait (0.4f));
					anim.SendTriggerDelayed ("slide", 0.4f);
					if (byAbility is DiscoBalls)
						{
						root.PushCommand (new Actions.CycleSwap () { byAbility = false });
						}
					else if (root.enemies.enemyCount == 3)
						{
						int slot1, slot2;
						// Example: first 0 and second 1 give slots 1 and 2; first 2 and second 0
						// give slots 1 and 0.
						if (second < first)
							{
							slot1 = (first == 2) ? 1 : 2;
							slot2 = second;
							}
						else
							{
							slot1 = second;
							slot2 = (second == 2) ? 1 : 2;
							}
						root.PushCommand (new Actions.SwapTwoAction () { slot1 = slot1, slot2 = slot2 });
						}
					else
						{
						root.PushCommand (new Actions.SwapTwoAction () { slot1 = first, slot2 = second });
						}
					}

				}
		});

		}

	public override void ToSleep ()
		{
		base.ToSleep ();
		if (anim != null)
			{
			anim.SetTrigger ("end");
			}
		}
	}
