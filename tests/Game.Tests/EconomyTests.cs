using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The economy jobs through the booted game's own popups and screens: a chest activated, skipped
/// for crystals and opened into the body; a quest won and its reward claimed; shop offers bought
/// with crystals; a crystal pack bought with real money (unpaid, then paid offline); the daily
/// reward claimed.
/// </summary>
[Collection("Game")]
public class EconomyTests
{
	static PrimalBody Boot()
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "economy-" + Guid.NewGuid().ToString("N")));
		MainScene.Build();
		Program.Run(5f);
		PopupController.CloseAll();
		return GameController.instance.primalBody;
	}

	/// <summary>The Shop screen, loaded through the menu as its tab does; it also gives the menu a current screen.</summary>
	static ShopController OpenShop()
	{
		if (MainMenu.currentScreen == null || MainMenu.currentScreen.category != MenuCategory.Shop)
		{
			MainMenu.LoadScreen(MenuCategory.Shop);
			Program.Run(1f);
		}
		Assert.Equal(MenuCategory.Shop, MainMenu.getCurrentState.value.category);
		return (ShopController) MainMenu.currentScreen;
	}

	static T Tile<T>(ShopController shop, ShopSection section, int index = 0) where T : OfferView
	{
		return shop.sections[(int) section].table.elements.Select(e => e.GetComponent<T>()).ElementAt(index);
	}

	static T Popup<T>(PopupType type) where T : PopupWindowBase
	{
		Assert.Equal(type, PopupController.inst.current.value);
		return PopupController.inst.windows.OfType<T>().First(w => w.type == type);
	}

	static void Click(Button button)
	{
		button.onClick.Invoke();
		Program.Run(0.2f);
	}

	/// <summary>Taps until the popup has closed itself (the reveal steps wait on taps).</summary>
	static void TapUntilClosed(Button button, PopupType type)
	{
		for (int i = 0; i < 40 && PopupController.inst.current.value == type; i++)
		{
			button.onClick.Invoke();
			Program.Run(0.5f);
		}
		Assert.NotEqual(type, PopupController.inst.current.value);
	}

	static int Green(PrimalBody body)
	{
		return body.upgradeResources[UpResourceType.Res0.ToString() + CollorType.Green].value;
	}

	[Fact]
	public void ChestIsActivatedSkippedForCrystalsAndOpenedIntoTheBody()
	{
		var body = Boot();
		OpenShop();
		foreach (var s in body.chestSlotStatus.Where(s => s.status.value == ChestSlotStatus.Fill))
		{
			s.chest = null;
			s.status.value = ChestSlotStatus.Empty;
		}
		var chest = GameData.instance.chests.First(c => c.id == "BronzeChest").Materialize();
		chest.activateDate.value = DateTime.MaxValue;
		var slot = body.TryAddChest(GameMode.Campaign, chest);
		Assert.NotEqual(-1, slot);

		// The slot's view opens the skip popup; with no other chest opening its button starts the timer.
		ChestsList.inst.Fill();
		var view = ChestsList.inst.grid.elements.OfType<ChestUI>().Single(v => v.id == chest.id);
		Click(view.openButton);
		Assert.Contains(chest.PreviewRewards(body), r => r.Name == UpResourceType.Res0.ToString() && r.count > 0); // the popup shows the rolled resources
		Click(Popup<SkipChestTimer>(PopupType.ChestSkip).skipTimerButton);
		Assert.Equal(ChestStatus.InProgress, chest.Status(body).value);
		var left = chest.activateDate.value - body.GetNow();
		Assert.InRange(left.TotalMinutes, 100, 120);

		// Tapped again while opening, it is skipped for crystals, then opened: its rewards go into the body.
		body.acorn.value = 100;
		var green = Green(body);
		view = ChestsList.inst.grid.elements.OfType<ChestUI>().Single(v => v.id == chest.id);
		Click(view.openButton);
		var cost = chest.GetSkipCost(body);
		Click(Popup<SkipChestTimer>(PopupType.ChestSkip).skipTimerButton);
		Assert.InRange(cost, 1, 10);
		Assert.Equal(100 - cost, body.acorn.value);
		var reward = Popup<ChestInfoView>(PopupType.ChestReward);
		Assert.True(Green(body) > green);
		Assert.Null(body.chestSlotStatus[slot].chest);
		Assert.Equal(ChestSlotStatus.Empty, body.chestSlotStatus[slot].status.value);
		TapUntilClosed(reward.darken, PopupType.ChestReward);

		// The slots' views stand side by side in one row.
		var places = ChestsList.inst.grid.elements.Where(e => !e.isZombie).Select(e => e.GetComponent<RectTransform>().anchoredPosition).ToList();
		Assert.True(places.Count > 1);
		Assert.Single(places.Select(p => p.y).Distinct());
		Assert.Equal(places.Count, places.Select(p => p.x).Distinct().Count());
	}

	[Fact]
	public void ShopSellsResourcesBoostersCardsAndChestsForCrystals()
	{
		var body = Boot();
		var shop = OpenShop();
		var trader = body.traderController;
		body.acorn.value = 1000;

		// A resource pack: the confirm popup's buy button takes its price and gives the pack.
		var resOffer = (ResourceOffer) trader.resources.First();
		var res = (UpgradeResource) resOffer.target;
		var key = res.type.ToString() + res.color;
		var had = body.upgradeResources[key].value;
		var price = resOffer.priceAcorn.count;
		Click(Tile<ResourceOfferView>(shop, ShopSection.Resources).buy);
		Click(Popup<BuyConfirm>(PopupType.ConfirmBuy).buyButton);
		Assert.Equal(1000 - price, body.acorn.value);
		Assert.Equal(had + res.count, body.upgradeResources[key].value);

		// A booster, bought from its info popup.
		var boostOffer = (BoosterOffer) trader.boosters.First();
		var before = body.acorn.value;
		price = boostOffer.priceAcorn.count;
		Click(Tile<BoosterOfferView>(shop, ShopSection.Boosters).buy);
		Click(Popup<BoosterInfoWindow>(PopupType.BoosterInfo).buyButton);
		Assert.Equal(before - price, body.acorn.value);
		Assert.True(body.availableCards.First(c => c.id == boostOffer.target.id).GetState<ConsumableState>().count.value > 0);

		// A card: one more duplicate of it.
		var cardOffer = (CardOffer) trader.cards.First();
		var owned = body.availableCards.FirstOrDefault(c => c.id == cardOffer.target.id);
		var dups = owned == null ? 0 : owned.state.duplicates.value;
		before = body.acorn.value;
		price = cardOffer.priceAcorn.count;
		Click(Tile<CardOfferView>(shop, ShopSection.Cards).buy);
		Click(Popup<BuyCardView>(PopupType.BuyCard).buyOneButton);
		Assert.Equal(before - price, body.acorn.value);
		Assert.True(body.availableCards.First(c => c.id == cardOffer.target.id).state.duplicates.value > dups);
		PopupController.CloseAll();

		// A chest: paid for, then opened at once into the body.
		var chestOffer = (ChestOffer) trader.chests.First();
		before = body.acorn.value;
		var green = Green(body);
		Click(Tile<ChestOfferView>(shop, ShopSection.Chests).buy);
		Click(Popup<BuyChestWindow>(PopupType.BuyChest).buyButton);
		Assert.Equal(before - chestOffer.priceAcorn.count, body.acorn.value);
		Assert.True(Green(body) > green);
		TapUntilClosed(Popup<ChestInfoView>(PopupType.ChestReward).darken, PopupType.ChestReward);

		// Without the crystals nothing is bought and the not-enough popup shows.
		body.acorn.value = 0;
		had = body.upgradeResources[key].value;
		Click(Tile<ResourceOfferView>(shop, ShopSection.Resources).buy);
		Click(Popup<BuyConfirm>(PopupType.ConfirmBuy).buyButton);
		Assert.Equal(had, body.upgradeResources[key].value);
		Assert.Equal(PopupType.NotEnoughCrystals, PopupController.inst.current.value);
		PopupController.CloseAll();
	}

	[Fact]
	public void CrystalPurchaseIsDeclinedUnpaidAndNeverCreditedOffline()
	{
		var body = Boot();
		var shop = OpenShop();
		var store = UnityEngine.Purchasing.StandInStore.Controller;
		Assert.NotNull(store);
		var product = store.products.all.First().definition.id;
		body.acorn.value = 10;

		// The shop's crystal pack is asked of the purchase controller through the confirm popup; nothing is credited.
		Click(Tile<AcornOfferView>(shop, ShopSection.Acorns).buy);
		Click(Popup<BuyConfirm>(PopupType.ConfirmBuy).buyButton);
		Assert.Equal(10, body.acorn.value);

		// Unpaid, the store declines: the purchase ends, nothing credited.
		TraderController.purchaseController.BuyProductID(product);
		Program.Run(1f);
		Assert.False(PurchaseAPI.processingPurchase.value);
		Assert.Equal(10, body.acorn.value);

		// Paid, the receipt passes the local check, but the crystals wait for the server's answer, which never comes offline.
		UnityEngine.Purchasing.StandInStore.SetPaid(product);
		TraderController.purchaseController.BuyProductID(product);
		Program.Run(2f);
		Assert.True(PurchaseAPI.processingPurchase.value);
		Assert.Equal(10, body.acorn.value);
		PurchaseAPI.processingPurchase.value = false;
	}

	[Fact]
	public void QuestIsWonClaimedSkippedAndPaidOff()
	{
		var body = Boot();
		OpenShop();
		PopupController.CloseAll();
		var quests = body.questController;

		// The quest tutorial's step hands out the first quests (before the booster tutorial: crystals as the sub-reward).
		var boosters = body.tutorialCustomTrigger.boosterTutorial.value;
		body.tutorialCustomTrigger.boosterTutorial.value = false;
		new TutorialUtils.QuestButtonAppear().Activate(body.instanceController);
		body.tutorialCustomTrigger.boosterTutorial.value = boosters;
		Assert.Equal(GameData.bd.questCountSimple[0], quests.quests.Count(q => q.questType == QuestType.Simple) + quests.pendingQuests.Count(q => q.questType == QuestType.Simple));
		Assert.Equal(GameData.bd.questCountAdvanced[0], quests.quests.Count(q => q.questType == QuestType.Super));
		var quest = quests.quests.First(q => q.questType == QuestType.Simple && q.subquests[0].mode == GameMode.Any);
		var sub = quest.subquests[0];

		// Its wins come from finished battles.
		var win = new BattleResult { victory = true, level = new LevelSteps { source = body.chapters[0].markers[0].GetDesc(), gameMode = GameMode.Campaign } };
		for (int i = 0; i < sub.total; i++)
			body.instanceController.levelFinished.Send(win);
		Assert.Equal(QuestProgress.Complete, quest.state.value);

		// Claimed from its row in the quest popup: a chest in a slot and the crystals of its sub-reward.
		foreach (var s in body.chestSlotStatus.Where(s => s.status.value == ChestSlotStatus.Fill))
		{
			s.chest = null;
			s.status.value = ChestSlotStatus.Empty;
		}
		body.acorn.value = 100;
		var gems = quest.subRewards.OfType<RewardGems>().Sum(r => r.count);
		PopupController.Show(PopupType.Quests, "quests");
		Program.Run(0.5f);
		var menu = Popup<QuestMenu>(PopupType.Quests);
		Click(menu.questGrid.elements.Select(e => e.GetComponent<QuestUI>()).First(r => r.tutorialId == quest._id).getRewardButton);
		Program.Run(4f);
		Assert.DoesNotContain(quest, quests.quests);
		Assert.Contains(body.chestSlotStatus, s => s.chest != null && s.chest.acquiredFrom == ChestSource.Quest && s.chest.id == GameData.bd.questChestByType[QuestType.Simple]);
		Assert.Equal(100 + gems, body.acorn.value);

		// Another quest is cancelled for free; its wait is then paid off in crystals.
		PopupController.Show(PopupType.Quests, "quests");
		Program.Run(0.5f);
		var other = quests.quests.First(q => q.questType == QuestType.Simple && q._id != GameData.bd.questInitial[0][0]);
		Click(menu.questGrid.elements.Select(e => e.GetComponent<QuestUI>()).First(r => r.tutorialId == other._id).skipQuestButton);
		Program.Run(1f);
		var timer = quests.pendingQuests.Single(t => t.id == other._id);
		var cost = timer.GetSkipCostByTime();
		Assert.True(cost > 0);
		Program.Run(0.5f);
		Click(menu.pendingGrid.elements.Select(e => e.GetComponent<SkipQuestUI>()).First().skipWaitButton);
		Program.Run(1f);
		Assert.InRange(body.acorn.value, 100 + gems - cost, 100 + gems - cost + 1);
		Assert.DoesNotContain(timer, quests.pendingQuests);
		PopupController.CloseAll();

		// With every quest of a kind excluded, none is made of it (the roll used to go on for ever).
		var singles = GameData.instance.quests.Where(q => q.questInternalType == QuestInternalType.single).Select(q => q.id).ToList();
		var roll = System.Threading.Tasks.Task.Run(() => quests.GenerateSubQuest(QuestInternalType.single, singles));
		Assert.True(roll.Wait(TimeSpan.FromSeconds(10)));
		Assert.Null(roll.Result);
	}

	[Fact]
	public void DailyRewardIsClaimedFromItsPopup()
	{
		var body = Boot();
		OpenShop();
		PopupController.CloseAll();

		// A day later: the roll the offline start does (PrimalBody.WakeUp), then the popup the menu queues.
		var daily = body.dailyReward;
		daily.lastDay = 0;
		var day = daily.curDay;
		var info = daily.RollReward(body);
		body.dailyRewardReceived = info != null;
		daily.BoxingReward(body, info);
		Assert.True(body.dailyRewardReceived);
		var wealth = body.acorn.value + body.upgradeResources.Values.Sum(v => v.value);
		var gc = GameController.instance;
		gc.menuProducer.Execute(new ShowPopupAndWait<string>(PopupType.DailyReward).ApplyCoro(gc)); // as the menu's queue runs it (the queue waits out the shared game's battle)
		Program.Run(1f);

		// Today's box is tapped open, then tapped again to take it; a chest reward opens in its own popup.
		var view = Popup<DailyRewardView>(PopupType.DailyReward);
		var box = view.dailyImages[view.curIndexImage].reward;
		Click(box);
		Program.Run(4f);
		Click(box);
		Program.Run(1f);
		var chestPopup = gc.commandQueue.OfType<ShowPopupAndWait<ChestStored>>().FirstOrDefault();
		if (chestPopup != null)
		{
			Assert.Equal(ChestSource.DailyReward, chestPopup.data.acquiredFrom);
			gc.commandQueue.Remove(chestPopup);
			gc.menuProducer.Execute(chestPopup.ApplyCoro(gc));
			Program.Run(0.5f);
			TapUntilClosed(Popup<ChestInfoView>(PopupType.ChestReward).darken, PopupType.ChestReward);
		}
		Assert.False(body.dailyRewardReceived);
		Assert.Equal(day + 1, daily.curDay);
		Assert.True(body.acorn.value + body.upgradeResources.Values.Sum(v => v.value) > wealth);
	}
}
