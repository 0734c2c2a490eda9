/*
 * Fills a sub-quest panel with the name, reactive description, progress text and progress bar. A
 * state binding swaps the progress text for a complete label and picks the animation triggers.
 */
using MsgPack.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SubQuestUI : AbstractGameObject
{
	public Text questDesc;
	public Text questProgress;
	public Text questComplete;
	public Text questName;

	public Image progress;
	public Image icon;
	public Animator animator;

	public void Fill(SubQuest subQuest)
	{
		questName.text = subQuest.name;		
		connections.add = questDesc.SetContent(subQuest.reactiveDescription);
		
		connections.add = questProgress.SetContent(subQuest.reactiveProgress);
		Localization.Localize(questComplete, "quest.complete", LocalizationDataType.ui);
	    connections.add = subQuest.state.Bind(state =>
	    {
	        questProgress.SetActiveSafe(state != QuestProgress.Complete);
	        questComplete.SetActiveSafe(state == QuestProgress.Complete);
	        icon.SetSprite(TagEnum.quest_ui, state == QuestProgress.Complete ? "Icon_complete" : subQuest.icon);
	        // lastShowingState is stored on the sub-quest, so refilling a panel in the same state
	        // plays idle or complete instead of appear or to_complete. The completion sound plays
	        // only on a real change of state.
	        var newState = subQuest.lastShowingState != state;
	        switch (state)
	        {
	            case QuestProgress.Started:
	            case QuestProgress.InProcess:
	                animator.SetTrigger(newState ? "appear" : "idle");
	                break;
	            case QuestProgress.Complete:
	                animator.SetTrigger(newState ? "to_complete" : "complete");
	                if (newState)
	                {
	                    SoundManager.PlaySoundUI("QuestCompleted");
	                }
	                break;
	        }

	        subQuest.lastShowingState = state ;
	    });
		connections.add = subQuest.progress.Bind(val =>
		{
			// Progress uses a 0 to 100 scale, so 75 fills three quarters of the bar.
			progress.fillAmount = val / 100f;
		});

	}

	public void OnDisable() {
		connections.DisconnectAll();
	}
}
