/*
 * Shows one quest on a challenge card. The header and description depend on the quest type, and
 * the chest icon comes from the chest id mapped to that type. The animator and the reward button
 * follow the quest state, and a progress bar and text follow the first subquest. Fill disconnects
 * earlier bindings before it binds again, so one card can be reused for another quest. OnDisable
 * drops them as well. The reward button runs GetReward through the menu producer.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using System;

public class ChallengeUI : AbstractGameObject
{
	public Text questName;
	public Text questDesc;
	public Image chestImage;
	public Button getRewardButton;
	public Text progressText;
	public Image progressImage;
	
	public Animator animator;
	bool gettingReward;
	
	public void Fill(Quest quest)
	{
		connections.DisconnectAll();
		gettingReward = false;
		
		if (quest.questType == QuestType.Super)
		{
			Localization.Localize(questName, "quest.super.header");
			Localization.Localize(questDesc, "quest.super.desc");
		}
		else
		{
			Localization.Localize(questName, "quest.challenge.header");
		}
		
		var chestData = primalBody.gameData.chests.FirstOrDefault(val => val.id == GameData.bd.questChestByType[quest.questType]);
		
		if (chestData != null) 
		{
			chestImage.SetSprite(TagEnum.chest_ui, chestData.icon + "_big");
		}
		
		// The handler captures only the quest's _id, and FinishQuest looks the quest up again by
		// that id.
		connections.add = getRewardButton.BindClick(() => gameController.menuProducer.Execute(GetReward(quest._id)));
		connections.add = quest.state.Bind
		(
			(state) =>
			{
				getRewardButton.interactable = state == QuestProgress.Complete;
				
				// Animate when the quest is new or its state differs from the one last shown. A
				// switch from Started to Complete triggers "to_complete" with a sound, while
				// rebinding a quest already shown as Complete gives plain "complete".
				var animate = quest.isNew.value || !(quest.lastShowingState == state);
				
				switch (state)
				{
					case QuestProgress.Started:
					case QuestProgress.InProcess:
						animator.SetTrigger(animate ? "appear" : "idle");
						break;
					
					case QuestProgress.Complete:
						animator.SetTrigger(animate ? "to_complete" : "complete");
						
						if (animate)
							SoundManager.PlaySoundUI("QuestCompleted");
						break;
				}
				
				// Stored after the switch, so the comparison above still sees the state that was
				// shown before.
				quest.lastShowingState = state;
				
				Localization.Localize(questDesc, state == QuestProgress.Complete ? "quest.super.desc.finish" : "quest.super.desc");
			}
		);
		
		var subquest = quest.subquests[0];
		
		// Progress is read as a percentage: a value of 50 gives fillAmount 0.5.
		connections.add = subquest.progress.Bind(val => { progressImage.fillAmount = val / 100f; });
		connections.add = progressText.SetContent(subquest.reactiveProgress);
	}
	
	IEnumerator GetReward(string questId)
	{
		// Stops a second tap while the reward wait is running.
		if (gettingReward)
			yield break;
		
		// With every chest slot occupied there is nowhere to put the reward. The flag stays false,
		// so the player can tap again once a slot frees up.
		if (GameController.instance.primalBody.chestSlotStatus.All(val => val.status.value != ChestSlotStatus.Empty))
		{
			if (!gameController.doingCutscene)
			{
				PopupController.Show<UniRx.Tuple<string, string>>(PopupType.Note, new UniRx.Tuple<string, string>("no_slots", "no_slots_elaborate"), true);
			}
			else
			{
				PopupController.CloseAll(); 
			}
			
			yield break;
		}
		
		// The flag is set only after the slot check has passed.
		gettingReward = true;

		animator.SetTrigger("get_reward");
		SoundManager.PlaySoundUI("QuestRewardTake");

		// Waits up to one unit, or less if the menu's close button is tapped, so the reward
		// animation can play before the quest is finished.
		yield return new BattleWaitSkippable(1, QuestMenu.instance.close.ClickStream("TapButton"));
		
		primalBody.questController.FinishQuest(questId);


		PopupController.CloseAll(); 
	}
	
	public void OnDisable()
	{
		connections.DisconnectAll();
	}
}
