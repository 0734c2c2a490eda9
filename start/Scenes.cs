// The start's stand-in for the additive scenes the game loads by name (the menu screens and the battle "Instance").
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Screen<LocalMapView>(MenuCategory.Campaign);
		Screen<RandomMapView>(MenuCategory.Random);
		Screen<RandomMapDummy>(MenuCategory.RandomDummy);
		Screen<BuildView>(MenuCategory.Cards);
		Screen<CharacterScript>(MenuCategory.Character);
		Screen<TournamentMenu>(MenuCategory.Tournament);
		Economy.RegisterShop();
		EngineHost.RegisterScene("Instance", BuildInstance);
	}

	static void Screen<T>(MenuCategory category) where T : MenuScreen
	{
		EngineHost.RegisterScene(category.ToString(), () =>
		{
			var go = new GameObject(category.ToString());
			go.SetActive(false); // as a scene file: Awake and OnEnable run once the screen is wired
			var screen = go.AddComponent<T>();
			EngineHost.Fill(screen);
			screen.category = category;
			Wire(screen, 2);
			MenuScreens.Wire(screen);
			if (screen is BuildView)
				Inventory.Wire(screen as BuildView);
			screen.gameObject.SetActive(true);
		});
	}

	/// <summary>The battle scene: InstanceScene with its hud and visuals; the battle popups sit in the hud.</summary>
	static void BuildInstance()
	{
		var scene = EngineHost.Create<InstanceScene>("InstanceScene");
		scene.gameObject.SetActive(false);
		var hud = EngineHost.Create<MainHud>("MainHud", scene.transform);
		hud.gameObject.AddComponent<CanvasGroup>();
		var visuals = EngineHost.Create<VisualsManager>("Visuals", scene.transform);
		var cameraController = EngineHost.Create<CameraController>("CameraController", scene.transform);
		Wire(cameraController, 1);
		scene.mainHud = hud;
		scene.visuals = visuals;
		hud.battleView = visuals;
		hud.popups = new List<PopupWindowBase>
		{
			Popup<LevelRetry>(hud, PopupType.Retry),
			Popup<EventFightCompleteView>(hud, PopupType.EventFightComplete),
			Popup<ResurrectionView>(hud, PopupType.Resurrection),
		};
		visuals.dialogues = DialogueController.inst; // the dialogue layer lives in the main scene
		BattleScene.JoinMain(hud, visuals);
		Wire(hud, 2);
		Wire(visuals, 2);
		BattleScene.Info(hud);
		BattleScene.Visuals(visuals);
		EventScene.Hud(hud);
		hud.bearHp.hit.anim = hud.bearHp.hit.gameObject.AddComponent<Animator>();
		hud.manaMeter.divisor.gameObject.AddComponent<CanvasGroup>();
		hud.manaMeter.highlighter.gameObject.AddComponent<CanvasGroup>();
		var environment = EngineHost.Create<EnvironmentController>("EnvironmentController", scene.transform);
		environment.camera = cameraController; // the scene's one camera controller
		Wire(environment, 1);
		for (int i = 0; i < 3; i++)
		{
			var unit = EngineHost.Create<UnitView>("enemy" + i, visuals.enemies.transform);
			Wire(unit, 1);
			unit.shadowObject.AddComponent<MeshRenderer>();
			visuals.enemyNodePool.Add(unit);
			var status = EngineHost.Create<EnemyStatusBar>("enemyStatus" + i, hud.hudNode.transform);
			Wire(status, 1);
			BattleScene.StatusBar(status);
			visuals.enemyStatusPool.Add(status);
		}
		scene.gameObject.SetActive(true);
	}

	public static T Popup<T>(Component parent, PopupType type) where T : PopupWindowBase
	{
		var window = EngineHost.Create<T>(type.ToString(), parent.transform);
		window.type = type;
		Wire(window, 2);
		window.gameObject.SetActive(false);
		return window;
	}

	/// <summary>As a scene file does: each still-empty field of a game component type gets a child object named after the field; an empty list field gets an empty list.</summary>
	public static void Wire(Component c, int depth)
	{
		if (depth == 0)
			return;
		var game = typeof(GameData).Assembly;
		foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null)
				f.SetValue(c, Activator.CreateInstance(f.FieldType));
			if (f.FieldType.IsArray && f.GetValue(c) == null)
				f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			if (f.FieldType.Assembly != game || !typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract
				|| f.FieldType.IsGenericTypeDefinition || f.GetValue(c) != null)
				continue;
			var child = (Component)typeof(EngineHost).GetMethod("Create").MakeGenericMethod(f.FieldType)
				.Invoke(null, new object[] { f.Name, c.transform });
			f.SetValue(c, child);
			Wire(child, depth - 1);
		}
	}
}
