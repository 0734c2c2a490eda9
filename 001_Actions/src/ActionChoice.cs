/*
 * Each ActionChoice turns a player's pick into a Consequence. RandomEventChoice first charges its
 * optional price against the primal body. It then returns either NothingHappend, with probability
 * nothingHappenChance, or a NextEvent carrying an AdventureEvent drawn by weight from its list.
 * AdventureReward carries a trophy list, and AdventureChoice carries further ActionChoices, so
 * events and choices can nest into a chain.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ActionChoice
{
    public abstract Consequence Choose();
    public virtual string name { get; set; }
    public virtual string description { get; set; }
    public virtual string icon { get; set; }
    public virtual IPrice price { get; set; }
}

public class Consequence
{
}

public class NothingHappend : Consequence
{
}

public class DismissSelection : Consequence // ok, cancel, whatever
{
}

public class NextEvent : Consequence
{
    public AdventureEvent adventureEvent;
}

public class WeightedEvent
{
    public AdventureEvent adventureEvent;
    public float weight;
}

public class RandomEventChoice : ActionChoice
{
    public List<WeightedEvent> events = new List<WeightedEvent>();
    /// <summary>
    /// Defaults to 0, and Random.value is never below 0, so Choose never returns NothingHappend
    /// until SetNothingHappenChance raises it.
    /// </summary>
    private float nothingHappenChance;

    public RandomEventChoice()
    { events = new List<WeightedEvent>(); }

    public RandomEventChoice(AdventureEvent single)
    {
        events = new List<WeightedEvent>();
        // A weight of 1 is arbitrary here, because Roll returns a lone entry without consulting
        // weights.
        AddRewardEvent(1f, single);
    }

    public AdventureEvent Roll()
    {
        // An empty list yields a null event, which Choose still wraps in a NextEvent.
        if (events.Count == 0) { Debug.LogError("no events"); return null; }
        // A single entry is returned even if its weight is zero.
        if (events.Count == 1) { return events[0].adventureEvent; }
        return events.WeightedRandomElement(we => we.weight, Utils.Random.Global).adventureEvent;
    }

    public void AddRewardEvent(float weight, ITrophy result, string name, string description)
    {
        events.Add(new WeightedEvent
        {
            weight = weight,
            adventureEvent = new AdventureReward()
            {
                name = name,
                description = description,
                reward = result != null ? new TrophyList() { result } : new TrophyList()
            }
        });
    }

    public void AddRewardEvent(float weight, AdventureEvent je) { events.Add(new WeightedEvent { weight = weight, adventureEvent = je }); }

    public void SetNothingHappenChance(float chance) { nothingHappenChance = chance; }

    public override Consequence Choose()
    {
        // The price is paid before the outcome is decided, so it is spent even when nothing
        // happens.
        if (price != null) { price.Pay(GameController.instance.primalBody, 1); }
        // For example, with chance 0.25 a roll of 0.1 gives NothingHappend and a roll of 0.6 gives
        // a rolled event.
        return UnityEngine.Random.value < nothingHappenChance ?
            (Consequence)new NothingHappend() : new NextEvent { adventureEvent = Roll() };
    }
}

public class AdventureEvent
{
    public virtual string name { get; set; }
    public virtual string description { get; set; }
}

public class AdventureReward : AdventureEvent
{
    public TrophyList reward = new TrophyList();
}

public class AdventureChoice : AdventureEvent
{
    public List<ActionChoice> actions = new List<ActionChoice>();
}
