// The start's part of the battle scene "Instance" for the random map's fights beyond Scenes.Wire's blanks: what its inspector held for the hud's pet portraits, the Random-Deck draft window and the event results popup.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class EventScene
{
	public static void Hud(MainHud hud)
	{
		// Two pet portraits, hidden until a pet acts: a second one slides in while the first is still shown.
		var pets = hud.petViewController;
		pets.pets = new FriendPortrait[2];
		for (int i = 0; i < pets.pets.Length; i++)
		{
			var go = new GameObject("pet" + i);
			go.SetActive(false);
			go.transform.SetParent(pets.transform, false);
			var portrait = go.AddComponent<FriendPortrait>();
			portrait.rect = (RectTransform)go.transform;
			portrait.animator = go.AddComponent<Animator>();
			EngineHost.Fill(portrait);
			pets.pets[i] = portrait;
		}

		// The draft window, shown by the Random-Deck fight: two ability and two pet cards to choose from, and the chosen cards' preview.
		var draft = hud.cardSelectionWindow;
		draft.chooseCardContent = new GameObject("chooseCardContent").transform;
		draft.chooseCardContent.transform.SetParent(draft.transform, false);
		draft.previewCardsContent = new GameObject("previewCardsContent").transform;
		draft.previewCardsContent.transform.SetParent(draft.transform, false);
		draft.abilityCardsView = Cards<AbilityCardView>("Prefabs/UI/Build/AbilityCardView", draft.chooseCardContent.transform);
		draft.petCardsView = Cards<PetCardView>("Prefabs/UI/Build/PetCardView", draft.chooseCardContent.transform);
		draft.gameObject.SetActive(false);

		// The event results popup: a chest icon per reward of the event's reward list, and the wave node groups of 6 and 9 nodes.
		var results = hud.popups.OfType<EventFightCompleteView>().First();
		results.chestIcons = Enumerable.Range(0, 3).Select(i => EngineHost.Create<Image>("chestIcon" + i, results.transform)).ToArray();
		for (int i = 0; i < 9; i++)
		{
			if (i < 6)
				new GameObject("node" + i).transform.SetParent(results.nodeGroup6Prefab.transform, false);
			new GameObject("node" + i).transform.SetParent(results.nodeGroup9Prefab.transform, false);
		}
	}

	static T[] Cards<T>(string prefab, Transform parent) where T : CardView
	{
		return Enumerable.Range(0, 2).Select(i => Object.Instantiate(Resources.Load<GameObject>(prefab), parent).GetComponent<T>()).ToArray();
	}
}
