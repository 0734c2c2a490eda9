// The start's stand-in for the inventory's scene parts: the Cards screen (BuildView) with its deck slots, deck, filter and colour buttons, the card prefabs under Prefabs/UI/Build, and the card popups.
using UnityEngine;
using static Scenes;
using UnityEngine.UI;

public static class Inventory
{
	/// <summary>The card prefabs the Cards table, the card popup and the chest info instantiate: a tile of its card type that is also a table cell.</summary>
	public static void Register()
	{
		Card<AbilityCardView>("Prefabs/UI/Build/AbilityCardView", CardType.Ability);
		Card<PetCardView>("Prefabs/UI/Build/PetCardView", CardType.Passives);
		Card<BoosterCardView>("Prefabs/UI/Build/BoosterView", CardType.Consumable);
		Prefabs.Prefab<StatView>("Prefabs/UI/Build/StatView");
		Prefabs.Prefab<ResourceView>("Prefabs/UI/Build/BuildResource");
		Prefabs.Prefab<UnlockView>("Prefabs/UI/Build/UnlockView");
	}

	/// <summary>The popups a card opens: its info (upgrade), a booster's info, and the offer for missing upgrade resources.</summary>
	public static void Popups(Transform windows)
	{
		Popup<CardInfoWindow>(windows, PopupType.InfoWindow);
		Popup<BoosterInfoWindow>(windows, PopupType.BoosterInfo);
		Popup<NotEnoughView>(windows, PopupType.NotEnoughRes);
	}

	/// <summary>BuildView as its scene held it: 8 ability, 2 pet and 2 booster slots, 3 deck buttons, a filter button per card type, a colour button per colour, the table's cell prefabs.</summary>
	public static void Wire(BuildView view)
	{
		var t = view.transform;
		view.gameObject.AddComponent<Canvas>();
		view.AbilityCardsView = Slots<AbilityCardView>(t, "abilitySlot", 8, CardType.Ability);
		view.PassivAbilityCardViews = Slots<PetCardView>(t, "petSlot", 2, CardType.Passives);
		view.ConsumableCardViews = Slots<BoosterCardView>(t, "boosterSlot", 2, CardType.Consumable);
		view.buildButtons = Buttons<AnimatedToggleButton>(t, "deck", 3);
		view.filterButtons = Buttons<ToggleButton>(t, "filter", 3);
		view.colorButtons = Buttons<ToggleButton>(t, "color", 4);
		view.glows = new GameObject[3];
		view.setText = new Text[3];
		for (int i = 0; i < 3; i++)
		{
			view.glows[i] = new GameObject("glow" + i);
			view.glows[i].transform.SetParent(t, false);
			view.setText[i] = EngineHost.Create<Text>("setText" + i, t);
		}
		view.abilityViewPrefab = Resources.Load<GameObject>("Prefabs/UI/Build/AbilityCardView");
		view.petViewPrefab = Resources.Load<GameObject>("Prefabs/UI/Build/PetCardView");
		view.boosterViewPrefab = Resources.Load<GameObject>("Prefabs/UI/Build/BoosterView");
	}

	static CardView[] Slots<T>(Transform parent, string name, int count, CardType type) where T : CardView
	{
		var slots = new CardView[count];
		for (int i = 0; i < count; i++)
		{
			var go = new GameObject(name + i);
			go.SetActive(false);
			go.transform.SetParent(parent, false);
			go.AddComponent<CanvasGroup>();
			slots[i] = Tile<T>(go, type);
			go.SetActive(true);
		}
		return slots;
	}

	static T[] Buttons<T>(Transform parent, string name, int count) where T : ToggleButton
	{
		var buttons = new T[count];
		for (int i = 0; i < count; i++)
		{
			var go = new GameObject(name + i);
			go.SetActive(false);
			go.transform.SetParent(parent, false);
			go.AddComponent<Image>();
			buttons[i] = go.AddComponent<T>();
			EngineHost.Fill(buttons[i]);
			go.SetActive(true);
		}
		return buttons;
	}

	static T Tile<T>(GameObject go, CardType type) where T : CardView
	{
		var card = go.AddComponent<T>();
		card.cadrType = type;
		EngineHost.Fill(card);
		Scenes.Wire(card, 1);
		return card;
	}

	static void Card<T>(string path, CardType type) where T : CardView
	{
		var asset = Resources.Load<GameObject>(path);
		if (asset.GetComponent<CardViewCell>() != null)
			return;
		asset.AddComponent<CanvasGroup>();
		asset.AddComponent<CardViewCell>().view = Tile<T>(asset, type);
	}

}
