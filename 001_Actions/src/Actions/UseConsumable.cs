/*
 * Uses a consumable at most once per battle per item id, and only while its stored count is
 * positive. It marks the id, plays the sound, runs the item's actions and decrements the count.
 * When the count reaches zero it fills a free slot, then it puts the item to sleep and reports
 * analytics.
 */
using System.Collections;
using System.Linq;

namespace Actions
{
	public class UseConsumable : InputAction
	{
		public Consumable item;

		public UseConsumable(Consumable c)
		{
			item = c;
		}

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			if (item.container.GetState<ConsumableState>().count.value > 0 &&
			    !ic.consumablesUsed[item.id])
			{
				// The id is marked before the item's actions are yielded, so a second use arriving
				// meanwhile fails the check.
				ic.consumablesUsed [item.id] = true;
				item.PlayDefaultSound ();
				yield return new ActionProcess(item.Push(), ic);
				var state = item.container.GetState<ConsumableState>();
				state.count.value--;
				if (state.count.value <= 0)
				{
					ic.root.AddConsumbleToFreeSlot();
				}
				item.ToSleep();
				SendAnalitics (ic);
			}
		}

		private void SendAnalitics(InstanceController ic)
		{
			string waveNum = string.Empty;
			// The level comes from the first alive enemy, or from the cached monster level when
			// none is alive.
			var target = ic.enemies.aliveEnemies.FirstOrDefault();
			float level = target != null ? target.mi.level : ic.cachedMonsterLevel;
			// Event slots report the next wave (waves done plus one, e.g. 2 after one wave).
			// Marker states report instance id and name joined by an underscore. Other levels send
			// an empty string.
			if(ic.level is EventSlot)
			{
				waveNum = (ic.waveComplete.value+1).ToString();
			}
			if(ic.level is MarkerState)
			{
				var state = ic.level.GetDesc();
				waveNum = string.Format("{0}_{1}", state.instanceId, state.localiticName);
			}
			AnalyticsUtils.Boosters (waveNum, this.item.id, ic.levelSteps.source.locationType.ToString(), level.ToString (), ComeType.decome, 1);
		}

		public override bool sequential
		{
			get
			{
				return true;
			}
		}

		public override bool timeBlocking
		{
			get
			{
				return true;
			}
		}
	}
}
