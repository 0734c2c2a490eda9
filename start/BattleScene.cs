// The start's part of the battle scene "Instance" beyond Scenes.Wire's blanks: what its inspector held.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class BattleScene
{
	/// <summary>The battle's prefabs: the tutorial's "just press" hint over a forced card.</summary>
	public static void Register()
	{
		Prefabs.Prefab<LongPressDesc>("Prefabs/JustPressDesc");
		Prefabs.Prefab<RisingText>("Assets/Effects/HitText"); // the "damage" effect: numbers over a hit enemy
		Prefabs.Prefab<RisingText>("Prefabs/Effects/HitText").gameObject.AddComponent<Animator>(); // the status bar's texts
		Prefabs.Prefab<Text>("Assets/Effects/Resist");
		Prefabs.Prefab<ResourceViewAnimated>("Prefabs/UI/Resources/RetryWindowResources").particles.gameObject.AddComponent<ParticleSystemRenderer>(); // a reward line of the result window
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
