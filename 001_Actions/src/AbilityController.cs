/*
 * Manages the player's hand of ability cards during a battle, drawing from and recycling to a
 * HandProvider deck. ProvideBuildAndDraw first clears battle state, then installs a provider and
 * fills the hand, so the other hand methods assume a provider is set. Drawing during play goes
 * through Draw, where drawEventProcessor can substitute a card and drawProcessor can transform the
 * result. Activating a card is a two-step sequence: AbilityPreActivate counts the use and reports
 * it, then AbilityPostActivate swaps the card out once its use count is spent. Every replace path
 * puts the outgoing card back through provider.recycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public class AbilityController : Organism<InstanceController, InstanceController> {
    /// <summary>
    /// Passed through drawEventProcessor so a listener can set overrideCard and supply the next
    /// card instead of the deck, given the card just used.
    /// </summary>
    public class DrawEvent {
        public BaseAbility usedCard;
        public BaseAbility overrideCard;
    }

    public float bonusDamage;
	public BioCell<HandProvider> providerCell = new BioCell<HandProvider> ();
    public BioCollection<BaseAbility> hand = new BioCollection<BaseAbility> ();

    public OrSubstance swapLocked = new OrSubstance ();
    public Cell<bool> swapDisabled = new Cell<bool>();
    public BioProcessor<DrawEvent> drawEventProcessor = new BioProcessor<DrawEvent>();
    public BioProcessor<BaseAbility> drawProcessor = new BioProcessor<BaseAbility>();
    public BioProcessor<BaseAbility> activateProcessor = new BioProcessor<BaseAbility>();
    /// <summary>
    /// Set by ForceToUse and counted down in AbilityPostActivate each time the forced card, matched
    /// by reference, is used up.
    /// </summary>
    public Cell<TutorialUtils.ForceUseState> forceUse = new Cell<TutorialUtils.ForceUseState>();
    ConnectionCollector battleCollector = new ConnectionCollector ();
    public Cell<BaseAbility> next = new Cell<BaseAbility> ();
    /// <summary>
    /// Uses per ability id in the current battle; Clear replaces it with a fresh dictionary for
    /// each battle.
    /// </summary>
    DictionaryAutoCreateIfNotExist<string, int> abilityCountInBattle = new DictionaryAutoCreateIfNotExist<string, int> ();
    public List<string> abilitiesHighlight = new List<string> ();
    public HandProvider provider
    {
        get
        {
            return providerCell.value;
        }
    }
    /// <summary>
    /// Looks in the deck first and only falls back to the hand when the provider returns null.
    /// </summary>
    public BaseAbility GetIfExists (string id)
    {
        var found = provider.GetIfExists (id);
        return found == null? GetIfExistsInHand(id): found; 
    }

    public BaseAbility GetIfExists (int id)
    {
        var found = provider.GetIfExists (id);
        return found == null? GetIfExistsInHand(id): found; 
    }

    public BaseAbility GetIfExistsInHand(string id)
    {
        return hand.FirstOrDefault (val => val.id == id); 
    }

    public BaseAbility GetIfExistsInHand (int id)
    {
        return hand.FirstOrDefault (val => val.numericId == id); 
    }

    /// <summary>
    /// Clear runs before the new provider is set, so RefillHand starts from an empty hand and
    /// recycles nothing into the new deck.
    /// </summary>
    public void ProvideBuildAndDraw (Build build, HandProvider handProvider)
	{
		Clear ();
		providerCell.value = handProvider;
		RefillHand ();
    }

    public void PushToDeck (BaseAbility ability)
    {
        provider.add (ability, true);
    }
    /// <summary>
    /// Adds the card when its id is new and the hand has room (for example 3 cards with handSize
    /// 4); otherwise ReplaceInHand swaps out a random card, or does nothing if the id is already in
    /// hand. The id is taken from the deck in either case.
    /// </summary>
    public void InsertToHand (BaseAbility ability)
    {
        if (hand.FirstOrDefault (val => val.id == ability.id) != null || hand.Count == provider.handSize)
        {
            ReplaceInHand (ability);
        }
        else
        {
            hand.Add (ability);
        }
        provider.take (ability.id);
    }
    /// <summary>
    /// A card whose id is already in hand is never added twice; otherwise a random slot is
    /// overwritten and the old card goes back to the deck.
    /// </summary>
    public void ReplaceInHand (BaseAbility newAbil)
	{
        if (hand.FirstOrDefault (val => val.id == newAbil.id) != null)
        {
            return;
        }
        if (hand.Count > 0)
        {
            int handIndex = root.RandomRange(0, hand.Count);
            var ab = hand[handIndex];
            root.root.logger.LogFormat ("Replaced {0} with {1}", ab.id, newAbil.id);
            hand.Replace(handIndex, newAbil);
            provider.recycle(ab);
            ab.OnRecycle();
        }
        else
        {
            hand.Add(newAbil);
        }

    }

    /// <summary>
    /// With exclusive set to false, a duplicate id may be placed in the hand.
    /// </summary>
    public void ReplaceInHand (BaseAbility newAbil, BaseAbility target, bool exclusive = true)
    {
        if (hand.FirstOrDefault(val => val.id == newAbil.id) != null && exclusive) return;

        if (hand.Count > 0)
        {
            int handIndex = hand.IndexOf(target);
            root.root.logger.Log("Replaced " + target.id + " with " + newAbil.id);
            hand.Replace(handIndex, newAbil);
            provider.recycle(target);
            target.OnRecycle();
        }
        else
        {
            hand.Add(newAbil);
        }
    }

    /// <summary>
    /// Scans the hand once as a ring from a random start, so each card is checked exactly once:
    /// with 4 cards and start 2 the order is 2, 3, 0, 1. Returns the replaced card, or null when
    /// the hand was empty (the new card is just added) or nothing matched (the hand is unchanged).
    /// </summary>
    public BaseAbility ReplaceInHand (BaseAbility newAbil, Func<BaseAbility, bool> predicate)
    {
        if (hand.Count == 0)
        {
            hand.Add(newAbil);
            return null;
        }
        int index = root.RandomRange(0, hand.Count);
        for (int i = 0; i < hand.Count; i ++)
        {
            var ab = hand[index];
            if (predicate(ab))
            {
                root.root.logger.Log("Replaced " + ab.id + " with " + newAbil.id);
                hand.Replace(index, newAbil);
                provider.recycle(ab);
                ab.OnRecycle();
                return ab;
            }
            else
            {
                index = (index + 1) % hand.Count;
            }
        }
        return null;
    }

    /// <summary>
    /// Draw returns a new Shotgun when provider.count is 0, so on an empty deck the old card is
    /// recycled before drawing rather than after.
    /// </summary>
    public BaseAbility ShuffleInHand (BaseAbility ability)
    {
        BaseAbility newAbility = null;
        int index = hand.IndexOf (ability);
        if (provider.count >= 1)
        {
            newAbility = Draw (ability);
            hand.Replace(index, newAbility);
            provider.recycle(ability);
        }
        else
        {
            provider.recycle(ability);
            newAbility = Draw (ability);
            hand.Replace(index, newAbility);
        }
        ability.OnRecycle ();
        return newAbility;
    }

    public void RemoveFromHand (string id)
	{
        var ab = hand.FirstOrDefault(val=>val.id == id);
         
        if (ab == null)return;
        // The substitute must differ from the removed id and from every id already in hand; if no
        // deck card qualifies, the hand is left as it is.
        var one = Utils.RandomElement(provider.GetCards().Where(val=>val.id != id && hand.FirstOrDefault(h =>h.id == val.id) == null), root.random);
        if (one != null)
        {
            // The substitute takes the removed card's slot (Replace puts the removed card to
            // sleep) and is taken from the deck.
            hand.Replace(hand.IndexOf(ab), one);
            provider.take(one.id);
            provider.recycle(ab);
            ab.OnRecycle();
        }
    }

    public void ForceToUse(string id, int count = 1)
    {
        var card = hand.FirstOrDefault(val => val.id == id);
        if (card != null)
        {
            forceUse.value = new TutorialUtils.ForceUseState(count, card);
        }
    }

    /// <summary>
    /// Replaces the given card, or a random one when card is null, with a card from Draw and
    /// recycles the old one; returns null on an empty hand.
    /// </summary>
    public BaseAbility RandomReplaceInHand (BaseAbility card = null)
	{
		if(hand.Count > 0)
		{
            var ab = card ?? Utils.RandomElement (hand, root.random);

            int handIndex = hand.IndexOf (ab);
            var newAb = Draw (ab);
			
			hand.Replace (handIndex, newAb);
			provider.recycle (ab);
            return newAb;
        }
		else
		{
            return null;
		}
	}

	/// <summary>
	/// The hand index is captured for the event before anything else changes the hand.
	/// </summary>
	public void AbilityPreActivate (BaseAbility ability)
	{
        root.abilitySuccesfullyInvoked.Send(new UniRx.Tuple<BaseAbility, int>(ability, hand.IndexOf(ability)));
        activateProcessor.Process(ability);
        abilityCountInBattle [ability.id]++;
        ability.currUseCount.value--;
    }

    /// <summary>
    /// Only a card whose uses reached zero or below leaves the hand; the draw and recycle order
    /// follows the same empty-deck rule as ShuffleInHand.
    /// </summary>
    public void AbilityPostActivate (BaseAbility ability)
	{
        if(ability.currUseCount.value <= 0)
		{
            int handIndex = hand.IndexOf (ability);
            if (provider.count >= 1)
            {
                hand.Replace (handIndex, Draw (ability));
                provider.recycle (ability);
            }
            else
            {
                provider.recycle(ability);
                hand.Replace(handIndex, Draw(ability));
            }
            if (forceUse.value != null && ReferenceEquals(forceUse.value.card, ability)){
                // Example: a forced count of 2 drops to 1 after the first use and clears to null
                // after the second.
                if (forceUse.value.times > 1)
                {
                    forceUse.value = new TutorialUtils.ForceUseState(forceUse.value.times - 1, forceUse.value.card);
                }
                else
                {
                    forceUse.value = null;
                }
            }
			ability.OnRecycle ();
		}
    }

    public BaseAbility FindInDeckAndHand (string id)
	{
        var handele = hand.FirstOrDefault (val => val.id == id);
        if (handele == null)
        {
            handele = provider.GetIfExists(id);
        }
        return handele;
	}

	/// <summary>
	/// On an empty deck this returns a fresh Shotgun without running either processor; otherwise
	/// the override from the draw event wins over a deck draw, and drawProcessor then sees
	/// whichever card was chosen.
	/// </summary>
	public BaseAbility Draw (BaseAbility used = null)
    {
        if (provider.count == 0)
        {
            root.root.logger.Log("Deck is empty");
            return new Shotgun();
        }
        BaseAbility drawn = null;
        var ev = drawEventProcessor.Process(new DrawEvent() { overrideCard = null, usedCard = used });
        drawn = ev.overrideCard ?? provider.draw(root);
        drawn = drawProcessor.Process(drawn);
        return drawn;
    }

	/// <summary>
	/// Returns every current card to the deck, then draws straight from the provider, bypassing
	/// Draw's processors, until handSize is reached or the deck runs out. With handSize 4 and 2
	/// cards in the deck, the hand ends with 2.
	/// </summary>
	public void RefillHand ()
    {

        foreach (var el in hand)
        {
            provider.recycle(el);
            el.OnRecycle();
        }
        if (hand.Count != 0)
        {
            hand.Clear();
        }
        while  (hand.Count < provider.handSize && provider.count > 0)
        {
            var ab = provider.draw(root);
            hand.Add(ab);
        }
    }

    public void GiveAbility<T>() where T: BaseAbility, new()
    {
    }

    public void RemoveAbility<T>() where T : BaseAbility
    {
    }

    /// <summary>
    /// Cards in hand are dropped without being recycled, and subscriptions collected for the battle
    /// are disconnected.
    /// </summary>
    public void Clear ()
	{
        battleCollector.DisconnectAll ();
        if (hand.Count != 0)
        {
	        hand.Clear ();
        }
        next.value = null;
	    abilityCountInBattle = new DictionaryAutoCreateIfNotExist<string, int> ();
    }

    /// <summary>
    /// Returns 0 for a null or empty id without touching the counter.
    /// </summary>
    public int AbilityCountInBattle (string id)
    {
        if (string.IsNullOrEmpty (id)) {
            return 0;
        }
        return abilityCountInBattle [id];
    }
}
