/*
 * Notification badge for cards. It counts new cards and cards with enough duplicates to upgrade.
 * It recomputes on any change to those flags, to the card list, or to first-chapter marker
 * progress. Setup rebinds all of this whenever the reactive body changes, and Clear or destruction
 * drops the subscriptions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SignalView : InstanceBehaviour
{
    public Image view;
    public Text count;
    protected ConnectionCollector connections = new ConnectionCollector();
    
    
    public virtual void Setup()
    {
        GameController.instance.reactiveBody.WhateverBind((body, conns) =>
        {
            // Cleared first so a body change does not stack listeners on the old cards.
            connections.DisconnectAll();
            primalBody.availableCards.ForEach(ListenCardUpdates);
            connections.Add(primalBody.availableCards.ObserveAdd().Listen(ev => { ListenCardUpdates(ev.Value); }));

            foreach (var mapState in primalBody.chapters.First().markers)
            {
                connections.Add(mapState.progress.ListenUpdates(progress => { UpdateState(); }));
            }

            UpdateState();
        });
    }

    private void ListenCardUpdates(CardContainerBase card)
    {
        connections.Add(card.state.duplicatesEnoughToUpgrade.Bind(val => { UpdateState(); }));
        connections.Add(card.state.isNew.Bind(val => { UpdateState(); })); 
    }

    public void Clear()
    {
        connections.DisconnectAll();
    }

    void UpdateState()
    {
        var newCardCount =
            primalBody.availableCards.Count(card => card.state.isNew.value);
        var enoughCardCount =
            primalBody.availableCards.Count(card => card.state.duplicatesEnoughToUpgrade.value);
        // Example: 2 new cards and 3 complete markers show a red badge reading 2; with at most 1
        // complete marker it stays hidden whatever the counts.
        view.SetActiveSafe((newCardCount > 0 || enoughCardCount > 0) &&
                           primalBody.chapters.First().markers.Where(state => state.progress.value == MarkerProgress.Complete)
                               .Count() > 1);
        view.color = newCardCount > 0 ? Color.red : Color.green;
        count.text = newCardCount > 0 ? "" + newCardCount : "" + enoughCardCount;
    }

    private void OnDestroy()
    {
        Clear();
    }
} 
