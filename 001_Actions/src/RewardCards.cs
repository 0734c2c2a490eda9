/*
 * Card chest reward: picks which non-consumable cards drop and how many duplicates each gets, then
 * grants them. InternalRoll and RollOneCard score candidates with GetCardWeight, which multiplies
 * type coefficients, upgrade progress, level and resource rarity from GetResourceWeight. They then
 * draw cards by weight and split a duplicate total across them. The result replaces the cards
 * list, which Apply grants and GetTrophies shows. Both rolls rewrite body.lastChestCardRewards,
 * which the next weighting reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using Newtonsoft.Json;

[Serializable]
[JsonObject]
public class RewardCards : RewardBase {	
	[MessagePackMember(7)] public int slotMin;
	[MessagePackMember(8)] public int slotMax;
	[MessagePackMember(11)] private int slots;

	/// <summary>
	/// Before a roll, entries with duplicates above 0 are fixed grants and entries with 0 are cards
	/// to unlock; after a roll it holds the rolled grants.
	/// </summary>
	[MessagePackMember(9)] public List<CardReward> cards = new List<CardReward>();


	/// <summary>
	/// Weight per card type, indexed by the CardType value; a type past the end weighs 0.
	/// </summary>
	[MessagePackMember(10)] public List<float> coeff = new List<float>();

	public RewardCards() {
		typeOfReward = ChestRewardType.Cards;
	}

	public RewardCards(string _formula) : base(_formula) {
		typeOfReward = ChestRewardType.Cards;
	}

	public override void InternalRoll(PrimalBody body, ChestSource source, int nodeLevel, CollorType collor, string id,int playerLevel, float mult, bool noRandom, bool hardcoded = false) {

		// Unlock entries that are not yet available are materialized and appended, so they can be
		// picked.
		List<CardContainerBase> cardsList =
			body.availableCards.Where(val => val.type != CardType.Consumable).ToList();
		
		List<CardReward> cardsWithDuplicates = cards.Where(val => val.duplicates > 0).ToList();
		List<string> toUnlockCards = cards.Where(val => val.duplicates == 0).Select(val => val.id).ToList();
		toUnlockCards.Where(val => cardsList.FirstOrDefault(avail => avail.id == val) == null).ForEach( cardId =>
		{
			cardsList.Add(body.MaterializeCard(cardId));
		});

		List<float> weights = GetCardWeight(body, cardsList);

		Dictionary<CardContainerBase, float> randomCardList = new Dictionary<CardContainerBase, float>();
		
		float sum = 0;
		slots = body.random.Range(slotMin, slotMax);
		// Each pick removes the card from both cardsList and weights, which keeps their indices
		// aligned and stops repeats; the loop also ends when candidates run out.
		for (int i = 0; i < slots && weights.Count > 0; i++) {
			int index;
			// Unlock entries fill slots first, in list order, before any weighted draw.
			if (toUnlockCards.Count > 0) {
				string cardID = toUnlockCards.First();
				var randomCard = cardsList.FirstOrDefault(val => val.id == cardID);
				index = cardsList.IndexOf(randomCard);
				randomCardList.Add(randomCard, weights[index]);
				sum += weights[index];
				toUnlockCards.Remove(cardID);
			}
			else {
				index = Utils.GetRandomIndexFromWeghts(weights, body.random);
				randomCardList.Add(cardsList[index], weights[index]);
				sum += weights[index];
			}
			weights.RemoveAt(index);
			cardsList.RemoveAt(index);
		}
		
		// Cleared only after weighting, because GetCardWeight reads it to scale cards from the
		// previous chest.
		body.lastChestCardRewards.Clear();

		// The rolled amount is spread by up to chestDelta either way and rounded up, then fixed
		// duplicates are subtracted. Example: 20 × 1.1 gives 22, and fixed entries totaling 5
		// leave 17.
		int totalAmount = (int)Math.Ceiling(RollInner(body, source, nodeLevel, id, playerLevel) *
											(1 -  (body.random.Range(-1f, 1f) * GameData.instance.battleDesign.chestDelta)));

		totalAmount = cards.Aggregate(totalAmount, (current, card) => current - card.duplicates);
		
		// Rebuilt below; the fixed entries were saved in cardsWithDuplicates.
		cards.Clear();


		// Each card except the last takes its weight share of what remains, and the last takes the
		// rest. Example: total 12, weights 1, 1, 2 (sum 4) give 3, round(9/4) = 2, then 7.
		foreach (var card in randomCardList) {
			int randomCardsCount;
			if (card.Key == randomCardList.LastOrDefault().Key) {
				randomCardsCount = totalAmount;
			}
			else {
				randomCardsCount = sum > 0 ? MathUtil.RoundToInt(totalAmount * card.Value / sum) : 0;
			}

			if (randomCardsCount > 0) {
				var cardReward = new CardReward(card.Key.id, randomCardsCount);
				cards.Add(cardReward);
				body.lastChestCardRewards.Add(cardReward.id);
			}

			totalAmount -= randomCardsCount;
		}

		//add dup cards after roll weight
		cards.AddRange(cardsWithDuplicates);
		body.lastChestCardRewards.AddRange(cardsWithDuplicates.Select(val => val.id));
	}

	/// <summary>
	/// Ranks Res0 resources from most to least owned; each step down to a smaller count raises the
	/// rarity index used to read MChest, and indices past its end weigh 0.
	/// </summary>
	private Dictionary<string, float> GetResourceWeight(PrimalBody body) {
		List<KeyValuePair<string, ValueCell>> resourcesOrdered =
			body.upgradeResources.Where(val => val.Key.Contains(nameof(UpResourceType.Res0))).OrderByDescending(val => val.Value.value).ToList();

		Dictionary<string, float> resourcesWeights = new Dictionary<string, float>();
		int rarity = 0;
		int prevCount = 0;
		for (int i = 0; i < resourcesOrdered.Count; i++) {
			var res = resourcesOrdered[i];
			int count = res.Value.value;
			// Example: counts 50, 50, 30, 10 give rarities 0, 0, 1, 2.
			if (i > 0 && count < prevCount) rarity++;
			prevCount = count;
			resourcesWeights[res.Key] = GameData.instance.battleDesign.MChest.Count > rarity
				? GameData.instance.battleDesign.MChest[rarity]
				: 0;
		}

		return resourcesWeights;
	}
	
	/// <summary>
	/// One weight per card in cardsList order: last-chest factor × type coefficient × 1/(max level
	/// with duplicates + 1) × ZChest factor × resource weight. The list must not be empty, as First
	/// throws on an empty sequence.
	/// </summary>
	private List<float> GetCardWeight(PrimalBody body, List<CardContainerBase> cardsList) {
		//potually cards can be in different color and lvl, so we need max lvl of all possible cards 
		int maxCardLevel = cardsList.Select(val => val.level.value).OrderByDescending(val => val).First();

		Dictionary<string, float> resourcesWeights = GetResourceWeight(body);
		
		List<float> cardWeight = new List<float>();
		cardsList.ForEach(card => {
			int cardType = (int)card.type;
			
			float lastCardMult = body.lastChestCardRewards.Contains(card.id)
				? GameData.instance.battleDesign.LastCardsWeightFactor
				: 1;
			float typeCoeff = coeff.Count > cardType  ? coeff[cardType] : 0;

			float upgrade = card.state.maxLevelAvailableWithDuplicates.value + 1;
			float resourceMult = 1f / upgrade;

			float zLevelsRewards = GameData.instance.battleDesign.ZChest[0];
			// ZChest[1] applies when the card is below the list's highest level and its duplicates
			// could lift it above its current level.
			if (maxCardLevel > card.level.value && card.state.maxLevelAvailableWithDuplicates.value > card.level.value) {
				zLevelsRewards = GameData.instance.battleDesign.ZChest[1];
			}

			// Materialized unlock cards use the Res0 weight of their color, while available cards
			// use the weight of the resource they need to upgrade; a missing key throws.
			if (!body.availableCards.Contains(card)) {
				cardWeight.Add(lastCardMult * typeCoeff * resourceMult * zLevelsRewards * resourcesWeights[nameof(UpResourceType.Res0) + card.color.ToString()]);
			}
			else {
				var resourceNeeded = resourcesWeights[card.state.resourceNeededToUpgrade.value.ToString()];
				
				float finalWeight = lastCardMult * typeCoeff * resourceMult * resourceNeeded * zLevelsRewards;

				cardWeight.Add(finalWeight);
				return;
			}
		});

		return cardWeight;
	}

	/// <summary>
	/// Draws one weighted card and gives it all of duplicatesCount, discarding any fixed or unlock
	/// entries in cards. It also sets slotMin and slotMax to 1.
	/// </summary>
	public void RollOneCard(PrimalBody body, int duplicatesCount) {

		List<CardContainerBase> cardsList = body.availableCards
			.Where(val => val.type != CardType.Consumable).ToList();

		List<float> weights = GetCardWeight(body, cardsList);

		Dictionary<CardContainerBase, float> randomCardList = new Dictionary<CardContainerBase, float>();
		int totalAmount = duplicatesCount;
		
		float sum = 0;
		slotMax = slotMin = 1;
		slots = 1;
		for (int i = 0; i < slots && weights.Count > 0; i++) {
			int index = Utils.GetRandomIndexFromWeghts(weights, body.random);
			randomCardList.Add(cardsList[index], weights[index]);
			sum += weights[index];
			weights.RemoveAt(index);
			cardsList.RemoveAt(index);
		}

		body.lastChestCardRewards.Clear();
		cards.Clear();


		foreach (var card in randomCardList) {
			int randomCardsCount;
			if (card.Key == randomCardList.LastOrDefault().Key) {
				randomCardsCount = totalAmount;
			}
			else {
				randomCardsCount = sum > 0 ? MathUtil.RoundToInt((totalAmount * card.Value) / sum) : 0;
			}

			if (randomCardsCount > 0) {
				var cardReward = new CardReward(card.Key.id, randomCardsCount);
				cards.Add(cardReward);
				body.lastChestCardRewards.Add(cardReward.id);
			}

			totalAmount -= randomCardsCount;
		}
	}

	public override void Apply(PrimalBody body, int amount = 0) {
		foreach (CardReward r in cards) {
			CardContainerBase card = body.MaterializeCard(r.id);
			body.logger.Log("add card " + r.id + " " + r.duplicates);
			card.Apply(body, r.duplicates);
		}
	}

	public override  IEnumerable<RewardInfo> GetTrophies(PrimalBody body, ChestSource source, MonsterType monsterType,
		int nodeLevel, CollorType collor, string id, bool hardcodedCampaign, int playerLevel) {
		// Unrolled: one unknown entry rolled on a clone with the global random. Example: 20 with
		// chestDelta 0.2 shows 16 to 24.
		if (!hardcodedCampaign && !isRolled) {
			RewardCards info = this.Clone();
			
			int duplicatesCount = (int)Math.Ceiling((double)info.RollInner(body, source, nodeLevel, id, playerLevel, Utils.Random.Global));
			int dupMin = (int)Math.Ceiling(duplicatesCount * (1-GameData.instance.battleDesign.chestDelta));
			int dupMax = (int)Math.Ceiling(duplicatesCount * (1+GameData.instance.battleDesign.chestDelta));
			yield return new RewardInfo("unknown", duplicatesCount, dupMin, dupMax,"unknown", RewardInfoSpriteType.Ability);
			yield break;
		}
		
		// Cards for which MaterializeCard returns null are skipped.
		foreach (var card in cards) {
			CardContainerBase c = body.MaterializeCard(card.id);
			if(c == null) continue;
			yield return new RewardInfo(c.name, card.duplicates, card.duplicates, card.duplicates,c.iconName, c.type == CardType.Ability ? RewardInfoSpriteType.Ability : RewardInfoSpriteType.Pet);
		}
	}
}
