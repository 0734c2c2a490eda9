using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle jobs through the start: the first campaign level is played by clicking the hud's cards until the level is won, then the menu takes over.</summary>
[Collection("Game")]
public class BattleJobTests
{
	static PrimalBody Boot()
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N")));
		MainScene.Build();
		Program.Run(5f);
		return GameController.instance.primalBody;
	}

	/// <summary>Taps (the tutorial's dialogues wait on a touch) and clicks every card of the hand, as a player does, until the battle ends.</summary>
	static void PlayUntilFinished(InstanceController ic)
	{
		for (int i = 0; i < 120 && !ic.finished.value; i++)
		{
			Input.anyKey = true;
			Program.Run(0.1f);
			Input.anyKey = false;
			foreach (var card in MainHud.instance.abilityIconsNode.GetComponentsInChildren<BattleCardView>().Where(c => c.gameObject.activeInHierarchy).ToList())
			{
				card.button.onClick.Invoke();
				Program.Run(0.3f);
			}
		}
	}

	[Fact]
	public void FirstCampaignLevelIsWonByClickingCardsAndTheMenuRecordsIt()
	{
		var body = Boot();
		var gc = GameController.instance;
		for (int i = 0; i < 20 && gc.inBattle.value; i++)
			Program.Run(1f); // a battle the boot started on its own (a new player) is joined below as it is
		var marker = body.chapters[0].markers[0];
		var victories = body.victoryCount.value;
		if (!gc.inBattle.value)
			gc.GoInstance(marker);
		for (int i = 0; i < 30 && !body.instanceController.battleOngoing; i++)
			Program.Run(0.5f);
		var ic = body.instanceController;
		BattleResult result = null;
		ic.levelFinished.Listen(r => result = r);
		var quest = body.questController.GenerateBasicQuest("WinSwamp"); // a region's Win quest, handed out as InitQuests does
		body.questController.quests.Add(quest);

		PlayUntilFinished(ic);
		Assert.True(ic.finished.value);
		Assert.Contains(ic.replay.timedInput, t => t.action == InputType.ActivateAbility); // the clicks are in the replay

		// The result window (LevelRetry) closes with its button; EnterMenu brings the menu back.
		for (int i = 0; i < 20 && PopupController.inst.current.value != PopupType.Retry; i++)
			Program.Run(0.5f);
		Assert.Equal(PopupType.Retry, PopupController.inst.current.value);
		var retry = PopupController.inst.windows.OfType<LevelRetry>().First();
		for (int i = 0; i < 20 && PopupController.inst.current.value == PopupType.Retry; i++)
		{
			retry.complete.onClick.Invoke();
			Program.Run(0.5f);
		}
		for (int i = 0; i < 30 && gc.inBattle.value; i++)
		{
			Input.anyKey = true;
			Program.Run(0.5f);
			Input.anyKey = false;
		}

		Assert.NotNull(result);
		Assert.True(result.victory);
		Assert.False(gc.inBattle.value);
		Assert.Equal(victories + 1, body.victoryCount.value);
		Assert.Equal(MarkerProgress.Complete, marker.progress.value);
		Assert.Equal(1f, quest.subquests[0].progressCount.value); // the campaign win counts for its region's quest
		body.questController.quests.Remove(quest);
	}

	/// <summary>The start program in its own process (this process's scene is shared), on the given save folder.</summary>
	static string RunStart(string data, string commands)
	{
		var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\" --data \"" + data + "\"")
		{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		using (var process = Process.Start(start))
		{
			process.StandardInput.Write(commands);
			process.StandardInput.Close();
			var output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	/// <summary>A saved body past the first level (won, its dialogue over, the second level open): the start shows the menu, not the first battle.</summary>
	internal static JObject PastTheFirstLevel(JObject body)
	{
		body["chapters"][0]["markers"][0]["progress"]["value"] = (int)MarkerProgress.Complete;
		body["chapters"][0]["markers"][1]["progress"]["value"] = (int)MarkerProgress.Unlock;
		body["dialogueControllerStateData"]["active"]["value"] = false;
		return body;
	}

	/// <summary>A campaign marker's level keeps mode Any, the mode of the marker branch that rolls its chest: a win of
	/// TutorNode2, played by clicks from a save past the first level, puts its chest in a slot (the result window is left open); during the battle the menu is hidden.</summary>
	[Fact]
	public void CampaignWinBringsTheMarkersChestToASlot()
	{
		var data = Path.Combine(Path.GetTempPath(), "chest-" + Guid.NewGuid().ToString("N"));
		RunStart(data, "wait 3\nquit\n");
		var save = Path.Combine(data, "bearView.dat");
		File.WriteAllText(save, PastTheFirstLevel(JObject.Parse(File.ReadAllText(save))).ToString());

		var cards = string.Concat(Enumerable.Range(0, 20).Select(_ => "tap\nclick InstanceScene/MainHud/abilityIconsNode/BattleAbility(Clone)/button\n"
			+ "click InstanceScene/MainHud/abilityIconsNode/BattleAbility(Clone)#2/button\nclick InstanceScene/MainHud/abilityIconsNode/BattleAbility(Clone)#3/button\nwait 1\n"));
		var output = RunStart(data, "wait 5\nclick Test/MainMenu/ui/parent/Campaign/mapView/island(Clone)/Simple_level_prefab(Clone)#2/button\nwait 1\n"
			+ "click Test/PopupController/windowsNode/PreviewLevel/startButton\nwait 3\nlist\n" + cards + "quit\n");
		Assert.Contains("InstanceScene/MainHud/abilityIconsNode/", output);
		Assert.DoesNotContain("/bottomMenu/", output); // the battle hides the menu's tabs
		var body = JObject.Parse(File.ReadAllText(save));
		Assert.Contains(body["chestSlotStatus"], slot => slot["_chest"].Type == JTokenType.Object && (string)slot["_chest"]["id"] == "WoodChest");
	}
}
