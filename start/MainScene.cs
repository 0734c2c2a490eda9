// The start's stand-in for the main scene "Test": the objects the boot path needs, wired as the inspector did, in Unity's order.
using System.IO;
using System.Linq;
using StandIns;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
	public static CdnServer cdn;
	public static bool online;
	static GameObject scene;

	/// <summary>Sets the engine's paths and platform, points the CDN at the local stand-in, packs the design data, registers the scenes. Once a process (tests share it).</summary>
	public static void Prepare(string dataDir)
	{
		lock (typeof(MainScene))
			if (cdn == null)
				PrepareOnce(Path.GetFullPath(dataDir));
	}

	static void PrepareOnce(string dataDir)
	{
		Directory.SetCurrentDirectory(FindRoot());
		Directory.CreateDirectory(dataDir);
		Application.persistentDataPath = dataDir;
		Application.streamingAssetsPath = Path.GetFullPath("Assets/StreamingAssets");
		Application.platform = RuntimePlatform.Android;
		cdn = new CdnServer(Application.streamingAssetsPath);
		ServerController.bundleUrl = cdn.Address;
		PackGameData();
		Scenes.Register();
		Prefabs.Register();
	}

	/// <summary>As Unity's editor did: the design data JSON, written with the game's own saveGameData, packed as asset "gd" of the bundle gd.asset.</summary>
	public static void PackGameData()
	{
		var gd = GameDataLoader.DeserialzeGameDataObject<GameData>(File.ReadAllText("Assets/Raw/gd.json"));
		GameDataLoader.saveGameData(gd);
		Directory.CreateDirectory("Assets/StreamingAssets/gd.asset");
		File.Move("Assets/Raw/gd.bytes", "Assets/StreamingAssets/gd.asset/gd.bytes", true);
	}

	static string FindRoot()
	{
		foreach (var start in new[] { Directory.GetCurrentDirectory(), System.AppContext.BaseDirectory })
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, "Assets/Raw/gd.json")))
					return dir.FullName;
		throw new FileNotFoundException("Assets/Raw/gd.json");
	}

	/// <summary>Builds the scene inactive, wires it, calls every IInitializer, then activates it so Awake runs in execution order. Once a process.</summary>
	public static GameObject Build()
	{
		lock (typeof(MainScene))
			return scene ?? (scene = BuildOnce());
	}

	static GameObject BuildOnce()
	{
		var root = new GameObject("Test");
		root.SetActive(false);
		var t = root.transform;

		EngineHost.Create<Camera>("Main Camera", t).gameObject.tag = "MainCamera";
		var server = EngineHost.Create<ServerController>("ServerController", t);
		server.useServer = online;
		server.useRemoteBundles = false;

		var popups = EngineHost.Create<PopupController>("PopupController", t);
		popups.diamondGift = EngineHost.Create<DiamondGiftView>("diamondGift", popups.transform);

		var gc = EngineHost.Create<GameController>("GameController", t);
		gc.analytics = Add<AnalyticsUtils>(gc);
		gc.loader = EngineHost.Create<InstanceLoader>("Loader", t);
		gc.loader.controller = Add<BundleController>(gc.loader);

		var menu = EngineHost.Create<MainMenu>("MainMenu", t);
		Add<SignalView>(menu.chaptersButton);
		Add<SignalView>(menu.questsButton);
		menu.restrictor = EngineHost.Create<TouchRestrictor>("restrictor", menu.topMostNode.transform);
		menu.restrictor.high = EngineHost.Create<Highlighter>("high", menu.restrictor.transform);
		menu.restrictor.gameObject.SetActive(false); // the full-screen blocker is off until a tutorial step sets it
		menu.chests = EngineHost.Create<ChestsList>("chests", menu.transform);
		menu.chests.grid = EngineHost.Create<AbstractGrid>("grid", menu.chests.transform);
		menu.playerPanel = EngineHost.Create<PlayerLevel>("playerPanel", menu.transform);
		menu.playerPanel.gameObject.SetActive(false);
		menu.fadePanel = EngineHost.Create<FadePanel>("fadePanel", menu.topMostNode.transform);
		foreach (var cat in new[] { MenuCategory.Shop, MenuCategory.Cards, MenuCategory.Campaign, MenuCategory.Random, MenuCategory.Tournament })
		{
			var tab = EngineHost.Create<SideMenuToggle>(cat + "Tab", menu.bottomMenu.transform);
			tab.category = cat;
			tab.Interactible = true;
			Add<Toggle>(tab);
			Dialogues.Target(tab, cat.ToString());
		}

		// GameController.ui: the node holding the menu's screens and buttons, which a battle hides; the tutorial's dim,
		// touch restrictor and highlight nodes stay outside it.
		gc.ui = new GameObject("ui");
		gc.ui.transform.SetParent(menu.transform, false);
		foreach (var node in new Component[] { menu.parent.transform, menu.popupNode.transform, menu.bottomMenu.transform, menu.back, menu.settings,
			menu.chaptersButton, menu.questsButton, menu.chests, menu.playerPanel })
			node.transform.SetParent(gc.ui.transform, false);

		EngineHost.Create<NotificationWindow>("NotificationWindow", t);
		var dialogues = EngineHost.Create<DialogueController>("DialogueController", t);
		dialogues.bubbles = EngineHost.Create<BubbleController>("bubbles", dialogues.transform);
		Dialogues.Build(dialogues, menu);
		dialogues.stateData = new DialogueControllerStateData(); // Unity's serializer gave a [Serializable] field an instance; the online login waits on it before a body exists
		var card = EngineHost.Create<BattleCardView>("tutorialCard", dialogues.transform);
		card.gameObject.SetActive(false);
		Add<BattleCardViewLocator>(card).id = "tutorial_card";
		foreach (var side in new[] { DialogueViewParent.Left, DialogueViewParent.Right })
			EngineHost.Create<DialogueNodeLocator>(side + "Node", dialogues.transform).id = side.ToString();
		EngineHost.Create<PauseWindow>("PauseWindow", t).gameObject.SetActive(false);
		EngineHost.Create<SoundManager>("SoundManager", t);
		EngineHost.Create<InputController>("InputController", t);
		Bootstrap.FpsCounter(t);

		var windows = popups.windowsNode.transform;
		Popup<NeedUpdate>(windows, PopupType.NeedUpdate);
		Popup<LevelUpNotify>(windows, PopupType.LevelUp);
		Popup<DailyRewardView>(windows, PopupType.DailyReward);
		Popup<GiftRewardWindow>(windows, PopupType.GiftReward);
		Popup<CongratulationsWindow>(windows, PopupType.Congratulations);
		Popup<ChapterList>(windows, PopupType.Chapters);
		Popup<QuestMenu>(windows, PopupType.Quests);
		Popup<EnterNamePopup>(windows, PopupType.EnterName);
		Popup<SettingsPopup>(windows, PopupType.Settings);
		Inventory.Popups(windows);
		Economy.Popups(windows);
		Accounts.Popups(windows);
		MenuScreens.Popups(windows);

		foreach (var each in root.GetComponentsInChildren<MonoBehaviour>(true).OfType<IInitializer>())
			each.Initialize();
		root.SetActive(true);
		return root;
	}

	static T Add<T>(Component on) where T : Component
	{
		var c = on.gameObject.AddComponent<T>();
		EngineHost.Fill(c);
		return c;
	}

	static void Popup<T>(Transform parent, PopupType type) where T : PopupWindowBase
	{
		var window = EngineHost.Create<T>(type.ToString(), parent);
		window.type = type;
		window.gameObject.SetActive(false);
	}
}
