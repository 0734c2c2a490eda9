/*
 * Badge for pet rewards and finished quests. Setup subscribes to the reward flags of random level
 * slots and keeps those per-slot listeners in tempCollector, rebuilding them whenever the slot
 * list changes. It also subscribes to the state of every existing and later added quest, plus the
 * quest count. Each change reruns UpdateInfo.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SignalViewPetReward : SignalView
{
    public ConnectionCollector tempCollector = new ConnectionCollector();

    public override void Setup()
    {
        GameController.instance.reactiveBody.WhateverBind((body, conns) =>
        {
            tempCollector.DisconnectAll();
            connections.DisconnectAll();
            connections.Add(primalBody.randomMapController.levelSlots.asCell.Bind(slots =>
            {
                // Per-slot listeners are dropped before rebinding, so removed slots stop
                // triggering updates.
                tempCollector.DisconnectAll();
                var randomSlots = slots.OfType<RandomLevelSlot>().ToList();
                foreach (var val in randomSlots)
                {
                    tempCollector.Add(val.haveReward.Bind(val2 =>
                    {
                        UpdateInfo(body);
                    }));
                }

            }));
            
            body.questController.quests.ForEach(q =>
            {
                connections.Add(q.state.ListenUpdates(st =>
                {
                    UpdateInfo(body);
                }));
            });

            // Added quests rerun the full check when their state changes, kept in connections so
            // DisconnectAll drops them.
            connections.Add(body.questController.quests.ObserveAdd().Listen(q =>
            {
                connections.Add(q.Value.state.ListenUpdates(st =>
                    {
                        UpdateInfo(body);
                    }
                ));
            }));
            
            connections.Add(body.questController.quests.CountCell().Bind(i =>
            {
                UpdateInfo(body);
            }));
        });
            
        
    }

    void UpdateInfo(PrimalBody body)
    {
        var randomSlots = primalBody.randomMapController.levelSlots.OfType<RandomLevelSlot>();
        // Since && binds tighter than ||, the badge shows when a slot holds a reward and the pet
        // battle tutorial has ended, or when any quest is complete regardless of the tutorial.
        view.SetActiveSafe(randomSlots.Any(r => r.haveReward.value) && primalBody.tutorialCustomTrigger.endPetBattleTutorial.value ||       
			    body.questController.quests.Any(val => val.state.value == QuestProgress.Complete));
    }
}
