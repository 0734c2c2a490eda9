using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Notifications;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The player's progression on the booted game: building a deck on the Cards screen, upgrading a
/// card from its info popup, levelling up, the notices scheduled on focus loss, and the analytics
/// events these write to the log.
/// </summary>
[Collection("Game")]
public class ProgressionTests
{
	static PrimalBody Boot()
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "progression-" + Guid.NewGuid().ToString("N")));
		MainScene.Build();
		Program.Run(5f);
		return GameController.instance.primalBody;
	}

	/// <summary>Collects what the game writes to the log while it runs.</summary>
	internal sealed class LogCapture : ILogHandler, IDisposable
	{
		readonly ILogHandler next = Debug.logger.logHandler;
		public readonly List<string> lines = new List<string>();
		public LogCapture() { Debug.logger.logHandler = this; }
		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			lines.Add(args.Length == 0 ? format : string.Format(format, args));
			next.LogFormat(logType, context, format, args);
		}
		public void LogException(Exception exception, Object context)
		{
			lines.Add("Exception: " + exception);
			next.LogException(exception, context);
		}
		public void Dispose() { Debug.logger.logHandler = next; }
	}

	[Fact]
	public void CardsScreenSetsSwapsAndSwitchesDecks()
	{
		var body = Boot();
		var deck = body.build[0].currBuild(CardType.Ability);
		var before = deck.Select(c => c.value).ToList();
		body.tutorialCustomTrigger.buildButtonsEnabled.value = true;
		if (body.availableCards.All(c => c.id != "Meteor"))
			body.AddToAvailableAndBuild(body.MaterializeCard("Meteor"));
		body.RemoveFromBuilds("Meteor", (int)CardType.Ability);
		body.selectedDeck.value = body.build[0];
		try
		{
			GameController.instance.ui.SetActive(true); // the menu, as EnterMenu shows it (the shared game's first battle hid it)
			MainMenu.LoadScreen(MenuCategory.Cards);
			Program.Run(1f);
			var screen = EngineHost.PathOf(BuildView.instance.transform);
			var first = deck[0].value;

			// A card dragged from the table onto slot 5 goes into the deck there.
			Program.Drag(screen + "/tableView/AbilityCardView(Clone)", screen + "/abilitySlot5/click");
			Program.Run(0.5f);
			Assert.Equal("Meteor", deck[5].value.id);
			body.FlushBuildIds(); // as the save writes it
			Assert.Equal("Meteor", body.buildIds[0][0][5]);

			// A slot dragged onto another swaps the two cards.
			Program.Drag(screen + "/abilitySlot0", screen + "/abilitySlot5");
			Program.Run(0.5f);
			Assert.Equal("Meteor", deck[0].value.id);
			Assert.Same(first, deck[5].value);

			// The second deck button selects the second deck.
			BuildView.instance.buildButtons[1].button.onClick.Invoke();
			Program.Run(0.2f);
			Assert.Equal(1, body.selectedDeckIndex);
			Assert.Same(body.build[1], body.selectedDeck.value);
		}
		finally
		{
			body.selectedDeck.value = body.build[0];
			for (int i = 0; i < deck.Count; i++)
				deck[i].value = before[i];
			BuildView.instance?.Show(false);
		}
	}

	[Fact]
	public void UpgradeFromCardInfoPaysAndLevelsTheCard()
	{
		var body = Boot();
		var card = body.availableCards.First(c => c.type == CardType.Ability);
		var state = card.state;
		var key = card.resType.ToString() + card.color;
		var level = state.level.value;
		var resource = body.upgradeResources[key];
		var had = resource.value;
		var id = body.id;
		state.duplicates.value = state.duplicatesNeededToUpgrade.value;
		resource.value = 0;
		try
		{
			// Short of the resource, the upgrade button opens the offer for the missing part.
			var window = (CardInfoWindow)PopupController.Show<CardContainerBase>(PopupType.InfoWindow, card);
			Program.Run(0.2f);
			window.upgradeButton.onClick.Invoke();
			Program.Run(0.2f);
			Assert.Equal(level, state.level.value);
			Assert.Equal(PopupType.NotEnoughRes, PopupController.inst.current.value);
			PopupController.CloseAll();
			Program.Run(0.5f);

			// With enough, it pays the price, raises the level and logs the analytics events.
			resource.value = state.resourceNeededToUpgrade.value.count + 7;
			body.id = body.id ?? "progression-test"; // a body copied from the server has its id; the analytics tag no event without one
			using (var log = new LogCapture())
			{
				window = (CardInfoWindow)PopupController.Show<CardContainerBase>(PopupType.InfoWindow, card);
				Program.Run(0.2f);
				window.upgradeButton.onClick.Invoke();
				Program.Run(0.2f);
				Assert.Equal(level + 1, state.level.value);
				Assert.Equal(7, resource.value);
				Assert.Contains(log.lines, l => l.StartsWith("[Localytics] event Cards") && l.Contains("card level: " + (level + 1)));
				Assert.Contains(log.lines, l => l.StartsWith("[Localytics] event Resources"));
				Assert.DoesNotContain(log.lines, l => l.StartsWith("Exception"));
			}
		}
		finally
		{
			PopupController.CloseAll();
			state.level.value = level;
			resource.value = had;
			body.id = id;
		}
	}

	[Fact]
	public void ExperienceLevelsUpAndThePopupGivesGemsOnce()
	{
		var body = Boot();
		var gc = GameController.instance;
		var level = body.level.value;
		var xp = body.experience.value;
		var acorns = body.acorn.value;
		var gemLevel = body.lastLevelWithGem;
		var id = body.id;
		body.id = body.id ?? "progression-test"; // as in a body copied from the server
		try
		{
			using (var log = new LogCapture())
			{
				// Experience for the next level raises the level and max hp, and queues the popup.
				body.experience.value += GameData.instance.expLvls[level - 1];
				Assert.Equal(level + 1, body.level.value);
				Assert.Equal(body.CalculateMaxHp(level + 1), body.maxHp.value);
				Assert.Contains(log.lines, l => l.StartsWith("[Localytics] event LevelUp"));
				Program.Run(0.5f);
				Assert.True(gc.commandQueue.OfType<ShowLevelUp>().Any() || PopupController.inst.current.value == PopupType.LevelUp);
			}

			// A second level before the popups are confirmed: each popup's OK pays levelUpReward gems once for its level.
			body.experience.value += GameData.instance.expLvls[level];
			Assert.Equal(level + 2, body.level.value);
			foreach (var shown in new[] { level + 1, level + 2, level + 2 })
			{
				var window = (LevelUpNotify)PopupController.Show(PopupType.LevelUp, new UniRx.Tuple<int, int>(shown, 1));
				Program.Run(0.2f);
				window.OnPointerClick(null);
				Program.Run(0.2f);
				window.OnPointerClick(null);
				Program.Run(0.5f);
				window.ok.onClick.Invoke();
				Program.Run(0.2f);
				Assert.NotEqual(PopupType.LevelUp, PopupController.inst.current.value);
			}
			Assert.Equal(acorns + 2 * GameData.instance.battleDesign.levelUpReward, body.acorn.value);
			Assert.Equal(level + 2, body.lastLevelWithGem);
		}
		finally
		{
			PopupController.CloseAll();
			body.level.value = level;
			body.experience.value = xp;
			body.acorn.value = acorns;
			body.lastLevelWithGem = gemLevel;
			body.id = id;
			gc.commandQueue.RemoveAll(c => c is ShowLevelUp);
			Program.Run(0.5f);
		}
	}

	[Fact]
	public void FocusLossSchedulesChestNoticesAndFocusCancelsThem()
	{
		var body = Boot();
		var slot = body.chestSlotStatus.First(s => s.chest == null);
		var chest = GameData.instance.chests.First(c => body.chestController.GetOpenTimeMinutes(c) > 0).Materialize();
		slot.chest = chest;
		chest.Activate(body);
		try
		{
			var left = chest.activateDate.value - body.GetNow();
			EngineHost.SendApplicationFocus(false);
			var ready = LocalizationManager.instance.push.First(p => p.ID == "chest_ready");
			var notice = DeviceNotifications.pending.Single(n => n.title == ready.GetValue("Title"));
			Assert.Equal(ready.GetValue("Description"), notice.text);
			Assert.InRange(notice.delay, left - TimeSpan.FromMinutes(1), left);

			EngineHost.SendApplicationFocus(true);
			Assert.Empty(DeviceNotifications.pending);
		}
		finally
		{
			slot.chest = null;
		}
	}
}
