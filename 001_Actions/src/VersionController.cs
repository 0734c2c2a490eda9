/*
 * Replaces an outdated super quest for players in the quest tutorial: a super quest whose
 * subquests do not hold exactly one QuestCounter is removed and regenerated, and the new quest's
 * first subquest receives progress carried over from the old one.
 */
using System.Linq;

public class VersionController
{

    public VersionController()
    {
    }

    public void Update(PrimalBody body)
    {
        SuperQuestUpdate(body);
    }

    private void SuperQuestUpdate(PrimalBody body)
    {
        if (!body.tutorialCustomTrigger.questTutorial)
            return;

        var superQuest = body.questController.quests.FirstOrDefault(val => val.questType == QuestType.Super);
        if (superQuest == null ||
            superQuest.subquests.OfType<QuestCounter>().Count() == 1)
            return;

        //old
        var completedCount = superQuest.subquests.Count(val => val.state.value == QuestProgress.Complete);
        body.questController.quests.Remove(superQuest);

        //new
        var quest = body.questController.GenerateSuperQuest(null);
        body.questController.quests.Add(quest);

        // A completed old quest fills the new first subquest to its count; otherwise, e.g. 3
        // completed old subquests set its progress to 3.
        if (superQuest.state.value == QuestProgress.Complete)
            quest.subquests[0].SetProgress(quest.subquests[0].count.Value);
        else if (quest.subquests.Count > 0  && completedCount > 0)
            quest.subquests[0].SetProgress(completedCount);        
    }
}
