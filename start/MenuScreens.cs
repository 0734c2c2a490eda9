// The start's stand-in for the menu screens' prefabs and the inspector wiring of the menu screens (campaign map, random map) and their popups.
using UnityEngine;
using static Scenes;
using UnityEngine.UI;

public static class MenuScreens
{
	public static void Register()
	{
		Resources.Load<Material>("Images/FX/Materials/UIGreyable"); // the asset at that path is a material
		Prefabs.Prefab<ResourceView>("Prefabs/UI/Resources/Resource");
		Prefabs.Prefab<ResourceView>("Prefabs/UI/Resources/ResourceSmall");
		Prefabs.Prefab<IslandView>("Prefabs/UI/Map/island");
		Prefabs.Prefab<UiPoolEntry>("Prefabs/UI/Map/bridge");
		var marker = Prefabs.Prefab<LocalMapMarker>("Prefabs/Levels/Simple_level_prefab");
		marker.animator = marker.gameObject.AddComponent<Animator>();
		marker.state = new MarkerState(); // Unity's serializer gave the [Serializable] field an instance
		SlotView<RandomLevelView>("Prefabs/UI/Map/RandomLevelView");
		var reward = Prefabs.Prefab<ResourceView>("Prefabs/UI/Resources/ResourceSmall"); // the resources a pet brings back float up from its marker
		reward.gameObject.AddComponent<CanvasGroup>();
		Prefabs.Prefab<RandomLevelView>("Prefabs/UI/Map/RandomLevelView").resPrefab = reward.gameObject;
		SlotView<DungeonLevelView>("Prefabs/UI/Map/DungeonLevelView");
		SlotView<ChampionArenaView>("Prefabs/UI/Map/ChampionArenaView");
		SlotView<RandomDeckLevelView>("Prefabs/UI/Map/RandomDeckLevelView");
	}

	/// <summary>The map's popups under the PopupController: level preview, event preview, skip of a reloading slot, what a preview's Start may answer (incomplete deck, no free chest slot), and the note and confirm windows.</summary>
	public static void Popups(Transform windows)
	{
		Popup<IncompleteBuild>(windows, PopupType.IncompleteBuild);
		Popup<LevelWithoutChest>(windows, PopupType.LevelWithoutChest);
		Popup<NoteWindow>(windows, PopupType.Note);
		Popup<ConfirmWindow>(windows, PopupType.Confirm);
		var preview = Popup<FightPreviewView>(windows, PopupType.PreviewLevel);
		for (int i = 0; i < 3; i++)
		{
			var pack = EngineHost.Create<PackView>("pack" + i, preview.packContent.transform);
			for (int j = 0; j < 3; j++)
				pack.pack.Add(EngineHost.Create<PreFightMonsterView>("monster" + j, pack.transform));
			preview.packs.Add(pack);
		}
		EngineHost.Fill(preview.petViewPrefab.AddComponent<TutorialTarget>());
		EngineHost.Fill(preview.pcChoosen.view.gameObject.AddComponent<TutorialTarget>());
		var petCard = preview.petViewPrefab.AddComponent<FightPreviewPetCard>();
		EngineHost.Fill(petCard);
		Scenes.Wire(petCard, 2);
		preview.petViewPrefab.SetActive(false);
		Scenes.Wire(preview.pcChoosen.view, 1); // the chosen pet's card as a whole card (its long-tap catcher)
		var eventPreview = Popup<EventFightPreview>(windows, PopupType.EventFightPreview);
		for (int i = 0; i < 3; i++) // a chest icon per reward of the event's reward list
			eventPreview.rewardIcons.Add(EngineHost.Create<Image>("rewardIcon" + i, eventPreview.transform));
		Popup<SkipRandomMarkerWindow>(windows, PopupType.SkipRandomMarker);

		var chapters = windows.GetComponentInChildren<ChapterList>(true);
		Scenes.Wire(chapters, 1);
		var cell = chapters.tablePrefab.AddComponent<ChapterCell>();
		EngineHost.Fill(cell);
		Scenes.Wire(cell, 1);
		cell.islands = new[] { EngineHost.Create<ChapterIslandView>("island", cell.transform) };
		chapters.tablePrefab.SetActive(false);
	}

	/// <summary>Per screen, what its scene held beside the fields: components on the screen's own objects.</summary>
	public static void Wire(MenuScreen screen)
	{
		var map = screen as LocalMapView;
		if (map != null)
			map.mapView.gameObject.AddComponent<RawImage>();
		var random = screen as RandomMapView;
		if (random != null)
			foreach (var color in new[] { CollorType.Red, CollorType.Green, CollorType.Blue, CollorType.Purple })
			{
				var region = EngineHost.Create<RandomRegion>(color + "Region", random.transform);
				region.collor = color;
				random.regions.Add(region);
			}
	}

	static void SlotView<T>(string path) where T : LevelSlotView
	{
		var view = Prefabs.Prefab<T>(path);
		view.animator = view.gameObject.AddComponent<Animator>();
		view.timerAnimator = view.timerContent.AddComponent<Animator>();
	}
}
