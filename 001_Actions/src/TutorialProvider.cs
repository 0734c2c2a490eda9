/*
 * A hand provider for tutorials that deals cards in fixed order from a list, with no weighting.
 * Recycled cards marked vip go back to the front of the deck; other cards go to the end. Adding
 * cards raises the hand size step by step until it reaches the size given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class TutorialProvider : Organism<AbilityContainer, InstanceController>, HandProvider {

    public int intendedSize;

    public TutorialProvider(List<BaseAbility> cards, int cardCount) {
        intendedSize = cardCount;
        handSize = cardCount;
        // Null entries in the given list are dropped, so deck holds only real cards.
        deck.AddRange(cards.Where(val => val != null));
    }
    public int _handSize = 3;
    private List<BaseAbility> deck = new List<BaseAbility>();
    private List<UniRx.Tuple<int, string>> recent = new List<UniRx.Tuple<int, string>>();
    public int handSize { get { return _handSize; } set { _handSize = value; } }
    public int count { get { return deck.Count; } set { } }
    public void markAsRecent(BaseAbility card) {
        // Records the card's id together with the number 2 in recent. Repeated calls add repeated
        // entries.
        recent.Add(new UniRx.Tuple<int, string>(2, card.id));
    }
    public BaseAbility draw(InstanceController ic) {
        // Passes index 0 to the Take extension; the ic argument is not used.
        return deck.Take(0);
    }
    public List<BaseAbility> GetCards() { return deck; }
    public void add(BaseAbility card, bool toEnd = true) {
        // The hand grows by at most one per added card, up to intendedSize. With intendedSize 3
        // and handSize 1, two adds reach 3, and later adds leave it at 3.
        if (handSize < intendedSize) handSize++;
        if (toEnd)
            deck.Add(card);
        else
            deck.Insert(0, card);
    }
    public BaseAbility take(string card) {
        var result = deck.FirstOrDefault(val => val.id == card);
        if (result != null) deck.Remove(result);
        return result;
    }
    /// <summary>
    /// Fragile cards are not returned. Unlike BuildProvider, nothing checks for duplicates, so a
    /// card recycled twice appears twice.
    /// </summary>
    public void recycle(BaseAbility card) {
        if (card.fragile) return;
        if (card.vip)
            deck.Insert(0, card);
        else
            deck.Add(card);
    }
    public BaseAbility GetIfExists(string id) { return deck.FirstOrDefault(val => val.id == id); }
    public BaseAbility GetIfExists(int id) { return deck.FirstOrDefault(val => val.numericId == id); }
}
