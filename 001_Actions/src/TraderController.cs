/*
 * Builds the shop's offer lists (cards, chests, crystal packs, resources, boosters) and settles
 * purchases against the shared root game state. WakeUp reads shop settings, builds the offers and
 * subscribes to root signals: level changes rebuild resource offers, clock ticks request a card
 * reload through GameController once the rotation time has passed, and store purchases from the
 * static purchase controller are applied as crystal packs. The three MessagePackMember fields hold
 * the persisted state: purchase counters, next card reload time and current card ids. Offer lists
 * are rebuilt from that state, and level bindings kept in collector reprice card offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MsgPack.Serialization;
using Newtonsoft.Json;


[Serializable]
public class TraderController : Organism<PrimalBody, PrimalBody>
{
	#region NOT_SERIALIZED
	
    [JsonIgnore]
    public static PurchaseAPI purchaseController = new PurchaseAPI();

    [JsonIgnore]
	public InorganicCollection<IOffer> cards = new InorganicCollection<IOffer>();

	[JsonIgnore]
	public InorganicCollection<IOffer> chests = new InorganicCollection<IOffer>();

	[JsonIgnore]
	public InorganicCollection<IOffer> acorns = new InorganicCollection<IOffer>();

	[JsonIgnore]
	public InorganicCollection<IOffer> resources = new InorganicCollection<IOffer>();

	[JsonIgnore]
	public InorganicCollection<IOffer> boosters = new InorganicCollection<IOffer>();

	[JsonIgnore]
	public InorganicCollection<IOffer> stocks = new InorganicCollection<IOffer>();
	
	#endregion

	[MessagePackMember(0)]
	public Dictionary<string, int> purchaiseCoeff = new Dictionary<string, int>();

	[MessagePackMember(1)]
	public Cell<DateTime> reloadCardsOffer = new Cell<DateTime>(DateTime.MinValue);
	
	[MessagePackMember(2)]
    public List<string> cardIds = new List<string>();

	private ShopGameData _shopgd;
    
    [JsonIgnore]
    private ConnectionCollector collector = new ConnectionCollector();

    public TraderController()
    {
    }

    public override void WakeUp()
    {
        // Assigned before base.WakeUp and GenerateOffers because pricing and offer building read
        // _shopgd.
        _shopgd = root.gameData.shopGameData;
        base.WakeUp();

        purchaseController.Init();

        GenerateOffers();

        // generate token card
        if (root.chapters[0].markers[1].progress.value != MarkerProgress.Complete)
        {
            // Fires only once, when marker 1 of chapter 0 reaches Complete, and then regenerates
            // the card offers.
            collect = root.chapters[0].markers[1].progress.Where(val => val == MarkerProgress.Complete).Once().Listen(GenerateCardOffer);
        }

        // The four resource offers are rebuilt on level change because both their counts and their
        // prices depend on root.level.
        collect = root.level.Bind(val =>
        {
            resources.Clear();

            resources.Add(GenerateResourceOffer(UpResourceType.Res0, CollorType.Blue));
            resources.Add(GenerateResourceOffer(UpResourceType.Res0, CollorType.Green));
            resources.Add(GenerateResourceOffer(UpResourceType.Res0, CollorType.Purple));
            resources.Add(GenerateResourceOffer(UpResourceType.Res0, CollorType.Red));
        });

        collect = root.nowWithoutBattleTime.Listen(val =>
        {
            // Only the check runs here; the reload itself is requested through a sync message
            // rather than done directly.
            if (reloadCardsOffer.value < root.GetNow())
            {
                GameController.instance.Sync(new SyncTraderCheckReload());
            }
        });

        collect = purchaseController.purchasedItem.Listen(i =>
        {
            ApplyProduct(i);
        });
    }

    #region Purchase

    public void ApplyProduct(string productId)
    {
        // Matches the store product id against the crystal pack ids. An unknown id finds nothing
        // and is ignored.
        AcornOffer acornOffer = acorns.FirstOrDefault(off => ((AcornOffer) off).id == productId) as AcornOffer;

        if (acornOffer != null)
        {
            acornOffer.ware.Apply(root, 1);

            string sku = productId;
            // Analytics get the last dotted segment, e.g. "a.b.pack_1" gives "pack_1". Split
            // always returns at least one element, so an id without dots is kept whole.
            string[] parts = productId.Split('.');
            if (parts.Length > 0)
                sku = parts.Last();

            AnalyticsUtils.Crystals(
                sku,
                CrystalActionType.inapp,
                acornOffer.target.Count,
                "shop",
                AnalyticsShopStandOfferType.offer_usual.ToString(),
                string.Empty,
                ComeType.income);

            root.logger.Log("Apply product : " + productId);
            // Counts only store purchases of crystal packs; in-game purchases below don't touch
            // it.
            root.purchasesCount.value++;
        }
    }

    #endregion

    #region NonSerialized

    public void CheckReload()
	{
		if (reloadCardsOffer.value < root.GetNow())
		{
			GenerateCardOffer();
			// Moves the next rotation forward from now, e.g. CardRotationTime 24 means the cards
			// are kept until this time tomorrow.
			reloadCardsOffer.value = root.GetNow() + TimeSpan.FromHours(_shopgd.CardRotationTime);
		}
	}

	public void Accept(IOffer offer, int amount = 1)
	{
		// Both the check and the payment are for one unit of price, while amount is passed only to
		// the ware.
		if (!offer.price.Available(root,1)) return;
		SoundManager.PlaySoundUI("Purchase");

		// Dispatches on the offer's runtime type. Any other offer type, such as AcornOffer, gets
		// only the sound.
		if(offer is CardOffer)
			AcceptCardOffer((CardOffer) offer, amount);
		else if (offer is BoosterOffer)
			AcceptBoosterOffer((BoosterOffer) offer, amount);
		else if (offer is ResourceOffer)
			AcceptResourceOffer((ResourceOffer) offer, amount);
		else if (offer is ChestOffer)
			AcceptChestOffer((ChestOffer)offer);
	}
    
	private void AcceptChestOffer(ChestOffer offer)
	{
		offer.priceAcorn.Pay(root, 1);
		
		AnalyticsUtils.Crystals(offer.target.id, CrystalActionType.buy, offer.price.Count, "chest", string.Empty, string.Empty, ComeType.decome);
		
		AnalyticsUtils.Chests("Shop", AnalyticsShopStandOfferType.offer_usual.ToString(), "", offer.target.id, root.level.value.ToString());
		
		root.logger.Log("Paid for product : " + offer.target.id);
	}
    
	private void AcceptBoosterOffer(BoosterOffer offer, int amount)
	{
		offer.price.Pay(root, 1);
		offer.ware.Apply(root, amount);
		var kind = offer.target;

		// Amount goes into the analytics labels, e.g. 3 gives "buster_pack_x3" and "pack_x3".
		AnalyticsUtils.Crystals(offer.target.id, CrystalActionType.buy, offer.price.Count, "booster", $"buster_pack_x{amount}", string.Empty, ComeType.decome);

		AnalyticsUtils.Boosters($"pack_x{amount}", kind.id, "shop", "", ComeType.income, amount);

		new BuyBoosterMessage {id = offer.target.id}.Send();

		root.logger.Log("Paid for product : " + offer.target.id);
	}
    
	private void AcceptCardOffer(CardOffer offer, int amount)
	{
		// Pay returns a bool. The card's isNew flag is set only when the offer was for a new card
		// and Pay returned false.
		bool paid = offer.price.Pay(root, 1);
		offer.target.state.isNew.value = offer.isNewCard && !paid;
		offer.ware.Apply(root, amount);

		new BuyCardMessage {cardId = offer.target.id, count = amount}.Send();
        // Bumps the card's counter, which feeds the analytics below; card prices from
        // GetPrice(bool) don't use it.
        IncreaseCoeff(offer.target.id);
        if (offer.isNewCard)
            offer.priceAcorn = new Acorn(GetPrice(false));

        
        // The key always exists here because IncreaseCoeff just added or incremented it.
        string coeff = purchaiseCoeff[offer.target.id].ToString();
        AnalyticsUtils.Crystals(offer.target.id, CrystalActionType.buy, offer.price.Count, "card_ability", offer.isNewCard ? "new" : "owned", coeff, ComeType.decome);

        var target = offer.target;
        // The card may be absent from availableCards, in which case the duplicate count reported
        // is 0.
        CardContainerBase card = root.availableCards.GetElementById(target.id);

        AnalyticsUtils.Cards(target.type, ComeFromType.shop.ToString(), AnalyticsShopStandOfferType.offer_usual.ToString(),
            target.cardLevel, amount, ComeType.income, card?.state.dublicateInThisLevel.value ?? 0,
            string.Empty, string.Empty, string.Empty, target.id);

		root.logger.Log("Paid for product : " + offer.target.id);
        // Cleared only after the analytics above, so this purchase is still reported as "new".
        if (offer.isNewCard) offer.isNewCard = false;
	}

	private void AcceptResourceOffer(ResourceOffer offer, int amount)
	{
		offer.price.Pay(root, 1);
		offer.ware.Apply(root, amount);

		var res = offer.target as UpgradeResource;

	    IncreaseCoeff(res.type + res.color.ToString());

		AnalyticsUtils.Resources("pack_small", ResourceActionType.add_res, res.ToString(), res.count, ResourceGetFromType.shop.ToString(),
            string.Empty, ComeType.income);
		AnalyticsUtils.Crystals(res.ToString(), CrystalActionType.add_res, offer.price.Count, "shop_res", "pack_small", string.Empty, ComeType.decome);

		// Reprices after the counter has risen. With base Item2 = 10 and rate Item3 = 5, the first
		// purchase sets the count to 1 and the price to 15, and the second sets 2 and 20.
		offer.priceAcorn = new Acorn(GetPrice(res.type + res.color.ToString(), _shopgd.ResourceRate.Item2, _shopgd.ResourceRate.Item3));

		root.logger.Log("Paid for product : " + offer.target);
		new BuyResourceMessage {collorType = res.color, upResourceType = res.type}.Send();
	}

    #endregion
	
	#region GetPrice

	public int GetPrice(string key, int baseCost, int rateCost)
	{
		// A key that was never bought costs just baseCost.
		return purchaiseCoeff.ContainsKey(key) ? baseCost + rateCost * purchaiseCoeff[key] : baseCost;
	}

	public int GetPrice(bool isNew)
	{
		// Levels are 1-based and the cost tables are indexed by level - 1, so level 0 or a level
		// beyond the table length throws.
		return isNew ? _shopgd.newCostForNewCard[root.level.value - 1] : _shopgd.newCostForOldCard[root.level.value - 1];
	}

	#endregion

    #region Generate & Load Offer
	
    private void IncreaseCoeff(string key)
	{
		// The first purchase stores 1, not 0, so the price rises starting from that purchase.
		if (!purchaiseCoeff.ContainsKey(key))
			purchaiseCoeff.Add(key, 1);
		else
			purchaiseCoeff[key]++;
	}

    private void GenerateOffers()
    {
        // Cards are restored from the saved cardIds, so a refresh keeps the current card
        // selection.
        LoadCardOffer();

        for (int i = 0; i < _shopgd.crystalPacks.Count; i++)
        {
            acorns.Add(new AcornOffer {
                id = _shopgd.crystalPacks[i].id,
                target = new Acorn(_shopgd.crystalPacks[i].count),
                benefitPercent = _shopgd.crystalPacks[i].benefitPercent,
                withoutBenefitCount = _shopgd.crystalPacks[i].withoutBenefitCount,
                icon = "gem_pack_0" + (i + 1)
            });
        }

        // Four chest offers come from fixed slots 2 to 5 of gameData.chests, priced with the
        // bronze, silver, gold and crystal costs in that order.
        chests.Add(new ChestOffer
        {
            priceAcorn = new Acorn(_shopgd.BronzeChestCost),
            target = root.gameData.chests[2].Clone()
        });
        chests.Add(new ChestOffer
        {
            priceAcorn = new Acorn(_shopgd.SilverChestCost),
            target = root.gameData.chests[3].Clone()
        });
        chests.Add(new ChestOffer
        {
            priceAcorn = new Acorn(_shopgd.GoldChestCost),
            target = root.gameData.chests[4].Clone()
        });
        
        chests.Add(new ChestOffer
        {
            priceAcorn = new Acorn(_shopgd.CrystalChestCost),
            target = root.gameData.chests[5].Clone()
        });

        // One booster offer per consumable prototype, each with its count set to 1 so that one
        // purchase unit means one booster.
        root.consumablePrototypes.ForEach(b =>
        {
            var boosterOffer = new BoosterOffer
            {
                priceAcorn = new Acorn(_shopgd.BoosterCost),
                target = root.MaterializeCard(b.id, true)
            };
            boosterOffer.target.GetState<ConsumableState>().count.value = 1;
            boosters.Add(boosterOffer);
        });
    }

    private ResourceOffer GenerateResourceOffer(UpResourceType type, CollorType color)
	{
		// A level within the table uses its own count, while level 0 or level >= table count uses
		// ResourceRate.Item1. For example, with 5 entries, levels 1 to 4 use entries 0 to 3 and
		// level 5 falls back.
		var resource = _shopgd.resourceCountOfLevel.Count > root.level.value && root.level.value != 0
			? _shopgd.resourceCountOfLevel[root.level.value - 1]
			: _shopgd.ResourceRate.Item1;

		return new ResourceOffer
		{
			priceAcorn = new Acorn(GetPrice(type + color.ToString(), _shopgd.ResourceRate.Item2, _shopgd.ResourceRate.Item3)),
			target = new UpgradeResource(resource, type, color)
		};
	}
	
	private void LoadCardOffer()
	{
        collector.DisconnectAll();

		cards.Clear();
		// With no saved ids, a fresh set is generated, which also fills cardIds.
		if (cardIds.Count == 0)
		{
			GenerateCardOffer();
			return;
		}
		
		foreach (var cardId in cardIds)
		{
			// A card counts as new when the player doesn't own it yet in availableAbilities.
			var isNew = root.availableAbilities.GetElementById(cardId) == null;
            var offer = new CardOffer
            {
                priceAcorn = new Acorn(GetPrice(isNew)),
                target = root.MaterializeCard(cardId,true),
                isNewCard = isNew
            };
		    // Each restored offer keeps the price of its own new or owned state when the level
		    // changes.
		    collector.add = root.level.Bind(level => { offer.priceAcorn = new Acorn(GetPrice(offer.isNewCard)); });
			cards.Add(offer);
		}
	}

	private void GenerateCardOffer()
	{
        Logger.Say("GenerateCardOffer");
        collector.DisconnectAll();
		cards.Clear();
		// cardIds is emptied first so ReloadFirstCard can choose from the whole pool.
		cardIds.Clear();

        // Generate first card
        CardOffer firstCardOffer = new CardOffer();
        ReloadFirstCard(firstCardOffer);
		
        collector.add = root.level.Bind(level => { firstCardOffer.priceAcorn = new Acorn(GetPrice(firstCardOffer.isNewCard)); });


        // Generate other
	    var availableIds = root.availableAbilities
            .Where(val => !cardIds.Contains(val.id))
            .Select(val => val.id)
	        .ToList();
        
	    // "RatAbility" is never offered, neither here nor as the first card.
	    var prototypes = root.abilityPrototypes
            .Where(val => val.id != "RatAbility").ToList();

	    // Adds up to three more owned cards, four offers in all. It stops early when no candidate
	    // is left and RandomElement returns null.
	    for (int i = 1; i < 4; i++)
	    {
	        var cardAbility = prototypes.Where(val => availableIds.Contains(val.id)).RandomElement(root.random);

	        if (cardAbility == null)
	            break;

            CardOffer cardOffer = new CardOffer
            {
                priceAcorn = new Acorn(GetPrice(false)),
                target = root.MaterializeCard(cardAbility,true)
            };

            collector.add = root.level.Bind(level => { cardOffer.priceAcorn = new Acorn(GetPrice(false)); });
	        cards.Add(cardOffer);

	        // Removing the chosen id prevents the same card from being offered twice.
	        availableIds.Remove(cardAbility.id);
	        cardIds.Add(cardAbility.id);
	    }
	}

    private void ReloadFirstCard(CardOffer offer)
    {
        Logger.Say("ReloadFirstCard");
	    // On a fresh offer the target is null. On reuse, the old id is dropped so it is no longer
	    // excluded from the choice.
	    if (offer.target != null)
        {
            cardIds.Remove(offer.target.id);
        }
 
	    var availableIds = root.availableAbilities
            .Where(val => !cardIds.Contains(val.id))
            .Select(val => val.id)
            .ToList();

        var allPrototypeIds = root.abilityPrototypes
            .Select(val => val.id)
            .ToList();

        // Cards listed for the current chapter that exist as prototypes and are neither owned nor
        // already offered.
        var unlockedInThisCompanyIds = root.chapters[root.currentChapter.value].info.cardsAvailable
            .Where(id => allPrototypeIds.Contains(id)
                        && !availableIds.Contains(id)
                        && !cardIds.Contains(id)
            ).ToList();

        var prototypes = root.abilityPrototypes
            .Where(val => val.id != "RatAbility").ToList();

        var hasLockedCardToOffer = unlockedInThisCompanyIds.Count != 0;
	    
	    // An unowned chapter card is preferred and priced as new; otherwise a random owned card is
	    // chosen at the owned price.
	    var cardAbility = hasLockedCardToOffer
	        ? prototypes.Where(val => unlockedInThisCompanyIds.Contains(val.id)).RandomElement(root.random)
	        : prototypes.Where(val => availableIds.Contains(val.id)).RandomElement(root.random);
	    
	    offer.target = root.MaterializeCard(cardAbility, true);
        offer.priceAcorn = new Acorn(GetPrice(hasLockedCardToOffer));
	    offer.isNewCard = hasLockedCardToOffer;
	    cardIds.Insert(0, offer.target.id);

	    // swap
	    cards.RemoveItem(val => val == offer);
	    cards.Insert(0, offer);
    }
    
	public void ApplyPartialResourceOffer(ResourceOffer offer, CardContainerBase card)
	{
		var res = offer.target as UpgradeResource;
		
		// The partial purchase is carried out through a sync message holding the needed count,
		// type and colour, not paid locally.
		GameController.instance.Sync(new SyncApplyPartialResourceOffer()
		{
			needResourceCount = res.count,
			resType = res.type,
			resColor = res.color
		});

		AnalyticsUtils.Resources("missing_res", ResourceActionType.add_res, res.ToString(), res.count, ResourceGetFromType.shop.ToString(),
            string.Empty, ComeType.income);

		// Any card type other than Ability is reported as "card_friend".
		var cardType = card.type == CardType.Ability ? "card_ability" : "card_friend";
		AnalyticsUtils.Crystals(res.ToString(), CrystalActionType.add_res, offer.price.Count, cardType, card.id, card.state.level.value.ToString(), ComeType.decome);
	}
	
	public void RefreshOffers()
	{
        // Bindings are dropped before the lists are cleared so that discarded card offers stop
        // being repriced.
        collector.DisconnectAll();
		cards.Clear();
		chests.Clear();
		stocks.Clear();
        acorns.Clear();
		boosters.Clear();
		resources.Clear();

		GenerateOffers();

		// GenerateOffers doesn't build resource offers, so they are added here as in the level
		// binding in WakeUp.
		resources.Add(GenerateResourceOffer(UpResourceType.Res0, CollorType.Blue));
		resources.Add(GenerateResourceOffer(UpResourceType.Res0, CollorType.Green));
		resources.Add(GenerateResourceOffer(UpResourceType.Res0, CollorType.Purple));
		resources.Add(GenerateResourceOffer(UpResourceType.Res0, CollorType.Red));
	}

    #endregion
}
