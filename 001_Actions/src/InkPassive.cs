/*
 * When the base condition fires, it shows the rising text and then pushes a time-blocking action.
 * That action may swap the carrier to a side slot and then gives every alive enemy an ink effect
 * lasting effDuration.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class InkPassive : ConditionalEffect
{
	[AbilityAttrib(0)] 
	public float effDuration;
	[AbilityAttrib(1)] 
	public bool boss;
	public InkPassive()
	{
	}

	public override IEnumerator Activate()
	{
		yield return new ActionProcess(base.Activate(), root);
		root.PushCommand(new InkActiveAction(this,carrier, effDuration));
		yield break;
	}

	public class InkActiveAction : BattleAction
	{
		private Unit unit;
		private float effDuration;
		private InkPassive source;

		public InkActiveAction(InkPassive src,Unit unit, float duration)
		{
			this.unit = unit;
			effDuration = duration;
			source = src;
		}

		public override bool timeBlocking
		{
			get
			{
				return true;
			}
		}
		
		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			// The burst and swap happen only when the carrier is in slot 0 and another enemy
			// exists. The target slot is read before the swap, and the animation trigger is right
			// for slot 1 and left otherwise.
			if (ic.enemies.count > 1 && unit.position.value == 0)
			{
				int slot2 = ic.enemies.randomSideEnemy.position.value;
				var anim = ic.view.ApplyEffectToSlot("OctoVillain_inkburst", unit.position.value, false);
				source.PlayDefaultSound();
				anim.SetTrigger(slot2 == 1 ? "right" : "left");
				yield return new BattleWait(1d);
				UnitView view = ic.view.FindEnemyNode(unit);
				// With boss set, the burst plays but the carrier stays in place.
				if (!source.boss)
				{
					if(view != null)
						view.viewNode.SetActive(false);
					yield return new Actions.SwapTwoAction
					{
						slot1 = unit.position.value,
						slot2 = slot2
					};
					yield return new BattleWait(0.2f);
					if(view != null)
						view.viewNode.SetActive(true);
				}
			}

			yield return new BattleWait(0.2f);
			foreach (Unit aliveEnemy in ic.enemies.aliveEnemies)
			{
				var ett = ic.NewEnemyEffect<InkEffect>(effDuration);
				aliveEnemy.PushEffect(ett);
			}
		}
	}
}
