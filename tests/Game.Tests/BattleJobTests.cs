using System;
using System.IO;
using System.Linq;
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

		PlayUntilFinished(ic);
		Assert.True(ic.finished.value);
		Assert.Contains(ic.replay.timedInput, t => t.action == InputType.ActivateAbility); // job 10: the clicks are in the replay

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
	}
}
