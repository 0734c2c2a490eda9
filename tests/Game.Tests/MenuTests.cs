/*
 * Each test boots a fresh game into its own temporary save folder, then drives the menu through
 * MainMenu.LoadScreen, popup windows and button clicks, with Program.Run advancing game time after
 * each step so coroutines and queued popups can finish. GameController, MainMenu and
 * PopupController are static singletons shared by every test, so each test starts by calling Boot
 * and then reads the new body from GameController.instance. The random-map tests first call
 * UnlockRandomMap, which marks the first two chapters complete, before they touch slots, effects,
 * pets or event slots.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu jobs through the booted game's own screens and popups: the campaign map and the chapter
/// list, the random map (slots, a win refilling it, a reload skipped for acorns, a pet sent on an
/// adventure), the event slots and the tournament registration.
/// </summary>
[Collection("Game")]
public class MenuTests
{
	static PrimalBody Boot()
	{
		// A new GUID in the folder name gives every test a separate save, so progress from one
		// test never carries into the next.
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid().ToString("N")));
		MainScene.Build();
		// Five seconds of game time let the boot sequence finish; CloseAll then clears any popups
		// queued at startup before the test reads the body.
		Program.Run(5f);
		PopupController.CloseAll();
		return GameController.instance.primalBody;
	}

	/// <summary>Loads a screen as its tab's SwitchMenu does, with the menu shown as EnterMenu shows it (the shared game's first battle hid it).</summary>
	static T Open<T>(MenuCategory category) where T : MenuScreen
	{
		// Without this, the assertion below that the screen is activeInHierarchy would fail,
		// because a hidden parent leaves the screen inactive.
		GameController.instance.ui.SetActive(true);
		MainMenu.LoadScreen(category);
		Program.Run(1f);
		Assert.Equal(category, MainMenu.getCurrentState.value.category);
		Assert.True(MainMenu.currentScreen.gameObject.activeInHierarchy);
		return (T) MainMenu.currentScreen;
	}

	static void Click(Button button)
	{
		button.onClick.Invoke();
		// A short run lets the click's handlers and any popup they open settle before the caller
		// asserts.
		Program.Run(0.3f);
	}

	/// <summary>Chapters 1 and 2 beaten: the random map unlocks (the Random tab leaves its dummy).</summary>
	static RandomMapController UnlockRandomMap(PrimalBody body)
	{
		// Only the first two chapters are completed; the assertions check that this alone sets
		// chapter 2's completed flag and enables the random map controller.
		foreach (var marker in body.chapters.Take(2).SelectMany(c => c.markers))
			marker.progress.value = MarkerProgress.Complete;
		Assert.True(body.chapters[1].completed.value);
		Assert.True(body.randomMapController.enabled);
		return body.randomMapController;
	}

	[Fact]
	public void CampaignMapShowsTheChapterAndTheChapterListSwitchesIt()
	{
		var body = Boot();
		var map = Open<LocalMapView>(MenuCategory.Campaign);
		// The map shows the chapter whose id the menu last selected, and each marker view must
		// hold the very same state object (a reference check, not a copy).
		var shown = body.GetChapter(MainMenu.inst.lastSelectedChapter.value);
		foreach (var marker in shown.markers)
			Assert.Same(marker, map.mapView.FindMarker(marker.id).state);

		PopupController.Show<string>(PopupType.Chapters, Guid.NewGuid().ToString(), true);
		Program.Run(0.5f);
		Assert.Equal(PopupType.Chapters, PopupController.inst.current.value);
		var list = PopupController.inst.windows.OfType<ChapterList>().First();
		var other = body.chapters.First(c => c != shown);
		// The cell is picked by the chapter's index in body.chapters, which relies on the table
		// listing its cells in that same order.
		var cell = list.chaptersTable.GetComponentsInChildren<ChapterCell>().ElementAt(body.chapters.IndexOf(other));
		Click(cell.button);
		Assert.Equal(other.id, MainMenu.inst.lastSelectedChapter.value);
		Assert.Same(other.markers[0], map.mapView.FindMarker(other.markers[0].id).state);

		Click(list.close);
		Program.Run(0.5f);
		Assert.False(list.gameObject.activeSelf);
	}

	[Fact]
	public void RandomMapShowsItsSlotsAndAWinRefillsIt()
	{
		var body = Boot();
		var random = UnlockRandomMap(body);
		// The tutorial flag is set before Refresh; as in the event-slot test below, such flags
		// decide which slots Refresh creates.
		body.tutorialCustomTrigger.randomExploreAfterFight = true;
		random.Refresh();
		var slots = random.levelSlots.OfType<RandomLevelSlot>().ToList();
		Assert.True(slots.Count >= Utils.ValueByLevel(GameData.instance.battleDesign.RandomMapTotal, body.level.value));
		// Within one colour there may be at most three slots, each with its own difficulty: three
		// red slots need three distinct difficulty values.
		foreach (var color in slots.GroupBy(s => s.collor))
		{
			Assert.True(color.Count() <= 3);
			Assert.Equal(color.Count(), color.Select(s => s.difficulty).Distinct().Count());
		}

		var view = Open<RandomMapView>(MenuCategory.Random);
		// Only non-null, non-temporary markers count, and there must be exactly one for each
		// active slot.
		Assert.Equal(random.levelSlots.Count(s => s.isActivate.value), view.Markers.Count(m => m != null && !m.temp));

		// A free slot opens the fight preview.
		var pet = body.availablePassives.OfType<PassiveContainer>().First(p => slots.Any(s => s.collor == p.color && !s.isReloading.value));
		var slot = slots.First(s => !s.isReloading.value && s.collor == pet.color);
		// Moving the reload date a minute into the past makes sure the slot's reload is already
		// over when its marker is clicked.
		slot.reloadDate.value = body.GetNow().AddMinutes(-1);
		pet.unlocked = true;
		pet.state.level.value = slot.level;
		Click(view.GetMarker(slot).startLevel);
		Assert.Equal(PopupType.PreviewLevel, PopupController.inst.current.value);
		var preview = PopupController.inst.windows.OfType<FightPreviewView>().First();
		Click(preview.sendPetButton);
		Click(preview.petTable.GetComponentsInChildren<FightPreviewPetCard>().First(c => c.gameObject.activeInHierarchy).button); // a pet is picked
		Assert.Equal(pet, preview.pcChoosen.view.cardInfo);
		PopupController.CloseAll();

		// A win removes the slot and refills the map.
		random.battleResult.Send(new BattleResult { victory = true, level = slot.GetInfo() });
		Assert.DoesNotContain(slot, random.levelSlots);
		Assert.Equal(slots.Count, random.levelSlots.OfType<RandomLevelSlot>().Count());
	}

	[Fact]
	public void ReloadingSlotIsSkippedForAcorns()
	{
		var body = Boot();
		var random = UnlockRandomMap(body);
		body.tutorialCustomTrigger.randomExploreTutorial.value = true;
		var slot = random.levelSlots.First();
		slot.ReloadTime(true);
		Assert.True(slot.reloadDate.value > body.GetNow());

		var view = Open<RandomMapView>(MenuCategory.Random);
		Click(view.GetMarker(slot).startLevel);
		Assert.Equal(PopupType.SkipRandomMarker, PopupController.inst.current.value);
		PopupController.CloseAll();

		// Too few acorns: no skip, and the game's clock is not left pinned.
		body.acorn.value = 0;
		Assert.False(random.TrySkipLevelReload(slot));
		Assert.Null(body.overrideNow);

		body.acorn.value = 1000;
		var cost = slot.GetSkipCostByTime(true);
		Assert.True(cost > 0);
		Assert.True(random.TrySkipLevelReload(slot));
		// The skip cost depends on the time left, and the clock moves between computing it and
		// skipping, so one acorn of drift either way is allowed.
		Assert.InRange(body.acorn.value, 1000 - cost - 1, 1000 - cost + 1);
		Assert.True(slot.reloadDate.value <= body.GetNow());
	}

	[Fact]
	public void IslandEffectsReloadToANewEffectPerColour()
	{
		var body = Boot();
		var random = UnlockRandomMap(body);
		random.ReloadAllEffects();
		// ToDictionary copies the effect ids, so the snapshot keeps the old values after the
		// reload replaces them.
		var before = random.activeEffectsIds.ToDictionary(p => p.Key, p => p.Value);
		// Setting the reload date in the past makes CheckRandomMapReloadEffects reload; every slot
		// must then carry only its colour's new effect, and the next reload date must lie in the
		// future.
		random.reloadEffectsDate.value = body.GetNow().AddMinutes(-1);
		random.CheckRandomMapReloadEffects();
		foreach (var slot in random.levelSlots)
		{
			Assert.NotEqual(before[slot.collor], random.activeEffectsIds[slot.collor]);
			Assert.Equal(new[] { random.activeEffectsIds[slot.collor] }, slot.effects);
		}
		Assert.True(random.reloadEffectsDate.value > body.GetNow());
	}

	[Fact]
	public void PetSentOnAnAdventureComesBackWithAReward()
	{
		var body = Boot();
		var random = UnlockRandomMap(body);
		body.tutorialCustomTrigger.petInBattleTutorial.value = true;
		var pet = body.availablePassives.OfType<PassiveContainer>().First();
		pet.battleState.value = PetBattleState.Free;
		var slot = random.levelSlots.OfType<RandomLevelSlot>().First();
		// The slot is moved to the pet's colour before sending, so the pet and the slot match.
		random.PlaceSlotToColor(slot, pet.color);
		slot.reloadDate.value = body.GetNow().AddMinutes(-1);

		// The preview's "send" hands the chosen pet to the controller (the pet card pick is not wired yet).
		random.SendPetToBattle(slot, body, pet.id);
		Assert.True(slot.petInBattle.value);
		Assert.Equal(pet.id, slot.petId.value);
		Assert.Equal(PetBattleState.Battle, pet.battleState.value);

		// When the adventure time is over, the pet rests and the slot holds its reward.
		slot.petBattleEnd.value = body.GetNow().AddSeconds(-1);
		// After the end time has passed, running game time lets the controller notice it, return
		// the pet to rest and fill the slot's reward.
		Program.Run(2.5f);
		Assert.False(slot.petInBattle.value);
		Assert.True(slot.haveReward.value);
		Assert.NotNull(slot.resources);
		Assert.Equal(GameData.instance.battleDesign.RandomMap2, slot.chest.id);
		Assert.Equal(PetBattleState.Rest, pet.battleState.value);
	}

	[Fact]
	public void EventSlotsAppearAfterTheirTutorialsAndReloadAfterAWin()
	{
		var body = Boot();
		var random = UnlockRandomMap(body);
		var t = body.tutorialCustomTrigger;
		// All four tutorial flags are set so that Refresh creates all three event slots, in the
		// order Dungeon, ChampionArena, RandomDeck.
		t.randomExploreAfterFight = t.dungeonTutorial = t.championArenaTutorial = t.randomDeckTutorial = true;
		random.Refresh();
		var events = random.levelSlots.OfType<EventSlot>().ToList();
		Assert.Equal(new[] { typeof(DungeonSlot), typeof(ChampionArenaSlot), typeof(RandomDeckSlot) }, events.Select(e => e.GetType()));
		foreach (var e in events)
			Assert.True(random.levelSlots.OfType<EventSlot>().Count(o => o.collor == e.collor) <= 2);

		var view = Open<RandomMapView>(MenuCategory.Random);
		var dungeon = events[0];
		// Both dates are put in the past; ActivateEventSlot must then move activeDate forward
		// again.
		dungeon.reloadDate.value = dungeon.activeDate.value = body.GetNow().AddMinutes(-1);
		dungeon.ActivateEventSlot();
		Assert.True(dungeon.activeDate.value > body.GetNow());
		Assert.NotNull(view.GetMarker(dungeon));
		Click(view.GetMarker(dungeon).startLevel); // the event's preview
		Assert.Equal(PopupType.EventFightPreview, PopupController.inst.current.value);
		PopupController.CloseAll();

		// A win reloads the event slot: it is shown anew and waits out its reload time.
		random.battleResult.Send(new BattleResult { victory = true, level = dungeon.GetInfo() });
		Assert.Contains(dungeon, random.levelSlots);
		Assert.True(dungeon.isNew.value);
		Assert.True(dungeon.reloadDate.value > body.GetNow());
	}

	[Fact]
	public void TournamentTabShowsItsScreenAndRegistrationOpensInThePause()
	{
		var body = Boot();
		var menu = Open<TournamentMenu>(MenuCategory.Tournament);
		Assert.Equal(Localization.GetLocale("commingSoon"), menu.lockText.text);

		// A local game-data object with dates relative to now: the registration pause spans the
		// present, and the tournament starts when the pause ends.
		var dynamic = new DynamicGameData();
		dynamic.Init();
		var now = DateTime.Now;
		dynamic.tournament.value.startPauseDate = now.AddHours(-1);
		dynamic.tournament.value.endPauseDate = now.AddHours(1);
		dynamic.tournament.value.startTournamentDate = now.AddHours(1);
		dynamic.tournament.value.endTournamentDate = now.AddHours(2);
		dynamic.tournament.value.positiveMods = new System.Collections.Generic.List<string> { "good" };
		body.tournament.date = DateTime.MinValue;
		Assert.Equal(RegStatus.readySubscribing, body.tournament.TournamentRegistrStatus(dynamic, body));
		// Registration during the pause succeeds once and sets GoodModifId from the first positive
		// mod; a second attempt returns false.
		Assert.True(body.tournament.registrationForTournament(body));
		Assert.Equal(RegStatus.subscribed, body.tournament.TournamentRegistrStatus(dynamic, body));
		Assert.Equal("good", body.tournament.GoodModifId);
		Assert.False(body.tournament.registrationForTournament(body));
		// For a subscribed player, TournamentOtherPouse returns the current pause's end date.
		Assert.Equal(dynamic.tournament.value.endPauseDate, body.tournament.TournamentOtherPouse(dynamic, body));
	}
}
