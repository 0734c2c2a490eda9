// The start's stand-in for the scene parts of the chest, quest, shop and daily-reward jobs: their popups under the PopupController, the Shop screen's tabs and offer lists, and the prefabs they instantiate.
using UnityEngine;
using static Scenes;
using UnityEngine.UI;

public static class Economy
{
	/// <summary>The chest and shop popups of the main scene (the quest and daily-reward popups are placed by MainScene).</summary>
	public static void Popups(Transform windows)
	{
		Popup<SkipChestTimer>(windows, PopupType.ChestSkip);
		Popup<ChestInfoView>(windows, PopupType.ChestReward);
		Popup<BuySlotPopup>(windows, PopupType.ChestButSlot);
		Popup<NotEnoughGemWindow>(windows, PopupType.NotEnoughCrystals);
		Popup<BuyConfirm>(windows, PopupType.ConfirmBuy);
		Popup<BuyCardView>(windows, PopupType.BuyCard);
		Popup<BuyChestWindow>(windows, PopupType.BuyChest);
		Popup<BoosterInfoWindow>(windows, PopupType.BoosterInfo);

		DailyReward(windows.GetComponentInChildren<DailyRewardView>(true));
		Scenes.Wire(windows.GetComponentInChildren<QuestMenu>(true), 2);
		var opened = windows.GetComponentInChildren<ChestInfoView>(true);
		foreach (var prefab in new[] { opened.artPrefab, opened.boostPrefab, opened.cardPrefab })
		{
			prefab.AddComponent<PoolEntry>();
			EngineHost.Fill(prefab.AddComponent<MyChestRewardPrefab>());
			prefab.SetActive(false);
		}

		Prefab<ChestUI>("Prefabs/UI/Chest/Chest").gameObject.AddComponent<Animator>();
		Prefab<ChestCardViewSimple>("Prefabs/UI/Chest/CardView").gameObject.AddComponent<PoolEntry>();
		Prefab<ShopAbilityCardView>("Prefabs/UI/Build/ShopAbilityCardView");
		Prefab<QuestUI>("Prefabs/UI/Quest/QuestPrefab");
		Prefab<SkipQuestUI>("Prefabs/UI/Quest/SkipQuestPrefab");
		Prefab<ChallengeUI>("Prefabs/UI/Quest/ChallengePrefab");
	}

	/// <summary>The daily strip: 13 day cells, and the scroll whose content is the strip, so its drag stream reports the strip's position.</summary>
	static void DailyReward(DailyRewardView view)
	{
		var days = new System.Collections.Generic.List<OneDailyRewardView>();
		for (int i = 0; i < 13; i++)
		{
			var day = EngineHost.Create<OneDailyRewardView>("day" + i, view.objectForScroll);
			day.rewardView = EngineHost.Create<GiftElementView>("rewardView", day.transform);
			days.Add(day);
		}
		view.dailyImages = days.ToArray();
		view.reactive = EngineHost.Create<ScrollRectReactive>("reactive", view.transform);
		view.reactive.content = view.objectForScroll;
		view.nameSpriteBox = new[] { "box1", "box2", "box3", "box4" };
		view.nameSpriteKnot = new[] { "knot1", "knot2", "knot3", "knot4" };
		view.particles = new Texture[4];
	}

	/// <summary>The Shop screen: one toggle and one offer list a ShopSection, each list instantiating its offer tile.</summary>
	public static void RegisterShop()
	{
		EngineHost.RegisterScene(MenuCategory.Shop.ToString(), () =>
		{
			var shop = EngineHost.Create<ShopController>(MenuCategory.Shop.ToString());
			shop.gameObject.SetActive(false);
			shop.category = MenuCategory.Shop;
			Scenes.Wire(shop, 2);
			Section<CardOfferView>(shop, ShopSection.Cards);
			Section<ChestOfferView>(shop, ShopSection.Chests);
			Section<AcornOfferView>(shop, ShopSection.Acorns);
			Section<ResourceOfferView>(shop, ShopSection.Resources);
			Section<BoosterOfferView>(shop, ShopSection.Boosters);
			shop.gameObject.SetActive(true);
		});
	}

	static void Section<T>(ShopController shop, ShopSection section) where T : OfferView
	{
		var tab = EngineHost.Create<Toggle>(section + "Toggle", shop.transform);
		shop.toggles.Add(tab);
		var list = EngineHost.Create<OfferListView>(section.ToString(), shop.transform);
		list.table = EngineHost.Create<AbstractGrid>("table", list.transform);
		var holder = new GameObject("prefab");
		holder.transform.SetParent(list.transform, false);
		holder.SetActive(false);
		var tile = EngineHost.Create<T>(section + "Offer", holder.transform);
		Scenes.Wire(tile, 1);
		list.prefab = tile;
		shop.sections.Add(list);
	}

	static T Prefab<T>(string path) where T : Component
	{
		var asset = Resources.Load<GameObject>(path);
		var c = asset.GetComponent<T>();
		if (c != null)
			return c;
		c = asset.AddComponent<T>();
		EngineHost.Fill(c);
		Scenes.Wire(c, 1);
		return c;
	}
}
