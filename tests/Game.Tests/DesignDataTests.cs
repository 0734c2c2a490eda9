using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The design data's rules that broke a fight, through the game's own battle code on a new player
/// body (set up by BattleTests.NewBody, with the no-graphics visuals): the cutscenes the code plays by
/// name, a monster's regeneration, the kill-count decrease of rewards, a card's damage per level,
/// the event levels' heal effects, the Meteor's lava pool, two enemies casting at once; and, on the
/// booted game, the Random-Deck draft of a chapter-2 player, and the revive popup (its text, the free and the paid
/// revive, the crystal pack offered short of crystals).
/// </summary>
[Collection("Game")]
public class DesignDataTests : IClassFixture<DesignDataTests.Booted>
{
	static PrimalBody body;

	public class Booted
	{
		public Booted()
		{
			body = BattleTests.NewBody("design-");
			body.tutorialCustomTrigger = new TutorialCustomTrigger(); // as the body's WakeUp makes it, for a player past the battle hints
			foreach (var hint in new[] { "SiegeDlg", "FirstDamageTaken", "SecondDamageTaken", "FirstHeal", "PlantEvolve", "InvulnerabilityExplain" })
				body.tutorialCustomTrigger.tutorials[hint] = true;
			(body.instanceController as IOrganism).Arise(body, body);
		}
	}

	static InstanceController Arena()
	{
		var ic = body.instanceController;
		ic.view = new DummyVisualsManager(ic);
		ic.battleOngoing = true;
		ic.enemies.Clear(true);
		ic.commandsQueue.Clear();
		ic.level = body.chapters[0].markers[1];
		ic.levelSteps = new LevelSteps { source = ic.level.GetDesc(), gameMode = GameMode.Any };
		ic.collectedRewards = new RewardPack();
		ic.killCount = 0;
		return ic;
	}

	static Unit Spawn(InstanceController ic, string id, int slot = 0)
	{
		var mi = GameData.GetMonster(id).Copy();
		mi.level = 1;
		mi.drop = null;
		return ic.enemies.Spawn(mi, slot);
	}

	static void Run(InstanceController ic, BattleAction action)
	{
		var process = ic.ExecuteAction(action);
		for (var i = 0; i < 200 && !process.finished; i++)
			process.Tick(0.1);
		Assert.True(process.finished);
	}

	[Fact]
	public void CardTappedWithoutManaPlaysTheNotEnoughManaCutscene()
	{
		var ic = Arena();
		Spawn(ic, "Frog1");
		body.manaTutorialShown = false;
		body.dialogueControllerStateData.currentDialogue = null;

		Run(ic, new Actions.NotEnoughMana());
		Assert.Equal("NotEnoughMana", body.dialogueControllerStateData.currentDialogue);
		Assert.True(body.manaTutorialShown);
	}

	[Fact]
	public void ToadRegeneratesALittleEveryTwoSeconds()
	{
		var ic = Arena();
		var toad = Spawn(ic, "Toad1");
		ic.ApplyHit(new HitInfo { damage = 30 }, toad);
		var hurt = toad.hp.value;

		ic.PushTime(4.1f);
		Assert.InRange(toad.hp.value - hurt, 1f, 10f);
	}

	[Fact]
	public void KillOfAMarkerWonThriceStillPaysItsDecreasedReward()
	{
		var ic = Arena();
		ic.level.killCount = new List<int> { 3 };
		var frog = Spawn(ic, "Frog1");
		frog.mi.drop = new RewardPack();
		frog.mi.drop.items.Add(new RewardExperience { count = 10, isRolled = true });

		ic.ApplyHit(new HitInfo { damage = 1000 }, frog);
		var experience = body.experience.value;
		Run(ic, ic.commandsQueue.OfType<Actions.EnemyDeath>().First(d => d.subject == frog));
		var paid = ic.collectedRewards.items.OfType<RewardExperience>().Single();
		Assert.Equal(GameData.bd.KilledMonsterExpDecrease[2], paid.specificMultiplier, 3);
		Assert.Equal(experience + paid.count, body.experience.value);
	}

	[Fact]
	public void CardOfLevelThreeHitsHarderThanAtLevelOne()
	{
		var ic = Arena();
		var frog = Spawn(ic, "Frog1");
		var card = (AbilityContainer)body.MaterializeCard(Utils.Clone(GameData.instance.abilityPrototypes.First(a => a.id == "Slash")));
		card.state.level.value = 3;
		ic.abilityController.ProvideBuildAndDraw(null, new BuildProvider(new List<AbilityContainer> { card }, 1));
		var slash = (DamageAbility)ic.abilityController.hand.Single();

		var hp = frog.hp.value;
		ic.ApplyHit(slash.Hit(), frog);
		Assert.InRange(hp - frog.hp.value, 15f * 1.2f, 15f * 1.25f); // 1.1 a level: 15 x 1.21
	}

	[Fact]
	public void EventLevelEntersWithItsHealAndIslandEffects()
	{
		var ic = Arena();
		body.selectedDeck.value = body.build[0];
		body.InitChests();
		var dungeon = new DungeonSlot(CollorType.Red);
		(dungeon as IOrganism).Arise(body.randomMapController, body);
		dungeon.ReplaceEffect("redModManaIncrease");
		body.tutorialCustomTrigger.randomEffectTutorial.value = false;

		ic.Fight(dungeon);
		Assert.Contains(ic.effects, e => e.id == "HealAfterPackDungeon");
		Assert.Contains(ic.effects, e => e.id == "redModManaIncrease");
		ic.actionDone.Send(new Actions.EndUnitSpawn(false)); // as Step tells of the wave's spawn done
		var claws = (AbilityContainer)body.MaterializeCard(Utils.Clone(GameData.instance.abilityPrototypes.First(a => a.id == "Claws")));
		ic.abilityController.ProvideBuildAndDraw(null, new BuildProvider(new List<AbilityContainer> { claws }, 1));
		Assert.True(body.tutorialCustomTrigger.randomEffectTutorial.value); // the red card in hand queued the island effect's cutscene
	}

	[Fact]
	public void MeteorLeavesABurningPoolAndASecondFrogBitesWhileTheFirstCasts()
	{
		var ic = Arena();
		var first = Spawn(ic, "Frog1", 0);
		var meteor = (AbilityContainer)body.MaterializeCard(Utils.Clone(GameData.instance.abilityPrototypes.First(a => a.id == "Meteor")));
		ic.abilityController.ProvideBuildAndDraw(null, new BuildProvider(new List<AbilityContainer> { meteor }, 1));
		ic.player.mana.value = 10;
		ic.player.health.value = ic.player.maxHp.value;
		ic.combatOngoing.value = true;
		ic.enemies.enemyTurnController.Bind(); // as the wave's start runs its enemies

		Run(ic, new Actions.ActivateAbility(meteor.implementation.numericId));
		Assert.Contains(ic.effects, e => e is SlotDot);
		var hit = first.hp.value;
		var health = ic.player.health.value;
		Unit second = null;
		var casts = 0;
		for (var i = 0; i < 200; i++)
		{
			ic.Step();
			if (second == null && first.castingAbility.value != null)
			{
				second = Spawn(ic, "Frog1", 1); // it rolls its bite while the first one casts,
				second.abilities.First().priorityFirstUsage = 1f; // with the first-use priority an ability's condition gives
			}
			casts = Math.Max(casts, ic.enemies.aliveEnemies.Count(u => u.castingAbility.value != null));
		}
		Assert.True(first.hp.value < hit); // the pool burns whoever stands in the slot
		Assert.Equal(2, casts);
		Assert.True(health - ic.player.health.value >= 20);
	}

	/// <summary>
	/// On the booted game: the Random-Deck draft of a player who has begun chapter 2 with the starting cards only (the
	/// chapter lists the rest as available) deals its ten pairs, pets on two of the rounds, the first card clicked each
	/// round, and hands the battle eight cards and two pets.
	/// </summary>
	[Fact]
	public void RandomDeckDraftDealsEightCardsAndTwoPetsToAChapterTwoPlayer()
	{
		var pb = TutorialTests.Boot();
		var ic = new InstanceController(); // a battle of its own beside the shared game's, on its hud
		(ic as IOrganism).Arise(pb, pb);
		ic.view = new DummyVisualsManager(ic);
		pb.chapters[1].markers[0].attemptCount = 1;
		Assert.Equal(1, pb.currentChapter.value);
		var slot = new RandomDeckSlot(CollorType.Purple);
		(slot as IOrganism).Arise(pb.randomMapController, pb);
		ic.level = slot;
		var intro = pb.tutorialCustomTrigger.randomDeckTutorialInFight;
		pb.tutorialCustomTrigger.randomDeckTutorialInFight = true; // its intro cutscene seen
		var window = MainHud.instance.cardSelectionWindow;
		var ui = MainHud.instance.uiVisible.value;

		var draft = ic.ExecuteAction(new Actions.ShowCardSelectionWindow(null, ic.replay));
		for (var i = 0; i < 100 && !draft.finished; i++)
		{
			draft.Tick(0.1);
			Program.Run(0.1f);
			var card = window.abilityCardsView[0].gameObject.activeSelf ? (CardView)window.abilityCardsView[0] : window.petCardsView[0];
			(ic.replay.randomDeck.Count < 10 ? card.button : window.startButton).onClick.Invoke();
		}
		Assert.Equal(10, ic.replay.randomDeck.Distinct().Count());
		Assert.True(draft.finished);
		Assert.Equal(2, ic.passivesController.activePassives.Count);

		pb.chapters[1].markers[0].attemptCount = 0;
		pb.tutorialCustomTrigger.randomDeckTutorialInFight = intro;
		MainHud.instance.ShowUI(ui);
	}

	/// <summary>On the booted game: the revive popup as the battle opens it after a death, run on the menu's executer.</summary>
	[Fact]
	public void ReviveIsFreeFirstThenPaidThenShortOfCrystalsOffersThePackUnpaid()
	{
		var pb = TutorialTests.Boot();
		var gc = GameController.instance;
		var ic = pb.instanceController;
		var trigger = pb.tutorialCustomTrigger.wannaRessurrectTutorial;
		var tutorialSeen = trigger.value;
		var crystals = pb.acorn.value;
		var popups = PopupController.inst;
		var revive = popups.windows.OfType<ResurrectionView>().First();
		var half = ic.player.maxHp.value * ic.player.startingHealthMultiplier.value * GameData.bd.resurrectionPercent;

		void Offer()
		{
			ic.player.notFirstDeadInBattle.value = false;
			ic.player.health.value = 10;
			gc.menuProducer.Execute(new Actions.ShowWannaResurrection().ApplyCoro(ic));
			Program.Run(0.5f);
			Assert.Equal(PopupType.Resurrection, popups.current.value);
		}

		// The first revive is free; the popup's text is the one the code formats.
		trigger.value = false;
		Offer();
		Assert.Equal(Localization.GetLocale("resurrectionBody"), revive.descText.text);
		revive.yesButton.onClick.Invoke();
		Program.Run(0.5f);
		Assert.Equal(half, ic.player.health.value, 3);
		Assert.Equal(crystals, pb.acorn.value);
		Assert.True(trigger.value);

		// Then it costs crystals.
		pb.acorn.value = 100;
		Offer();
		revive.yesButton.onClick.Invoke();
		Program.Run(0.5f);
		Assert.Equal(100 - GameData.bd.resurrectionCost, pb.acorn.value);
		Assert.Equal(half, ic.player.health.value, 3);

		// Short of crystals, yes offers the smallest pack by its store id; the store declines it unpaid.
		pb.acorn.value = 0;
		Offer();
		revive.yesButton.onClick.Invoke();
		Program.Run(0.5f);
		Assert.Equal(PopupType.ConfirmBuy, popups.current.value);
		var buy = popups.windows.OfType<BuyConfirm>().First(w => w.gameObject.activeSelf);
		Assert.Equal(Localization.GetLocale("com.minevex.bear.fisful_of_crystals_2", LocalizationDataType.crystals), buy.header.text);
		buy.buyButton.onClick.Invoke();
		Program.Run(1f);
		Assert.Equal(0, pb.acorn.value);
		revive.noButton.onClick.Invoke();
		Program.Run(0.5f);
		Assert.Equal(10f, ic.player.health.value);

		trigger.value = tutorialSeen;
		pb.acorn.value = crystals;
		ic.player.notFirstDeadInBattle.value = false;
		ic.player.health.value = ic.player.maxHp.value;
	}
}
