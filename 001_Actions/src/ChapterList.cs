/*
 * Builds a horizontal table of chapter cells and keeps one selected chapter in a reactive cell;
 * each selection change is pushed to the local map view. Show rebuilds the table only when it is
 * given a state key that differs from the cached one. Listeners on the last selected chapter, the
 * player level, the reactive body and each chapter's completed-marker count clear that cache, so
 * the next Show rebuilds. Fill draws one chapter cell: its plate sprite, its lock state, the
 * rewards it unlocks and an icon for each island.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ChapterList : PopupWindow<string>
{
public TableViewHorizontal chaptersTable;
public GameObject tablePrefab;
public Button close;
LocalMapView mapView;
public Cell<string> currentSelection = new Cell<string>();
/// <summary>
/// Key of the last build. An empty value means the table is stale and must be rebuilt on the next
/// Show.
/// </summary>
public string cachedState
{
	get;
	private set;
}
public override void Show(bool state, string id)
{
			id = !string.IsNullOrEmpty(id) ? id : cachedState;
			// With no id and no cached key, a fresh GUID is used, so the first Show always
			// rebuilds. When the id is empty but a key is cached, the key equals cachedState, the
			// build is skipped and only the active flag changes.
			string newState = !string.IsNullOrEmpty(id) ? id : Utils.GetGUID();
			if (state && cachedState != newState)
			{

				mapView = LocalMapView.Instance;
				// Drops the previous build's subscriptions before new ones are added, so the old
				// listeners do not fire alongside the new ones.
				connectionCollector.DisconnectAll();

				currentSelection.value = MainMenu.inst.lastSelectedChapter.value;

				var factory = new GenericDataSource<LocationDescriptor, ChapterCell>();
				factory.data = primalBody.chapters.Select(c => c.info).ToList();
				factory.cellPrefab = tablePrefab;
				chaptersTable.dataSource = factory;
				factory.fillFactory = Fill;

				connectionCollector.Add(currentSelection.Bind(val =>
				{
						mapView.Show(true, val);

				}));
				connectionCollector.Add(MainMenu.inst.lastSelectedChapter.ListenUpdates(val => cachedState = string.Empty));
				connectionCollector.Add(primalBody.level.ListenUpdates(lvl => cachedState = string.Empty));
				connectionCollector.Add(GameController.instance.reactiveBody.ListenUpdates(lvl => cachedState = string.Empty));
				connectionCollector.Add(close.ClickStream().Listen(AnimationClose));

				cachedState = newState;
			}

			gameObject.SetActive(state);
}

void Fill(LocationDescriptor chapter, ChapterCell view)
{
		LocalMapState state = primalBody.GetChapter(chapter.id);
		// GroupBy keeps groups in the order their first level appears, so island i is the i-th
		// distinct islandIndex met in chapter.levels, not the islandIndex value i.
		var islandsData = chapter.levels.GroupBy(levels => levels.islandIndex).Select(levels => levels.ToList()).ToList();
		var markerState = state.markers.ToCellOfCollection(marker => marker.progress);
		var unlockedMarkersCount = markerState.Select(progresses => progresses.Count(progress => progress == MarkerProgress.Complete));
		int chapterIndex = GameData.instance.locations.IndexOf(chapter);
		view.header.Localize("campaign_name." + chapter.id, LocalizationDataType.nodes);
		// The sprite name is "Chapters_plate_0" followed by the one-based index: index 0 gives
		// "Chapters_plate_01", while index 9 gives "Chapters_plate_010".
		view.bg.SetSprite(TagEnum.chapter, "Chapters_plate_0" + (chapterIndex + 1), view.bg.sprite);
		view.SetState(state.status.value, primalBody.gameData.chaptersLevelUnlock[chapterIndex], chapterIndex);

		view.rewardContent.SetActiveSafe(!string.IsNullOrEmpty(chapter.unlockedMode));
		view.rewardText.Localize(chapter.unlockedMode, LocalizationDataType.ui);
		view.rewardIcon.SetSprite(TagEnum.chapter, chapter.unlockedIcon);
		view.rewardIcon.SetNativeSize();
		if (!string.IsNullOrEmpty(chapter.unlockedMode2))
		{

				view.rewardText2.Localize(chapter.unlockedMode2, LocalizationDataType.ui);
		}
		else
		{
				view.rewardText2.text = string.Empty;
		}

		for (int i = 0; i < view.islands.Length; i++)
		{
				var islandUI = view.islands[i];
				if (i < islandsData.Count)
				{
						islandUI.SetActiveSafe(true);
						LocalMarkerDescription boss = islandsData[i].FirstOrDefault(val => val.type == MarkerType.Boss);
						if (boss == null)
						{
								boss = islandsData[i].FirstOrDefault(val => val.type == MarkerType.Champion);
						}
						LocalMarkerDescription boss1 = boss;

						// Only markers whose id belongs to this island are checked. An island with
						// no matching markers counts as complete, because All returns true on an
						// empty sequence.
						bool everythingUnlocked = state.markers.Where(m => islandsData[i].FirstOrDefault(f => f.id == m.id) != null).All(chap => chap.progress.value == MarkerProgress.Complete);

						// A gold circle is shown when a boss exists or when neither a boss nor a
						// champion was found; a silver circle is shown only when the island has a
						// champion and no boss.
						islandUI.bg.SetSprite(TagEnum.chapter, boss1 == null || boss1.type == MarkerType.Boss ? "Gold_circle_small" : "Silver_circle_small");
						islandUI.icon.SetSprite(TagEnum.chapter, everythingUnlocked ? "Circle_complete" : "Circle_skull");
				}
				else
				{
						islandUI.SetActiveSafe(false);
				}
		}

		view.connections.Add(unlockedMarkersCount.ListenUpdates(val => cachedState = string.Empty));
		view.connections.Add(view.button.ClickStream().Listen(() =>
		{

				currentSelection.value = chapter.id;

		}));
		view.connections.Add(currentSelection.Bind(val => view.shine.SetActiveSafe(val == chapter.id)));

		// The first press selects the chapter, and a second press on the already selected chapter
		// closes the list.
		view.connections.Add(view.startButton.ClickStream().Listen(() =>
		{
				if (currentSelection.value == chapter.id)
				{
						AnimationClose();
				}
				else
				{
						currentSelection.value = chapter.id;
				}
		}));
}
}
