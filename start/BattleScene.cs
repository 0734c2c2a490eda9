// The start's part of the battle scene "Instance" beyond Scenes.Wire's blanks: what its inspector held.
using System.Collections.Generic;
using System.Linq;
using TKGameCore;
using UnityEngine;
using UnityEngine.UI;

public static class BattleScene
{
	/// <summary>The battle's prefabs (the tutorial's "just press" hint over a forced card, hit texts, effect icons, ability lines...) and the monster art's bundle assets.</summary>
	public static void Register()
	{
		Prefabs.Prefab<LongPressDesc>("Prefabs/JustPressDesc");
		Prefabs.Prefab<RisingText>("Assets/Effects/HitText"); // the "damage" effect: numbers over a hit enemy
		Prefabs.Prefab<RisingText>("Prefabs/Effects/HitText").gameObject.AddComponent<Animator>(); // the status bar's texts
		Prefabs.Prefab<Text>("Assets/Effects/Resist");
		Prefabs.Prefab<ResourceViewAnimated>("Prefabs/UI/Resources/RetryWindowResources").particles.gameObject.AddComponent<ParticleSystemRenderer>(); // a reward line of the result window
		Prefabs.Prefab<EffectView>("Prefabs/UI/Effects/EnemyEffect"); // an effect icon of an enemy's status bar
		Prefabs.Prefab<MonsterAbilityDesc>("Prefabs/UI/MonsterAbilityDesc"); // an ability line of the monster info
		Monsters(GameDataLoader.getGameData());
	}

	/// <summary>The monster bundles (content/monsters/MODEL.asset) that can't be had: the placeholder of each model's descriptor gets what the editor's asset held, its base prefab the model, an EnemyNode with its Animator and a renderer; InstanceLoader.MakeMonsterPrefab builds the nodes from it.</summary>
	static void Monsters(GameData gd)
	{
		foreach (var model in gd.monsters.Select(m => m.forceModel.ToLower()).Distinct())
		{
			var prefab = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/content/monsters/" + model + ".asset").LoadAsset<EnemyDescriptor>("Assets/Monsters/" + model + ".asset").basePrefab;
			var node = prefab.AddComponent<EnemyNode>();
			node.animator = prefab.AddComponent<Animator>();
			EngineHost.Fill(node);
			prefab.AddComponent<MeshRenderer>();
		}
	}

	/// <summary>The monster info panel: its OK button is a tutorial target, a node per enemy position (0 center, 1 right, 2 left) where its abilities, statuses and title go, and the status bar it shows is an enemy status bar.</summary>
	public static void Info(MainHud hud)
	{
		var info = hud.monsterInfo;
		StatusBar(hud.enemyHpCutscene);
		info.monsterInfoOk.gameObject.AddComponent<TutorialTarget>(); // its Awake takes the button itself as the click
		info.abils.transform.SetParent(info.content.transform, false); // the ability lines are part of the panel that Hide turns off
		for (int i = 0; i < 3; i++)
		{
			info.abilityNodes.Add(Node("abilityNode" + i, info.transform));
			info.statusNodes.Add(Node("statusNode" + i, info.transform));
			info.titleNodes.Add(Node("titleNode" + i, info.transform));
		}
	}

	static RectTransform Node(string name, Transform parent)
	{
		var node = (RectTransform)new GameObject(name).transform;
		node.SetParent(parent, false);
		return node;
	}

	/// <summary>The hud and visuals point at main-scene singletons (LoadInstance hands them on too); left empty, Wire would make second copies whose Awake takes over the statics.</summary>
	public static void JoinMain(MainHud hud, VisualsManager visuals)
	{
		hud.touchRestrictor = MainMenu.inst.restrictor;
		hud.bubbleController = DialogueController.inst.bubbles;
		visuals.fadePanel = MainMenu.inst.fadePanel;
	}

	/// <summary>The visuals' parts: the bear's arms are animated models (ArmController reads its Animator in Awake); the effects and the drop spawner have a node per enemy slot.</summary>
	public static void Visuals(VisualsManager visuals)
	{
		visuals.leftArm.gameObject.AddComponent<Animator>();
		visuals.rightArm.gameObject.AddComponent<Animator>();
		// The effects' enemy slots in position order (0 center, 1 right, 2 left, as GetEnemySlot) and the enemy views.
		visuals.effectController.slots = new List<EnemySlotView> { visuals.centerEnemySlot, visuals.rightEnemySlot, visuals.leftEnemySlot };
		visuals.effectController.enemyNodes = visuals.enemyNodePool;
		var spawner = visuals.resSpawner;
		spawner.nodes = new Transform[3];
		spawner.uiNodes = new RectTransform[3];
		for (int i = 0; i < 3; i++)
		{
			spawner.nodes[i] = new GameObject("node" + i).transform;
			spawner.nodes[i].SetParent(spawner.transform, false);
			spawner.uiNodes[i] = (RectTransform)new GameObject("uiNode" + i).transform;
			spawner.uiNodes[i].SetParent(spawner.transform, false);
		}
	}

	/// <summary>An enemy status bar: its hp bar has an Animator (read in Awake) and its default/elite/boss bars.</summary>
	public static void StatusBar(EnemyStatusBar status)
	{
		status.hp.gameObject.AddComponent<Animator>();
		Scenes.Wire(status.hp, 1);
	}
}
