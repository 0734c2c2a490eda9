/*
 * Sub-quest that counts completions of Simple quests. It watches the quests present at Spread as
 * well as any added to the quest controller later.
 */
using System;
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;

using Newtonsoft.Json;

[Serializable]
internal class QuestCounter : SubQuest
{
    public int questCount;

    public QuestCounter()
    {
      
    }

    public override void WakeUp()
    {
       
        base.WakeUp();
        // The target comes from questCount, and mode is forced to Any whatever its configured
        // value.
        count.value = questCount;
        mode = GameMode.Any;
    }


    public override void Spread()
    {
        base.Spread();

        foreach (var quest in root.questController.quests)
        {
            BindQuests(quest);
        }
        
        // Quests added later go through the same filter, so a Simple quest that is already
        // complete when added is skipped.
        root.questController.quests.ObserveAdd().Listen(q =>
        {
            BindQuests(q.Value);
        }).AddTo(this);
    }

    /// <summary>
    /// Only Simple (main) quests that are not yet complete are watched, and each counts once when it
    /// completes.
    /// </summary>
    void BindQuests(Quest quest)
    {
        if (quest.questType != QuestType.Simple)
        {
            return;
        }

        if (quest.state.value == QuestProgress.Complete)
        {
            return;
        }

        quest.state.WhenOnce(val => val == QuestProgress.Complete).Listen(()=> {

            IncreaseProgress(1);
        });
    }
}
