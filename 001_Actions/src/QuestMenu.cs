/*
 * Popup that lists the player's quests. Simple quests and other types go to separate grids,
 * pending entries go to a third, and the close button animates the popup shut. Show rebinds
 * everything each time the popup opens.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestMenu : PopupWindow<string>
{
	public AbstractGrid questGrid;
	public AbstractGrid challengeGrid;
	public AbstractGrid pendingGrid;
	public Text header;
	public Text challengHeader;
	public Text commingSoon;
	public Button close;
    /// <summary>
    /// Set in Awake; QuestUI reads it so the close button can cut short its reward wait.
    /// </summary>
    public static QuestMenu instance;
	public WaitChallengeUI waitChallenge;

	public void Awake()
	{
	    instance = this;
        commingSoon.Localize("commingSoon", LocalizationDataType.ui);
		challengHeader.Localize("quest.challenge.header", LocalizationDataType.ui);
	}

    public string cachedState { get; private set; }
	public override void Show(bool state, string id)
	{
		// Dropping old bindings first keeps repeated Show calls from stacking grid links; a hide
		// call stops right after.
		connectionCollector.DisconnectAll();
	    
		gameObject.SetActive(state);
		if (!state) return;

        QuestController questController = GameController.instance.primalBody.questController;

		header.Localize("quest.header", LocalizationDataType.ui);


		connectionCollector.Add(questController.quests.asCell.Bind(quests =>
		      {
                  questGrid.Link(quests.Where(quest => quest.questType == QuestType.Simple), "Prefabs/UI/Quest/QuestPrefab", (quest, v) =>
                  {
                      v.GetComponent<QuestUI>().Fill(quest);
                  });
                  challengeGrid.Link(quests.Where(quest => quest.questType != QuestType.Simple), "Prefabs/UI/Quest/ChallengePrefab", (quest, v) =>
                  {
                      v.GetComponent<ChallengeUI>().Fill(quest);
                  });
              }
          ));

	    // Opening the menu marks every quest as seen and syncs that once, but only when at least
	    // one quest was new.
	    if (questController.quests.Any(quest => quest.isNew.value))
	    {
	        questController.quests.ForEach(quest => quest.isNew.value = false);
            GameController.instance.Sync(new SetAllQuestNewProperty());
	    }


        // Only simple pending entries get a row.
        connectionCollector.Add(questController.pendingQuests.asCell.Bind(
            quests => pendingGrid.Link(quests.Where(quest => quest.questType == QuestType.Simple), "Prefabs/UI/Quest/SkipQuestPrefab", (quest, v) =>
            {
                var questUi = v.GetComponent<SkipQuestUI>();
                questUi.Fill(quest);
            })
        ));

        connectionCollector.Add(close.ClickStream().Listen(AnimationClose));
    }
}
