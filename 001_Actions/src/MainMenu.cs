/*
 * Drives the main menu: windowTypes maps each MenuCategory to its MenuScreen, filled from child
 * screens in Init or from scene portions loaded by LoadScreen. The static currentState cell holds
 * the shown category and id, and SwitchTo is the only code here that sets it, showing the new
 * screen and hiding the old one. Toggles, screen selections, GoBack and Reset push SwitchMenu
 * commands to gameController rather than switching directly. Bindings on currentState drive toggle
 * presses, panel visibility and the one-shot level-up, gift and daily reward popups. Static
 * members reach the instance through inst, which Initialize sets, so it must run before them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : InstanceBehaviour, IInitializer
{
	public Cell<DimState> dimState = new Cell<DimState>(new DimState(0f, 0f, -1f, true));
	private static Cell<MenuState> currentState = new Cell<MenuState>(new MenuState(MenuCategory.None, string.Empty));
	public static Cell<MenuState> getCurrentState { get { return currentState; } }
	public static MenuScreen currentScreen;
	public Button back;
	public Button settings;
	public Text shopText;
	public Text inventoryText;
	public Text campaignText;
	public Text randomText; // Quests
	public Text tournamentText;
	public GameObject highlightNode;
	public GameObject topMostNode;
	public GameObject parent;
	public GameObject popupNode;
	public GameObject bottomMenu;
	public TouchRestrictor restrictor;
	public List<TutorialTarget> tutorialButtons = new List<TutorialTarget>();
	public ChestsList chests;
	public PlayerLevel playerPanel;
	public FadePanel fadePanel;
	public CanvasGroup dimNode;
	private static SideMenuToggle[] toggles;
	private static MenuState previousState = new MenuState(MenuCategory.None, string.Empty);
	public static Dictionary<MenuCategory, MenuScreen> windowTypes = new Dictionary<MenuCategory, MenuScreen>();
	public static MainMenu inst;
	public GameObject uiBlocker;

	// new  stuff for map redesign
	public Button chaptersButton;
	public Button questsButton;
	public Text chaptersText;
	public Text questsText;
	public Cell<string> lastSelectedChapter = new Cell<string>(null);
	public Text loadingText;

	public bool isActiveNodeDim = true;
	public static IDisposable levelFinishedDispose;
	public static List<MenuCategory> currentlyLoading = new List<MenuCategory>();

	public static void LoadScreen(MenuCategory cat, bool silent = false, string id = "", Action afterLoaded = null, float defer = 0f, bool fade = false)
	{
		// A category whose portion is still loading is ignored, so a repeat call made during the
		// load returns without ever running its afterLoaded.
		if(currentlyLoading.Contains(cat))
			return;

		// check if somehow loaded
		if(windowTypes.ContainsKey(cat))
		{
			SwitchTo(new MenuState(cat, id), silent, fade);
			if(afterLoaded != null)
				afterLoaded();
			return;
		}

		currentlyLoading.Add(cat);
		// Runs after the scene portion for cat is in memory; it registers the screen, fits it into
		// the menu and then switches to it.
		Action afterBound = () =>
		{
			// FindObjectsOfTypeAll also returns inactive objects; the portion must contain a
			// MenuScreen with this category, or inst is null and the next lines throw.
			var inst = Resources.FindObjectsOfTypeAll<MenuScreen>().FirstOrDefault(val => val.category == cat);
			windowTypes[cat] = inst;
			// The screen is reparented under the menu's parent node and then stretched to fill it
			// with zero offsets.
			inst.gameObject.transform.SetParent(MainMenu.inst.parent.transform, true);
			var rect = inst.GetComponent<RectTransform>();
			rect.ResetTransform();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.offsetMax = Vector2.zero;
			rect.offsetMin = Vector2.zero;
			rect.anchoredPosition = Vector2.zero;

			if(inst is IChestListReference)
				(inst as IChestListReference).chestList = MainMenu.inst.chests;

			// Popups nested in the screen, inactive ones included, are registered with
			// PopupController so they can be shown by type.
			var allPopups = inst.GetComponentsInChildren<PopupWindowBase>(true);
			foreach(var each in allPopups)
				PopupController.RegisterWindow(each);

			// Removed before switching, so a later LoadScreen for the same category takes the
			// already-loaded branch.
			currentlyLoading.Remove(cat);
			// With defer of 1 or more the screen is registered but not shown, and afterLoaded
			// still runs; for example, defer 2 loads through LoadPortion with that delay and never
			// switches.
			if(defer < 1)
				SwitchTo(new MenuState(cat, id), silent);

			if(afterLoaded != null)
				afterLoaded();
		};

		if(defer < 1f)
			SceneJoiner.LoadPortionInstant(cat.ToString(), afterBound);
		else
			SceneJoiner.LoadPortion(cat.ToString(), afterBound, null, defer);
	}

	public void Init()
	{
		Localization.Localize(shopText, "menu.shop", LocalizationDataType.ui);
		Localization.Localize(inventoryText, "menu.inventory", LocalizationDataType.ui);
		Localization.Localize(campaignText, "menu.campaign", LocalizationDataType.ui);
		Localization.Localize(randomText, "menu.randomMap", LocalizationDataType.ui);
		Localization.Localize(tournamentText, "menu.tournament", LocalizationDataType.ui);
		Localization.Localize(chaptersText, "chapters.header", LocalizationDataType.ui);
		Localization.Localize(questsText, "quest.header", LocalizationDataType.ui);

		// Dictionary.Add throws on a duplicate key, so each child screen needs its own category
		// that is not already registered.
		var screens = GetComponentsInChildren<MenuScreen>(true);
		foreach(var each in screens)
			windowTypes.Add(each.category, each);

		toggles = GetComponentsInChildren<SideMenuToggle>(true);
		foreach(var each in toggles)
		{
			var toggle = each;
			each.GetComponent<Toggle>().ToggleStream().Listen(state =>
			{
				// Toggle-off events and taps on the tab that is already selected are ignored.
				if(!state || toggle.category == currentState.value.bottomCategory)
					return;
				SoundManager.PlaySoundUI("MenuSwitchCategory");
				// The Random tab opens the RandomDummy screen until chapter 1 is completed, unless
				// overrideUnlock is set.
				if((toggle.category == MenuCategory.Random && !primalBody.chapters[1].completed.value &&
				    !primalBody.randomMapController.overrideUnlock))
				{
					gameController.PushCommand(
						new SwitchMenu(MenuCategory.RandomDummy, true, true, string.Empty, false), false, false);
					return;
				}
				gameController.PushCommand(
					new SwitchMenu(toggle.category, true, true, string.Empty, false), false, false);
			});

			var img = each.GetComponent<SignalView>();
			if(img != null)
				img.Setup();

			// Marks the toggle pressed when its category is the current bottom category; the
			// Random toggle also stays pressed while RandomDummy is shown.
			currentState.Bind(val =>
			{
				if(toggle != null)
					toggle.SetPressed(val.bottomCategory == toggle.category || (toggle.category == MenuCategory.Random && val.bottomCategory == MenuCategory.RandomDummy));
			});
		}

		// Only screens registered by this point get this listener; screens added later through
		// LoadScreen do not forward their selection stream here.
		foreach(var each in windowTypes)
			each.Value.selection.Listen(val => { gameController.PushCommand(new SwitchMenu(val, true, true, false), false, false); });


		ZergEngineTools.ClickStream(back, "TapButton").Listen(GoBack);
		tutorialButtons = GetComponentsInChildren<TutorialTarget>(true).ToList();
		// Popup tutorial targets are cached too, so GetTutorialItem usually finds them without a
		// fresh search.
		tutorialButtons.AddRange(popupNode.GetComponentsInChildren<TutorialTarget>(true));
		gameObject.SetActive(true);
		bottomMenu.SetActive(true);

		getCurrentState.Bind(val =>
		{
			// MenuCategory is tested as bit flags: the player panel shows when the category has
			// any of the Campaign, Random or Cards bits.
			ReactiveUI.SetActiveSafe(playerPanel,
				(val.category & (MenuCategory.Campaign | MenuCategory.Random | MenuCategory.Cards)) != 0);

			ReactiveUI.SetActiveSafe(questsButton, val.category == MenuCategory.Random);
			ReactiveUI.SetActiveSafe(chaptersButton, val.category == MenuCategory.Campaign);
		});

		// The chest list shows only on Campaign or Random.
		getCurrentState.Bind(val => { ChestsList.inst.Show((val.category & (MenuCategory.Campaign | MenuCategory.Random)) != 0); });

		ZergEngineTools.ClickStream(chaptersButton, "TapButton").Listen(() =>
		{
			PopupController.Show<string>(PopupType.Chapters, "chapters", true);
		});
		chaptersButton.GetComponent<SignalView>().Setup();

		ZergEngineTools.ClickStream(questsButton, "TapButton").Listen(() => { PopupController.Show<string>(PopupType.Quests, "quests", true); });
		questsButton.GetComponent<SignalView>().Setup();

		ZergEngineTools.ClickStream(settings, "TapButton").Listen(() => { PopupController.Show<string>(PopupType.Settings, string.Empty, true); });

		// Every dimState update is forwarded to Dim with its target alpha and duration.
		dimState.ListenUpdates(val => { Dim(val.target, val.duration); });

		// The body id at Init time is kept, so the binding below can detect when a different body
		// is loaded.
		string oldId = GameController.instance.reactiveBody.value.id;
		bool firstStart = false;
		GameController.instance.reactiveBody.Bind(body =>
		{
            // The daily reward tutorial is checked whenever the body id changes. The first check
            // is made once, after the level-up popup is set up.
            if (firstStart || oldId != body.id)
            {
                if (primalBody.dailyRewardReceived && primalBody.tutorialCustomTrigger.unlockDailyReward)
                {
                    TutorialDailyOpened();
                }
            }
            
            firstStart = false;
			// When the body changes, None is pushed before Campaign so that SwitchTo's
			// same-category early return does not skip re-showing Campaign.
			if(oldId != null && oldId != body.id)
			{
				inst.gameController.PushCommand(new SwitchMenu(MenuCategory.None, false));
				inst.gameController.PushCommand(new SwitchMenu(MenuCategory.Campaign, false));
				oldId = body.id;
			}
		});

		// Queued once, on the first switch to Campaign. The payload is the level and its max-HP
		// gain; for example, max HP of 120 at level 5 and 100 at level 4 gives (5, 20).
		if(primalBody.lastLevelWithGem < primalBody.level.value)
		{
			currentState.WhenOnce(val => val.category == MenuCategory.Campaign).Listen(() =>
				inst.gameController.PushCommand(
					new ShowPopupAndWait<UniRx.Tuple<int, int>>(PopupType.LevelUp,
						new UniRx.Tuple<int, int>(primalBody.level.value,
							primalBody.CalculateMaxHp(primalBody.level.value) -
							primalBody.CalculateMaxHp(primalBody.level.value - 1))), false));
		}

		if(primalBody.dailyRewardReceived && primalBody.tutorialCustomTrigger.unlockDailyReward)
		{
		    TutorialDailyOpened();
		}

		// A pending gift is shown once, on the first switch to Campaign.
		if(primalBody.gift != null)
		{
			currentState.WhenOnce(val => val.category == MenuCategory.Campaign).Listen(() =>
				inst.gameController.PushCommand(
					new ShowPopupAndWait<GiftInfo>(PopupType.GiftReward, primalBody.gift), false));
		}
		NotificationWindow.instance.Init();
	}

    public static void TutorialDailyOpened()
    {
        // The collector is stored on primalBody, replacing any earlier one, so the wait can be
        // disconnected from there.
        var con = new ConnectionCollector();

        inst.gameController.primalBody.collect = con;
        con.Add(currentState.WhenOnce(val => val.category == MenuCategory.Campaign).Listen(() =>
        {
            // When no popup is open, DailyReward is pushed at once; otherwise it waits for the
            // current popup's closed event, then pushes it and drops both subscriptions.
            if (PopupController.inst.current.value == PopupType.None)
            {
                inst.gameController.PushCommand(
                    new ShowPopupAndWait<string>(PopupType.DailyReward),
                    false);
                con.DisconnectAll();
            }
            else
            {
                var connect = new ConnectionCollector();
                var window = PopupController.inst.getCurrentView;
                connect.Add(window.closed.Listen(() =>
                {
                    inst.gameController.PushCommand(
                        new ShowPopupAndWait<string>(PopupType.DailyReward)
                        , false);
                    connect.DisconnectAll();
                    con.DisconnectAll();
                }));
            }
        }));
    }
	public static TutorialTarget GetTutorialItem(string id)
	{
		// Searches the cached list first, then fresh searches of the menu, PopupController and
		// topMostNode, which also find targets created after Init; returns null when no target has
		// the id.
		var ret = inst.tutorialButtons.FirstOrDefault(val => val.tutorialId == id);
		if(ret == null)
		{
			ret = inst.GetComponentsInChildren<TutorialTarget>(true).FirstOrDefault(val => val.tutorialId == id) ??
			      PopupController.inst.GetComponentsInChildren<TutorialTarget>(true).FirstOrDefault(val => val.tutorialId == id);
			if(ret == null)
				ret = inst.topMostNode.GetComponentsInChildren<TutorialTarget>(true).FirstOrDefault(val => val.tutorialId == id);
		}

		return ret;
	}

	public static void SwitchTo(MenuState state, bool silent = false, bool fade = false)
	{
		// A switch to the same category is ignored even when the id differs, so the new id is not
		// applied.
		if(state.category == currentState.value.category)
			return;

		var watch = new Stopwatch();
		watch.Start();
		inst.gameObject.SetActiveFast(true);

		// Silent switches do not update previousState, so GoBack skips over them.
		if(!silent)
			previousState = currentState.value;

		Logger.Say<bool, bool>(
			$"Switching from {currentState.value.category}->{currentState.value.id} to {state.category}->{state.id}",
			true, true);
		var oldScreen = currentScreen;
		// The windowTypes indexer throws for a category that was never registered, so non-None
		// categories must be loaded first; None hides the old screen and shows nothing.
		if(state.category != MenuCategory.None)
		{
			currentScreen = windowTypes[state.category];
			currentScreen.Show(true, state.id);
		}

		if(oldScreen != null && oldScreen != currentScreen)
			oldScreen.Show(false);

		currentState.value = state;

		watch.Stop();
		// Elapsed.Seconds and Milliseconds are components of the time span, not totals; 1.25 s
		// logs as 1 s and 250 ms.
		Logger.Say($"SwitchTo {state} took: {watch.Elapsed.Seconds} s, {watch.Elapsed.Milliseconds} ms");
	}

	public static Cell<string> forcePressCurrent = new Cell<string>(null);

	public static void ForceTab(MenuCategory target)
	{
	}

	public static void TouchRestrictOff()
	{
		inst.restrictor.Set(false);
	}

	public static void TouchRestrict(bool state, GameObject target = null, bool highlight = true, TouchRestrictor.HighlihterTextType textType = TouchRestrictor.HighlihterTextType.NoText)
	{
		// The GameObject overload passes the target's RectTransform to the restrictor, or null
		// when there is no target.
		inst.restrictor.Set(state, target != null ? target.GetComponent<RectTransform>() : null, highlight, textType);
	}

	public static void TouchRestrict(bool state, RectTransform target = null, bool highlight = true, TouchRestrictor.HighlihterTextType textType = TouchRestrictor.HighlihterTextType.NoText)
	{
		inst.restrictor.Set(state, target, highlight, textType);
	}

	public static void RestrictAnyTouch(bool state)
	{
		inst.restrictor.RestrictAny(state);
	}

	public static void Reset()
	{
		inst.gameController.PushCommand(new SwitchMenu(MenuCategory.Campaign, true), false);
	}

	public static void GoBack()
	{
		// Does nothing until a non-silent switch has recorded a previous category.
		if(previousState.category != MenuCategory.None)
			inst.gameController.PushCommand(new SwitchMenu(previousState, false, true), false);
	}

	public static void ReloadCurrentScreen()
	{
		// Clears the selected chapter to an empty string when a LocalMapView exists, then re-shows
		// the current screen with its default empty id.
		if(LocalMapView.Instance != null)
			inst.lastSelectedChapter.value = string.Empty;
		if(currentScreen != null)
			currentScreen.Show(true);
		if(ChestsList.inst != null && currentScreen != null)
			ChestsList.inst.Refresh();
	}

	public void Initialize()
	{
		inst = this;
	}

	public void Dim(float target, float time)
	{
		// Two modes: the HUD's dim material fades while the menu's dim node stays hidden and lets
		// touches through, or the HUD material is snapped to alpha 0 while the dim node blocks
		// touches and fades.
		if(!isActiveNodeDim)
		{
			dimNode.blocksRaycasts = false;
			dimNode.alpha = 0;
			if(mainHud != null)
				mainHud.dimScreen.material.DOFade(target, time);
		}
		else
		{
			dimNode.blocksRaycasts = true;
			
			if(mainHud != null)
				mainHud.dimScreen.material.color =
				new Color(mainHud.dimScreen.material.color.r, mainHud.dimScreen.material.color.g, mainHud.dimScreen.material.color.b, 0); ;
			
			dimNode.DOFade(target, time);
		}
		Logger.Say("Dim : {0}", target);
	}
}
