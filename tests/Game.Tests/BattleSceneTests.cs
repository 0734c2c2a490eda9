using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The battle scene's wiring and the start's typed clicks: an enemy tapped shows its info; a click the tutorial's restrictor blocks is refused, and a handler's exception is logged.</summary>
[Collection("Game")]
public class BattleSceneTests
{
	[Fact]
	public void EnemyTappedShowsItsInfoUntilATouch()
	{
		var body = TutorialTests.Boot();
		var gc = GameController.instance;
		var ic = body.instanceController;
		if (!gc.inBattle.value)
			gc.GoInstance(body.chapters[0].markers[0]);
		// The battle's dialogues wait on touches; the info opens only once none is running.
		for (int i = 0; i < 40 && !(ic.battleOngoing && ic.enemies.aliveEnemies.Any() && !body.dialogueControllerStateData.active.value); i++)
			TutorialTests.Tap();
		var status = ((VisualsManager)ic.view).enemyStatusPool.First(s => s.gameObject.activeInHierarchy && s.enemy != null && !s.enemy.isDead);
		// Its model was built by InstanceLoader.MakeMonsterPrefab from the bundle's descriptor: SortAndAssignMaterials gave it its renderer's material.
		var model = (EnemyNode)ic.view.GetEnemyNode(status.enemy).enemyView;
		Assert.Same(model.GetComponentInChildren<Renderer>(true).material, model.material);

		Program.Click(Program.PathOf(status.tap.transform));
		Program.Run(1.5f);
		var info = MainHud.instance.monsterInfo;
		Assert.True(info.active.value);
		Assert.True(info.content.activeSelf);
		Assert.Contains(status.enemy.mi.name, info.name.text);

		TutorialTests.Tap();
		Program.Run(1f);
		Assert.False(info.active.value);
		Assert.False(info.content.activeSelf);
	}

	[Fact]
	public void ClickOffTheRestrictorsTargetIsRefusedAndAThrowingHandlerIsLogged()
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "battlescene-" + Guid.NewGuid().ToString("N")));
		MainScene.Build(); // no frames: a battle other tests left running goes on as it was
		var restrictor = MainMenu.inst.restrictor;
		var wasOn = restrictor.gameObject.activeSelf;
		var wasTarget = restrictor.target;
		var target = EngineHost.Create<Button>("target", MainMenu.inst.transform);
		var other = EngineHost.Create<Button>("other", MainMenu.inst.transform);
		int hits = 0;
		target.onClick.AddListener(() => hits++);
		other.onClick.AddListener(() => { hits += 10; throw new InvalidOperationException("a handler's fault"); });
		var console = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			MainMenu.TouchRestrict(true, target.gameObject, false);
			Program.Click(Program.PathOf(other.transform));
			Program.Click(Program.PathOf(target.transform));
			Assert.Equal(1, hits);
			Assert.Contains("refused (touch restrictor): " + Program.PathOf(other.transform), printed.ToString());

			MainMenu.TouchRestrictOff();
			Program.Click(Program.PathOf(other.transform));
			Assert.Equal(11, hits);
			Assert.Contains("a handler's fault", printed.ToString());
		}
		finally
		{
			Console.SetOut(console);
			restrictor.Set(wasOn, wasTarget, false);
			UnityEngine.Object.DestroyImmediate(target.gameObject);
			UnityEngine.Object.DestroyImmediate(other.gameObject);
		}
	}
}
