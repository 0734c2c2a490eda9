/*
 * Finishes a battle, granting an optional chest. With content, a cloned chest is levelled, given
 * an activation date of DateTime.MaxValue and offered to a slot; the result sets chestReceived. A
 * placed chest triggers the give-chest command (unless suppressed) and analytics. An unplaced one
 * is kept only in free roam, as the marker's lost chest. Tournament mode adds 10 to the score.
 * Every path waits briefly, then marks the battle finished and the reward taken.
 */
using System.Collections;
using System.Linq;

namespace Actions
{
	public class Reward : BattleAction
	{
		Unit initiator;
		ChestStored content;
		bool _withoutCutscene;
		public Reward(Unit _initiator = null, ChestStored _content = null, bool withoutCutscene = false)
		{
			initiator = _initiator;
			content = _content;
			this._withoutCutscene = withoutCutscene;
		}

		public override bool hideHands
		{
			get
			{
				return true;
			}
		}

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			if (content != null)
			{
				ic.view.SetCamera(new CameraState {boss = false}, 0);

				var chestInstance = GameDataLoader.Clone(content);
				// Random mode uses the chest's own monster level; other modes use the root's
				// current level.
				chestInstance.SetLevel(ic.levelSteps.gameMode == GameMode.Random ? content.monsterLevel : ic.root.level.value);
				chestInstance.activateDate = new Cell<System.DateTime>();
				chestInstance.activateDate.value = System.DateTime.MaxValue;
				
				int slotIndex = ic.root.TryAddChest(ic.mode, chestInstance);
				ic.chestReceived = slotIndex != -1;
				

				// A slot index of -1 is treated as no slot, so chestReceived stays false outside
				// free roam.
				if (slotIndex == -1)
				{
					// Free roam keeps the unplaced chest on the marker and still counts it as
					// received.
					if (ic.levelSteps.gameMode == GameMode.FreeRoam)
					{
						((MarkerState) ic.level).lostChest.value = chestInstance;
						ic.chestReceived = true;
					}
				}
				else
				{

					if(!this._withoutCutscene)
					{
						if(slotIndex != -1)
							GameController.instance.PushCommand(new GiveChest(chestInstance, slotIndex));
					}

					float level;
					// The analytics level falls back from the first alive enemy to the last dead
					// one, then to the cached monster level.
					var target = ic.enemies.aliveEnemies.FirstOrDefault();
					if (target != null)
						level = target.mi.level;
					else if (ic.enemies.deadEnemies.LastOrDefault() != null)
						level = ic.enemies.deadEnemies.Last().level;
					else
						level = ic.cachedMonsterLevel;


					if (ic.levelSteps.gameMode == GameMode.FreeRoam)
					{
						AnalyticsUtils.Chests(ic.levelSteps.source.locationType.ToString(), string.Empty, string.Format("{0}_{1}", ic.levelSteps.source.instanceId, ic.levelSteps.source.localiticName), chestInstance.id, level.ToString());
					}
					else
					{
						AnalyticsUtils.Chests(ic.levelSteps.source.locationType.ToString(), ic.levelSteps.source.collor.ToString(), ic.waveComplete.value.ToString(), chestInstance.id, ic.cachedMonsterLevel.ToString());
					}
				}

				MainMenu.inst.dimState.value = new DimState(1, 0.5f);
				if (ic.levelSteps.gameMode == GameMode.Tournament) {
					ic.root.tournament.score += 10;
				}
				yield return ic.view.GetWait(0.7f);
			}
			else
			{
				yield return ic.view.GetWait(0.5f);
			}
			ic.finished.value = true;
			ic.isRewardTaken.value = true;
		}
	}
}
