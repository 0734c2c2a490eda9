/*
 * One quest row in the quest menu. Fill binds texts, icon, buttons, animations and the progress
 * bar to a quest and one of its subquests, and OnDisable drops those bindings. SimpleFill paints
 * the same fields once, without bindings. The reward button runs GetReward, which checks chest
 * slots, shows any sub-reward and then asks the quest controller to finish the quest; the skip
 * button runs SkipQuest.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class QuestUI : TutorialTarget
{
	public Text questName;
	public Text questDesc;
	public Text questProgress;
	public Text questReward;
	public Text time;
	public Text cost;
	public Text subRewardCount;
	public Image progress;
	public Image icon;
	public Image chestImage;
	public Image subRewardImage;
	public Image subRewardImageBig;
	public Button skipQuestButton;
	public Button getRewardButton;
	public Button skipWaitButton;
	public GameObject normalView;
	public GameObject timerView;
    public Animator animator;
    public override bool hasCustomAnimation { get { return  true; } }

	public void Start()
	{
		questReward.Localize("quest.getReward", LocalizationDataType.ui);
	}
	
	
	public void Fill(Quest quest, int subQuestIndex = 0)
	{
		// Clears bindings left from an earlier quest, so a reused row reacts only to this one.
		connections.DisconnectAll();
        tutorialId = quest._id;

        SubQuest subquest = quest.subquests[subQuestIndex];
	    questName.text = subquest.name;

		connections.Add(ReactiveUI.SetContent(questDesc, subquest.reactiveDescription));
		connections.Add(ReactiveUI.SetContent(questProgress, subquest.reactiveProgress));

        connections.Add(getRewardButton.BindClick(() => gameController.menuProducer.Execute(GetReward(quest))));
	    connections.Add(quest.state.Bind(state =>
	    {
            getRewardButton.interactable = (state == QuestProgress.Complete);
	        icon.SetSprite(TagEnum.quest_ui, state == QuestProgress.Complete ? "Icon_complete" : subquest.icon);
            ReactiveUI.SetActiveSafe(questProgress, state != QuestProgress.Complete);
            ReactiveUI.SetActiveSafe(questReward, state == QuestProgress.Complete);

	        // A new quest, or one whose state changed since it was last drawn, plays the
	        // transition; otherwise the row plays the idle pose for that state. Storing
	        // lastShowingState afterwards keeps a reopened menu from replaying the transition.
	        var isAppearing = quest.isNew.value || quest.lastShowingState != state;
            switch (state)
            {
                case QuestProgress.Started:
                case QuestProgress.InProcess:
                    animator.SetTrigger(isAppearing ? "appear" : "idle");
                    break;
                case QuestProgress.Complete:
                    animator.SetTrigger(isAppearing ? "to_complete" : "complete");
                    if (isAppearing) SoundManager.PlaySoundUI("QuestCompleted");
                    break;
            }
            quest.lastShowingState = state;
        }));

        // Chest art comes from the chest configured for this quest type, with _small appended; if
        // no chest matches, the image is left as it is.
        var chest = primalBody.gameData.chests.FirstOrDefault(val => val.id == GameData.bd.questChestByType[quest.questType]);
        if (chest != null) chestImage.SetSprite(TagEnum.campaign, chest.icon + "_small");

        // Only the first sub-reward chooses the small icon; other reward types leave the icon
        // unchanged.
        var subReward = quest.subRewards.FirstOrDefault();
        if (subReward != null)
        {
            switch (subReward.typeOfReward)
            {
                case ChestRewardType.Consumables:
                    subRewardImage.SetSprite(TagEnum.resource, "energy_icon");
                    break;
                case ChestRewardType.Gem:
                    subRewardImage.SetSprite(TagEnum.resource, "gem");
                    break;
            }
        }

        // Pairs the quest state with the controller's skipping flag; the flag is only logged.
        var feature = quest.state.SelectMany(state => primalBody.questController.currentlySkipping, (state, freeSkipActive) => new {state, freeSkipActive});
	    var first = GameData.instance.battleDesign.questInitial[0];
	    connections.Add(feature.Bind(q => {
            // Hides the skip button once the quest is complete, and always for the quest whose _id
            // equals first[0].
            ReactiveUI.SetActiveSafe(skipQuestButton, q.state != QuestProgress.Complete && quest._id != first[0] );
            Logger.Say("Skipping "+q.freeSkipActive);
	    }));

        connections.Add(skipQuestButton.BindClick(() => StartCoroutine(SkipQuest(quest._id))));
	    // Maps progress 0..100 onto the bar with a small offset: 0 gives 0.0564, 50 gives 0.5264
	    // and 100 gives 0.9964.
	    connections.Add(subquest.progress.Bind(val => progress.fillAmount = (val / 100f+0.06f)*0.94f));
    }

    private IEnumerator SkipQuest(string questId)
    {
        // Blocks input behind the dim node during the half-second disappear animation, then asks
        // the controller for the free skip and unblocks input.
        MainMenu.inst.dimNode.blocksRaycasts = true;
        SoundManager.PlaySoundUI("QuestSwitch");
        animator.SetTrigger("disappear");
        yield return new WaitForSeconds(0.5f);
        primalBody.questController.FreeSkipQuest(questId);
        MainMenu.inst.dimNode.blocksRaycasts = false;
    }
    
	private IEnumerator GetReward(Quest quest)
	{
	    // When no chest slot is empty, the coroutine stops before finishing the quest; during a
	    // cutscene it closes popups instead of showing the note.
	    if (GameController.instance.primalBody.chestSlotStatus.All(val => val.status.value != ChestSlotStatus.Empty))
	    {
            if (!gameController.doingCutscene)
                PopupController.Show(PopupType.Note, new UniRx.Tuple<string, string>("no_slots", "no_slots_elaborate"));
	        else
	            PopupController.CloseAll();
            yield break;
	    }

	    // Only the first sub-reward is shown, and it is held for two seconds before the chest
	    // reward animation.
	    var subReward = quest.subRewards.FirstOrDefault();
	    if (subReward != null)
	    {
            animator.SetTrigger("get_resource");
	        if (subReward.typeOfReward == ChestRewardType.Consumables)
	        {
	           CardContainerBase item = primalBody.availableConsumables.GetElementById(((RewardConsumables)subReward).rolledID);
               subRewardImageBig.SetSprite(TagEnum.consumable, item.iconName);
               subRewardCount.text = "x" + ((RewardConsumables)subReward).count;
	        }
	        else if (subReward.typeOfReward == ChestRewardType.Gem)
	        {
                subRewardImageBig.SetSprite(TagEnum.resource, "gem");
                subRewardCount.text = "x" + ((RewardGems)subReward).count;
	        }
            yield return new BattleWait(2.0f);
	    }

        SoundManager.PlaySoundUI("QuestRewardTake");
        animator.SetTrigger("get_reward");

        // Waits one second, cut short by a click on the menu's close button.
        yield return new BattleWaitSkippable(1.0f, QuestMenu.instance.close.ClickStream());

		primalBody.questController.FinishQuest(quest._id);

		PopupController.CloseAll();
	}

    public void OnDisable()
    {
        connections.DisconnectAll();
    }

    /// <summary>
    /// Reads current values once with no bindings, so the row does not follow later changes; the
    /// skip button is always hidden here.
    /// </summary>
    public void SimpleFill(Quest quest, int subQuestIndex = 0)
    {
        SubQuest subquest = quest.subquests[subQuestIndex];
        questName.text = subquest.name;
        questDesc.text = subquest.reactiveDescription.Value;
        questProgress.text = subquest.reactiveProgress.value;

        var state = quest.state.value;
        getRewardButton.interactable = (state == QuestProgress.Complete);
        icon.SetSprite(TagEnum.quest_ui, state == QuestProgress.Complete ? "Icon_complete" : subquest.icon);
        ReactiveUI.SetActiveSafe(questProgress, state != QuestProgress.Complete);
        ReactiveUI.SetActiveSafe(questReward, state == QuestProgress.Complete);

        var chest = primalBody.gameData.chests.FirstOrDefault(val => val.id == GameData.bd.questChestByType[quest.questType]);
        if (chest != null) chestImage.SetSprite(TagEnum.campaign, chest.icon + "_small");

        progress.fillAmount = (subquest.progress.value / 100f + 0.06f) * 0.94f;
        ReactiveUI.SetActiveSafe(skipQuestButton, false);
    }
}
