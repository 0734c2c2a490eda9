using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The guided first steps on the booted game: the first battle's dialogues advanced by taps and its
/// forced card, the menu tutorial's forced press, the name popup, the hidden FPS counter and what is
/// left of the developer tools.
/// </summary>
[Collection("Game")]
public class TutorialTests
{
	internal static PrimalBody Boot()
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "tutorial-" + Guid.NewGuid().ToString("N")));
		MainScene.Build();
		Program.Run(5f);
		return GameController.instance.primalBody;
	}

	/// <summary>A touch anywhere, as InputController reads it.</summary>
	internal static void Tap()
	{
		Input.anyKey = true;
		Program.Run(0.1f);
		Input.anyKey = false;
		Program.Run(0.4f);
	}

	static string Text(string id)
	{
		return LocalizationManager.instance.cutscenes.Find(c => c.ID == id).GetValue("Title");
	}

	/// <summary>Taps through the dialogues until done() holds, noting each new text the speech bubbles show.</summary>
	static List<string> TapThrough(Func<bool> done)
	{
		var seen = new List<string>();
		for (int i = 0; i < 30 && !done(); i++)
		{
			Program.Run(0.3f);
			foreach (var popup in DialogueController.inst.bubbles.GetComponentsInChildren<TutorialPopup>())
				if (popup.caption.text != "" && !seen.Contains(popup.caption.text))
					seen.Add(popup.caption.text);
			Tap();
		}
		Assert.True(done());
		return seen;
	}

	[Fact]
	public void FirstBattleTalksThenForcesACardThenMenuForcesThePress()
	{
		var body = Boot();
		var gc = GameController.instance;
		var ic = body.instanceController;
		var dialogue = body.dialogueControllerStateData;
		Assert.Equal("TutorNode1", ic.level.GetDesc().id);
		Assert.False(body.chapters[0].markers[0].beaten);

		// The stage's Start trigger plays the intro, then the card lesson; each line waits for a tap.
		var seen = TapThrough(() => ic.abilityController.forceUse.value != null && !dialogue.active.value);
		Assert.Equal(new[] { Text("intro.1"), Text("intro.2"), Text("Tutor1Start.1"), Text("Tutor1Start.2") }, seen.Take(4));

		// The lesson forces Claws: time stands still and another card is refused until Claws is used.
		var forced = ic.abilityController.forceUse.value;
		Assert.Equal("Claws", forced.card.id);
		var other = ic.abilityController.hand.First(c => c.id != "Claws");
		MainHud.instance.GetCardView(other).button.onClick.Invoke();
		Program.Run(1f);
		Assert.Same(forced, ic.abilityController.forceUse.value);
		MainHud.instance.GetCardView(forced.card).button.onClick.Invoke();
		Program.Run(2f);
		Assert.Null(ic.abilityController.forceUse.value);

		// The battle's later hints are tapped away; then the menu tutorial after the first victory
		// (TutorNode1's post-level cutscene) talks and forces a press on the Cards tab.
		Program.Run(4f);
		TapThrough(() => !dialogue.active.value);
		var cutscene = new PlayCutscene(body.chapters[0].markers[0].GetDesc().postLevelCutscene.name, false, true);
		gc.menuProducer.Execute(cutscene.ApplyCoro(gc));
		bool completed = false;
		cutscene.completed.Listen(() => completed = true);
		var tab = MainMenu.GetTutorialItem("Cards");
		seen = TapThrough(() => tab.rect.parent == MainMenu.inst.highlightNode.transform);
		Assert.Equal(new[] { Text("Tutor1End.1"), Text("Tutor1End.2") }, seen.Take(2));
		Program.Run(2f);
		Assert.False(completed);
		tab.toggleClick.isOn = !tab.toggleClick.isOn;
		Program.Run(2f);
		Assert.True(completed);
		Assert.Equal(MenuCategory.Cards, MainMenu.getCurrentState.value.category);
		Assert.False(dialogue.active.value);
	}

	[Fact]
	public void DialogueCutOffByARestartIsRestoredOnceInTheOpenMenu()
	{
		var body = Boot();
		var gc = GameController.instance;
		if (MainMenu.getCurrentState.value.category == MenuCategory.None)
		{
			MainMenu.LoadScreen(MenuCategory.Campaign);
			Program.Run(1f);
		}
		var state = body.dialogueControllerStateData;
		var cutscene = body.gameData.cutscenes.First(c => c.name == body.chapters[0].markers[0].GetDesc().postLevelCutscene.name);
		var was = MainMenu.getCurrentState.value;
		cutscene.restoreAfterRestart = true;
		state.currentDialogue = cutscene.name;
		state.active.value = true;
		try
		{
			// With a menu already open, the cutscene is queued at once, and only once.
			state.RestoreDialogue(body);
			Assert.Single(gc.commandQueue.OfType<PlayCutscene>());
			gc.commandQueue.RemoveAll(c => c is PlayCutscene || c is SwitchMenu);
			MainMenu.getCurrentState.value = new MenuState(MenuCategory.Shop);
			Assert.Empty(gc.commandQueue.OfType<PlayCutscene>());
		}
		finally
		{
			cutscene.restoreAfterRestart = false;
			state.active.value = false;
			gc.commandQueue.RemoveAll(c => c is PlayCutscene || c is SwitchMenu);
			MainMenu.getCurrentState.value = was;
		}
	}

	[Fact]
	public void NamePopupAfterTheFirstChampionWinTakesAValidName()
	{
		var body = Boot();
		var gc = GameController.instance;
		Assert.True(body.tutorialCustomTrigger.enterNameNeeded);

		// The first won Champion level queues the name popup for when the campaign menu is idle.
		var champion = body.chapters[0].markers.First(m => m.GetDesc().type == MarkerType.Champion);
		gc.afterLevelFinished.Send(new UniRx.Tuple<ILevelState, bool>(champion, true));
		var show = gc.commandQueue.OfType<DoThenGameBecameIdle>().Last();
		gc.commandQueue.Remove(show);
		if (MainMenu.getCurrentState.value.category != MenuCategory.Campaign)
		{
			MainMenu.LoadScreen(MenuCategory.Campaign);
			Program.Run(1f);
		}
		PopupController.CloseAll();
		gc.menuProducer.Execute(show.ApplyCoro(gc)); // as the menu's queue runs it (the queue waits out the shared game's battle)
		Program.Run(2f);
		Assert.Equal(PopupType.EnterName, PopupController.inst.current.value);
		Assert.False(body.tutorialCustomTrigger.enterNameNeeded);

		// Bad symbols and swear words are refused; a plain name is taken, kept in the body and saved.
		var popup = PopupController.inst.windows.OfType<EnterNamePopup>().First();
		popup.input.text = "Bear!";
		Assert.False(popup.yes.interactable);
		Assert.Equal(Localization.GetLocale("name_incorrect_symbols", LocalizationDataType.ui), popup.warning.text);
		popup.input.text = "Дурак";
		Assert.False(popup.yes.interactable);
		popup.input.text = "Медведь 1";
		Assert.True(popup.yes.interactable);
		popup.yes.onClick.Invoke();
		Program.Run(1f);
		Assert.Equal("Медведь 1", body.nick.value);
		Assert.NotEqual(PopupType.EnterName, PopupController.inst.current.value);
		EngineHost.SendApplicationQuit();
		Assert.Equal("Медведь 1", PrimalBody.stringToPrimalBody(File.ReadAllText(Path.Combine(Application.persistentDataPath, "bearView.dat"))).nick.value);
	}

	[Fact]
	public void TripleTapShowsAndHidesTheFpsCounter()
	{
		Boot();
		Assert.Equal(45, Application.targetFrameRate);
		Assert.Equal(0, QualitySettings.vSyncCount);
		var area = UnityEngine.Object.FindObjectsOfType<ActivateFPSCounter>().Single();
		var view = area.FPSCounterView;
		var shown = !view.isRelease;
		for (int i = 0; i < 3; i++)
			area.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		Program.Run(0.5f);
		Assert.Equal(!shown, view.gameObject.activeSelf);
		Assert.Equal(shown ? 1 : 0, PlayerPrefs.GetInt("FS_View", 1));
		if (!shown)
			Assert.NotEqual("", view.countText.text);

		// Two taps are not enough; a third within two seconds turns it back.
		area.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		area.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		Assert.Equal(!shown, view.gameObject.activeSelf);
		area.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		Assert.Equal(shown, view.gameObject.activeSelf);
	}

	[Fact]
	public void WhatIsLeftOfTheCheatPanelShowsTheBodysValues()
	{
		var body = Boot();
		// The developer panel is stripped to Show: the screen that holds it (Character) hides it on
		// enable; shown, it fills its two fields from the body.
		MainMenu.LoadScreen(MenuCategory.Character);
		Program.Run(1f);
		var screen = Assert.IsType<CharacterScript>(MainMenu.currentScreen);
		screen.cheats.Show(true);
		Assert.Equal(body.enemyHpMultiplier.value.ToString(), screen.cheats.enemyHP.text);
		Assert.Equal(body.level.value.ToString(), screen.cheats.playerLevel.text);
	}
}
