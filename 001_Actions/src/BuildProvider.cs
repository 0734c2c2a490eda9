/*
 * Deals ability cards from a weighted random pool. Weights drift so that cards not recycled
 * recently become more likely to be drawn. Each recycle resets the recycled card's weight, scales
 * every other card's weight, logs all weights, and returns the card to the deck unless a card with
 * its id is already there. draw, take and recycle all act on one shared deck list.
 */
using System.Collections.Generic;
using System.Linq;

public class BuildProvider : Root<AbilityController, InstanceController>, HandProvider {

    public int totalDeckSize;
    public DictionaryAutoCreateIfNotExist<string, CellReactiveApi.Carrier<float>> weights;
    public BuildProvider(List<AbilityContainer> cards, int deckSize) {
        // The constructor overwrites the field default of 4 with deckSize.
        _handSize = deckSize;
        containers.AddRange(cards);
        totalDeckSize = cards.Count;
        deck = containers.Select(val => val.implementation).ToList();
        weights = new DictionaryAutoCreateIfNotExist<string, CellReactiveApi.Carrier<float>>();
        cards.ForEach(c => {
            weights[c.id] = new CellReactiveApi.Carrier<float> { val =  GameData.instance.battleDesign.CycleWeightStandart };
        });
    }
    public int _handSize = 4;
    private BioCollection<AbilityContainer> containers = new BioCollection<AbilityContainer>();
    private List<BaseAbility> deck = new List<BaseAbility>();
    public int handSize { get { return _handSize; } set { _handSize = value; } }
    public int count { get { return deck.Count; } set { } }
    public BaseAbility draw(InstanceController ic) {
        // The weights are keyed by id, so cards sharing an id share one weight. The chosen card
        // leaves the deck until it is recycled or added back.
        var card = deck.WeightedRandomElement(c => weights[c.id].val, root.random);
        deck.Remove(card);
        return card;
    }
    /// <summary>
    /// Returns the live list, so callers' changes alter the deck.
    /// </summary>
    public List<BaseAbility> GetCards() { return deck; }
    public void add(BaseAbility card, bool toEnd = true) {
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
    public void recycle(BaseAbility card) {
        if (card.fragile) return;

        var str = string.Empty;
        // For example, with a standard weight of 1 and a multiplier of 1.5: recycling A gives A=1
        // and B=1.5. Recycling C next gives C=1, A=1.5 and B=2.25.
        weights[card.id].val = GameData.instance.battleDesign.CycleWeightStandart;
        foreach (var weight in weights.Iterator()) {
            if (weight.Key != card.id) weight.Value.val *= GameData.instance.battleDesign.CycleWeightMultiply;
            if (str != string.Empty)
                str += ", ";
            str += weight.Key + " - " + weight.Value.val;
        }
        root.root.logger.Log("Card Weights are " + str);
        // Re-adding is skipped when a card with the same id is still in the deck, which prevents
        // duplicates.
        if (deck.FirstOrDefault(val => val.id == card.id) == null)
            deck.Add(card);
    }
    public BaseAbility GetIfExists(string id) { return deck.FirstOrDefault(val => val.id == id); }
    public BaseAbility GetIfExists(int id) { return deck.FirstOrDefault(val => val.numericId == id); }
}
