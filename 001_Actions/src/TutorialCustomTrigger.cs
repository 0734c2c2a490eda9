/*
 * Stores a player's tutorial progress flags and, each time BindTutorialTrigger runs, connects them
 * to game events so each tutorial cutscene plays at the right moment and is then marked done.
 * BindTutorialTrigger is the entry point. It calls Init, merges default entries into the
 * named-tutorial dictionary and creates a stream for each entry. It then calls the private
 * binders, most of them guarded by the flag they manage. A typical binder listens to the instance
 * controller, game controller or main menu state. When its condition holds, it pushes a cutscene,
 * sets its flag, often sends a DisableTutorMessage, and disconnects its ConnectionCollector.
 * Outside code fires tutorials through TryTouchTrigger or the public once-streams, and SwitchOff
 * marks them all done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UniRx;
using MsgPack;
using MsgPack.Serialization;
using UnityEngine;

/// <summary>
/// Members tagged with MessagePackMember are serialised under their numeric ids, so changing or
/// reusing an id changes how stored data maps back onto these fields.
/// </summary>
public class TutorialCustomTrigger
{
    [MessagePackMember(0)] public bool speedUpChestTutorial;
    [MessagePackMember(1)] public bool openChestTutorial;
    [MessagePackMember(2)] public bool disableTutorial;
    /// <summary>
    /// Unlike the other flags, enterNameNeeded starts true on a new object, so the name prompt in
    /// BindTutorialTrigger stays armed until it has been shown once.
    /// </summary>
    [MessagePackMember(3)] public bool enterNameNeeded = true;

    [MessagePackMember(4)] public bool tutorialHave3FriendsOr9Abilities;
    [MessagePackMember(5)] public bool dungeonTutorial;
    [MessagePackMember(6)] public bool championArenaTutorial;
    [MessagePackMember(7)] public bool randomDeckTutorial;
    [MessagePackMember(8)] public bool randomDeckTutorialInFight;

    [JsonIgnore]
    public const string randomTutorialMarkerID = "TutorialRandomLevel";

    /// <summary>
    /// Counts wins on the random tutorial level as handled by BindRandomMapTutorial: 0 before the
    /// first win, 1 after the SendFriendDlg step, 2 after the QuestReward step. It is only raised
    /// from 0 or 1, so it never goes past 2.
    /// </summary>
    [MessagePackMember(9)] public int randomTutorialCompleteCount;
    [MessagePackMember(10)] public Cell<bool> randomExploreTutorial = new BoolCell(false);
    [MessagePackMember(11)] public bool randomExploreAfterFight;
    [MessagePackMember(12)] public Cell<bool> petInBattleTutorial = new BoolCell(false);
    [MessagePackMember(13)] public Cell<bool> endPetBattleTutorial = new BoolCell(false);
    [MessagePackMember(14)] public bool questTutorial;

    [MessagePackMember(15)] public Cell<bool> randomEffectInit = new BoolCell(false);
    [MessagePackMember(16)] public Cell<bool> randomEffectTutorial = new BoolCell(false);
    [MessagePackMember(17)] public Cell<bool> randomEffectUITutorial = new BoolCell(false);

    [MessagePackMember(18)] public Cell<bool> buildButtonsEnabled = new BoolCell(false);
    [MessagePackMember(19)] public Cell<bool> bossTurtleFailsTutorial = new BoolCell(false);
    [MessagePackMember(20)] public Cell<bool> boosterTutorial = new BoolCell(false);
    [MessagePackMember(21)] public Cell<bool> bossTurtleTutorial = new BoolCell(false);
    [MessagePackMember(22)] public Cell<bool> levelWithoutChestTutorial = new BoolCell(false);
    public Cell<bool> LevelFailsTutorial = new BoolCell(false);

    /// <summary>
    /// These once-streams are public so callers can fire the matching tutorial. They get their
    /// listeners only inside BindTutorialTrigger.
    /// </summary>
    [JsonIgnore]
    public OnceEmptyStream speedUpChestTutorialStream = new OnceEmptyStream();

    [JsonIgnore]
    public OnceEmptyStream openChestTutorialStream = new OnceEmptyStream();

    [JsonIgnore]
    public OnceEmptyStream tutorialHave3FriendsOr9AbilitiesStream = new OnceEmptyStream();

    [MessagePackMember(23)] public BoolCell AllCampaignFinish = new BoolCell(false);
    /// <summary>
    /// Maps a cutscene name to whether that tutorial is done. A false entry gets a listener in
    /// BindTutorialTrigger that plays the cutscene with the same name.
    /// </summary>
    [MessagePackMember(24)] public SerializableDictionary<string, bool> tutorials = new SerializableDictionary<string, bool>();

    [MessagePackMember(25)] public bool openTutorialChestAfterMiniBoss;
    [MessagePackMember(26)] public bool addCrystallforSilverChestTutorial;
    [MessagePackMember(27)] public Cell<bool> bonusTimerTutorial = new BoolCell();
    /// <summary>
    /// Read by GetBoosterId to pick the booster after the last one used; nothing in this class
    /// writes it.
    /// </summary>
    [MessagePackMember(28)] public string lastBoosterUsedId;
    /// <summary>
    /// Raised by TwoWoodChestFastOpen each time its chest cutscene completes. The wood chest step
    /// is bound only while this is below 2.
    /// </summary>
    [MessagePackMember(29)] public int openedWoodChestTutorial = 0;
    [MessagePackMember(30)] public Cell<bool> wannaRessurrectTutorial = new BoolCell(false);

    /// <summary>
    /// One cell per chapter position, saying whether that chapter's new-chapter animation has been
    /// shown. Init creates five false cells when the array is null.
    /// </summary>
    [MessagePackMember(31)] public Cell<bool>[] animChapterTutorial;

    [MessagePackMember(32)] public bool firstUpdAnimTutorial;
    [MessagePackMember(33)] public bool unlockDailyReward;

    /// <summary>
    /// Holds one OnceEmptyStream per tutorial key. It is rebuilt in BindTutorialTrigger, so
    /// TryTouchTrigger and the other senders depend on that method having run.
    /// </summary>
    [JsonIgnore]
    public SerializableDictionary<string, OnceEmptyStream> tutorialStreams = new SerializableDictionary<string, OnceEmptyStream>();

    /// <summary>
    /// Fires the named tutorial when it is not yet done and check, if given, returns true; the
    /// short-circuit skips check entirely for finished tutorials. Sending only starts the cutscene
    /// through the listener set up in BindTutorialTrigger. The entry turns true when that cutscene
    /// completes, so a call made before then can return true again.
    /// </summary>
    public bool TryTouchTrigger(string name, Func<bool> check = null)
    {
        if (!tutorials[name] && (check == null || check()))
        {
            tutorialStreams[name].Send();
            return true;
        }

        return false;
    }

    public void BindTutorialTrigger(PrimalBody primalBody)
    {
        // Init must run first, because the animChapterTutorial test further down dereferences the
        // array.
        Init();

        var rc = primalBody.randomMapController;

        // Default entries for named tutorials. A true value counts the tutorial as already done,
        // so only the false ones ever get a cutscene listener.
        var tutorialConfig = new SerializableDictionary<string, bool>
        {
            { "FirstDamageTaken", false },
            { "SecondDamageTaken", false },
            { "FirstHeal", false },
            { "PlantEvolve", false },
            { "InvulnerabilityExplain", true },
            { "MonsterDetailsExplain", true },
            { "SiegeDlg", false },
            { "RolesDlg2", false },
            { "DiscoBallsRepeat", false },
            { "InvulnerabilityExplain2", false },
            { "NewGoblinChampionDlg3", false },
            { "AbilityInfoUse", true }
        };
        foreach (var tutor in tutorialConfig)
        {
            // Saved progress wins: a default is written only for a key missing from the loaded
            // dictionary. The stream, however, is recreated for every default key on each bind.
            if (!tutorials.ContainsKey(tutor.Key))
            {
                tutorials[tutor.Key] = tutor.Value;
            }

            tutorialStreams[tutor.Key] = new OnceEmptyStream();
        }

        foreach (var tutor1 in tutorials)
        {
            // Finished entries get no listener. foreach gives each iteration its own tutor1, so
            // each lambda plays and marks its own key.
            if (!tutor1.Value)
            {
                tutorialStreams[tutor1.Key]
                    .Listen(() =>
                    {
                        // The entry is marked done only in onComplete, after the cutscene pushed
                        // to the instance controller has finished.
                        var trigger = new Actions.Cutscene(tutor1.Key);
                        trigger.onComplete += (ic) => { tutorials[tutor1.Key] = true; };
                        primalBody.instanceController.PushCommand(trigger, true);
                    });
            }
        }

        // The first send on speedUpChestTutorialStream plays FreeSpeedup, then sets the flag and
        // reports it with a DisableTutorMessage; the 3-friends block below follows the same
        // pattern with ChangeDeckDlg.
        if (!speedUpChestTutorial)
        {
            speedUpChestTutorialStream.Listen(
                () =>
                {
                    GameController.instance.PushCommand(new PlayCutscene("FreeSpeedup"));
                    speedUpChestTutorial = true;
                    new DisableTutorMessage { tutorId = "speedUpChestTutorial" }.Send();
                }
            );
        }

        if (!openTutorialChestAfterMiniBoss)
        {
            // Beating chapter 0 marker 4 completes this step, but the chest lookup below still
            // runs. GetChestTutorialSlot also deactivates the silver tutorial chest when it is
            // unlocking.
            if (primalBody.chapters[0].markers[4].beaten)
            {
                openTutorialChestAfterMiniBoss = true;
                new DisableTutorMessage { tutorId = "openTutorialChestAfterMiniBoss" }.Send();
            }

            var bronzeChestSlot = GetChestTutorialSlot(primalBody, ChestController.SilverChestTutorialId);

            // The chest cutscene is held back only when an EnterMenu command is executing and the
            // current marker is chapter 0 marker 4.
            var foundEnterTutorialMenu = GameController.instance.currentlyExecuting.OfType<EnterMenu>()
                                             .FirstOrDefault() != null;

            foundEnterTutorialMenu = foundEnterTutorialMenu &&
                                     primalBody.GetCurrentMarker() == primalBody.chapters[0].markers[4];

            // The flag is set only after NewTutorChestsNext completes, so if that never happens
            // the next bind can push the cutscene again.
            if (bronzeChestSlot != null && bronzeChestSlot.chest != null && !foundEnterTutorialMenu)
            {
                var cutscene = new PlayCutscene("NewTutorChestsNext", true);
                GameController.instance.PushCommand(cutscene);
                cutscene.completed.Listen(() =>
                {
                    openTutorialChestAfterMiniBoss = true;
                    new DisableTutorMessage()
                    {
                        tutorId = "openTutorialChestAfterMiniBoss"
                    }.Send();
                });
            }
        }

        if (!openChestTutorial)
        {
            FirstChestOpenTutorialBind(primalBody);
        }

        // Order matters here. FirstChestOpenTutorialBind may have just set openChestTutorial when
        // chapter 0 marker 1 is beaten, and the wood chest step is then bound in the same call.
        if (openedWoodChestTutorial < 2 && openChestTutorial)
        {
            TwoWoodChestFastOpen(primalBody);
        }

        if (!tutorialHave3FriendsOr9Abilities)
        {
            tutorialHave3FriendsOr9AbilitiesStream.Listen(
                () =>
                {
                    GameController.instance.PushCommand(new PlayCutscene("ChangeDeckDlg"));
                    tutorialHave3FriendsOr9Abilities = true;
                    new DisableTutorMessage { tutorId = "tutorialHave3FriendsOr9Abilities" }.Send();
                }
            );
        }

        // RolesDlg2 fires only on the first attempt at an unbeaten TutorNode2, after the first
        // EndUnitSpawn in that stage. The whole collector, including the stage listener, is then
        // disconnected.
        if (!tutorials["RolesDlg2"])
        {
            var collecRoleDlg = new ConnectionCollector();
            collecRoleDlg += primalBody.instanceController.levelStagePrepared.Listen(val =>
            {
                if (val.GetInfo().source.id == "TutorNode2" && !val.beaten && val.attemptCount == 1)
                {
                    collecRoleDlg += primalBody.instanceController.actionDone
                        .Where(act => act is Actions.EndUnitSpawn)
                        .Once().Listen(
                            () =>
                            {
                                tutorialStreams["RolesDlg2"].Send();
                                collecRoleDlg.DisconnectAll();
                            }
                        );
                }
            });
        }

        if (!tutorials["NewGoblinChampionDlg3"])
        {
            BindGoblinChampionTutorial(primalBody);
        }

        // AbilityInfoUse defaults to true; a stored false is simply switched to true here, with no
        // cutscene.
        if (!tutorials["AbilityInfoUse"])
        {
            tutorials["AbilityInfoUse"] = true;
        }

        if (!tutorials["DiscoBallsRepeat"])
        {
            BindDiscoBallRepeat(primalBody);
        }

        // Covers a player who has completed chapter 1 with no random tutorial win yet. RandomIntro
        // is pushed the first time the Campaign menu becomes current.
        if (!randomExploreTutorial.value && primalBody.chapters[1].completed.value &&
            randomTutorialCompleteCount == 0)
        {
            MainMenu.getCurrentState.WhenOnce(val => val.category == MenuCategory.Campaign)
                .Listen(() =>
                {
                    GameController.instance.PushCommand(new PlayCutscene("RandomIntro", false, true));
                });
        }
        
        BindRandomMapTutorial(primalBody);

        // The listener is attached while any of the three unlock flags is false. Each flag is then
        // set on its own, and the random map controller refreshes after each one.
        if (!(dungeonTutorial && championArenaTutorial && randomDeckTutorial))
        {
            primalBody.instanceController.levelFinished.Listen(br =>
            {
                if (br.victory)
                {
                    // Example: winning Campaign2Node16 at player level 10 with
                    // randomExploreTutorial false queues RandomIntro for the next Campaign menu.
                    // At level 11 nothing is queued.
                    if (br.level.source.id == "Campaign2Node16" && !randomExploreTutorial.value &&
                        primalBody.level.value < 11)
                    {
                        MainMenu.getCurrentState.WhenOnce(val => val.category == MenuCategory.Campaign)
                            .Listen(() =>
                            {
                                GameController.instance.PushCommand(new PlayCutscene("RandomIntro", false, true));
                            });
                    }

                    if (br.level.source.id == GameData.bd.eventUnlocks[LocationType.Dungeon] && !dungeonTutorial)
                    {
                        dungeonTutorial = true;
                        rc.Refresh();
                    }

                    if (br.level.source.id ==
                        GameData.bd.eventUnlocks[LocationType.ChampionArena] && !championArenaTutorial)
                    {
                        championArenaTutorial = true;
                        rc.Refresh();
                    }

                    if (br.level.source.id == GameData.bd.eventUnlocks[LocationType.RandomDeck] && !randomDeckTutorial)
                    {
                        randomDeckTutorial = true;
                        rc.Refresh();
                    }
                }
            });
        }

        // Quests are initialised on the first win at the random tutorial marker after this bind;
        // Once drops the listener after that win.
        if (!questTutorial)
        {
            primalBody.instanceController.levelFinished
                .Where(val => val.victory && val.level.source.id == randomTutorialMarkerID)
                .Once()
                .Listen(val => { primalBody.questController.InitQuests(); });
        }

        // Runs the chapter animation binder while any chapter cell is still false.
        if (animChapterTutorial.Any(val => val.value != true))
        {
            BindAnimChapterTutorial(primalBody);
        }

        if (!unlockDailyReward)
        {
            BindUnlockDailyReward(primalBody);
        }

        if (!petInBattleTutorial.value)
        {
            BindPetBattleTutorial(primalBody);
        }

        // When the pet battle tutorial has started but not ended, it is resumed through
        // RestorePetBattleTutorial instead of being bound afresh.
        if (petInBattleTutorial.value && !endPetBattleTutorial.value)
        {
            RestorePetBattleTutorial(primalBody);
        }

        // Waits for the first afterLevelFinished event whose second item is true and whose marker
        // type is Champion. Once drops the listener after that event even if a nick is already
        // set, and in that case enterNameNeeded stays true.
        if (enterNameNeeded)
        {
            GameController.instance.afterLevelFinished
                .Where(val => val.Item2 && val.Item1.GetInfo().source.type == MarkerType.Champion)
                .Once()
                .Listen(val =>
                {
                    // The prompt is deferred through DoThenGameBecameIdle with the Campaign
                    // category and 1f. enterNameNeeded is cleared right after pushing it, before
                    // the popup actually shows.
                    if (enterNameNeeded && string.IsNullOrEmpty(primalBody.nick.value))
                    {
                        GameController.instance.PushCommand(new DoThenGameBecameIdle(() =>
                        {
                            PopupController.Show<string>(PopupType.EnterName, string.Empty, true);
                        }, MenuCategory.Campaign, 1f));

                        enterNameNeeded = false;
                        new DisableTutorMessage { tutorId = "enterNameNeeded" }.Send();
                    }
                });
        }

        BindRandomEffectTutorial(primalBody);

        // Checks each menu state the Bind delivers. On the Cards menu, once chapter 1 marker 3 is
        // Complete, it plays UnlockSetTutorial, sets the flag and disconnects.
        if (!buildButtonsEnabled.value)
        {
            var innerCollect = new ConnectionCollector();
            innerCollect += MainMenu.getCurrentState.Bind(val =>
            {
                if (val.category == MenuCategory.Cards &&
                    primalBody.chapters[1].markers[3].progress.value == MarkerProgress.Complete &&
                    !buildButtonsEnabled.value)
                {
                    GameController.instance.PushCommand(new PlayCutscene("UnlockSetTutorial"));
                    buildButtonsEnabled.value = true;
                    innerCollect.DisconnectAll();
                    new DisableTutorMessage { tutorId = "buildButtonsEnabled" }.Send();
                }
            });
        }

        // These two binders are called unconditionally and decide inside what to attach.
        BindBoosterTutorial(primalBody);
        BindWannaRessurrectTutorial(primalBody);
        if (!bossTurtleFailsTutorial.value)
        {
            var innerCollect = new ConnectionCollector();
            // The collector is stored on primalBody.collect. The later boss, level-fail and other
            // binders assign their own collectors to the same field.
            primalBody.collect = innerCollect;
            innerCollect += primalBody.instanceController.levelPrepared.Listen(val =>
            {
                // Only on the third attempt at TutorNode12 while it is still unbeaten. The flag is
                // set on the first TurtleEffect or when that level ends, win or lose.
                if (val.GetInfo().source.id == "TutorNode12" && !val.beaten && val.attemptCount == 3)
                {
                    // The flag check inside means only the first TurtleEffect of that attempt
                    // plays TurtleBigBoss1Dlg. The cutscene runs as a coroutine on
                    // whatevewExecuter instead of going through the command queue.
                    innerCollect += primalBody.instanceController.appliedEnemyEffect
                        .Where(act => act is TurtleEffect)
                        .Listen(() =>
                        {
                            if (!bossTurtleFailsTutorial.value)
                            {
                                primalBody.instanceController.whatevewExecuter.Execute(
                                    new CoroProcess(new Actions
                                        .Cutscene("TurtleBigBoss1Dlg")
                                        .ApplyCoro(primalBody.instanceController)));
                                bossTurtleFailsTutorial.value = true;
                            }
                        });
                    innerCollect += primalBody.instanceController.levelFinished.Listen(
                        () =>
                        {
                            bossTurtleFailsTutorial.value = true;
                            innerCollect.DisconnectAll();
                        }
                    );
                }
            });
        }

        // Unlike the block above, any unbeaten attempt at TutorNode12 qualifies here. The first
        // TurtleEffect plays Boss1Phase1Dlg, sets the flag and disconnects.
        if (!bossTurtleTutorial.value)
        {
            var innerCollect = new ConnectionCollector();
            primalBody.collect = innerCollect;

            innerCollect += primalBody.instanceController.levelPrepared.Listen(val =>
            {
                if (val.GetInfo().source.id == "TutorNode12" && !val.beaten)
                {
                    innerCollect += primalBody.instanceController.appliedEnemyEffect
                        .Where(act => act is TurtleEffect)
                        .Listen(effect =>
                        {
                            if (!bossTurtleTutorial.value)
                            {
                                primalBody.instanceController.whatevewExecuter.Execute(
                                    new CoroProcess(new Actions
                                        .Cutscene("Boss1Phase1Dlg")
                                        .ApplyCoro(primalBody.instanceController)));
                                bossTurtleTutorial.value = true;
                                innerCollect.DisconnectAll();
                            }
                        });
                }
            });
        }

        // No flag guards this block. Every time TutorNode12 is prepared, each pushed death of a
        // Boss enemy in that level plays BigBoss1RunDlg.
        ConnectionCollector bossDialogueConnectionCollector = new ConnectionCollector();
        primalBody.instanceController.levelPrepared.Listen((val) =>
        {
            // Clearing at every level preparation removes the death listener left over from a
            // previous level, so only the current level is watched.
            bossDialogueConnectionCollector.DisconnectAll();

            if (val.GetInfo().source.id != "TutorNode12")
                return;

            bossDialogueConnectionCollector += primalBody.instanceController.pushedAction.Listen((action) =>
            {
                if (action is Actions.EnemyDeath e)
                {
                    if (e.subject.mi.monsterType == MonsterType.Boss)
                    {
                        primalBody.instanceController.whatevewExecuter.Execute(
                            new CoroProcess(new Actions
                                .Cutscene("BigBoss1RunDlg")
                                .ApplyCoro(primalBody.instanceController)));
                    }
                }
            });
        });

        if (!LevelFailsTutorial.value)
        {
            var innerCollect = new ConnectionCollector();
            primalBody.collect = innerCollect;

            // Watches every started action once a chapter past the first is current; only
            // EnterMenu actions for Campaign levels go further.
            innerCollect += GameController.instance.startedAction
                .Where((val) => primalBody.currentChapter.value > 0 && val is EnterMenu)
                .Listen((val) =>
                {
                    if (!(val is EnterMenu action && action.level.GetInfo().source.locationType == LocationType.Campaign))
                        return;

                    var marker = primalBody.chapters[primalBody.currentChapter.value].markers
                        .FirstOrDefault(m => m.id == action.level.GetInfo().source.id);

                    // Example: entering an unbeaten Normal marker with attemptCount 3 plays
                    // MustUpgradeDlg and ends the binding. With attemptCount 2, or on a Champion
                    // marker, nothing happens. The marker is looked up by id in the current
                    // chapter only.
                    if (marker != null && !marker.beaten && marker.attemptCount >= 3 &&
                        marker.info.type == MarkerType.Normal)
                    {
                        GameController.instance.PushCommand(new PlayCutscene("MustUpgradeDlg"));
                        LevelFailsTutorial.value = true;
                        new DisableTutorMessage()
                        {
                            tutorId = "LevelFailsTutorial"
                        }.Send();
                        innerCollect.DisconnectAll();
                    }
                });
        }

        if (!bonusTimerTutorial.value)
        {
            ResourceBonusTutorial(primalBody);
        }
        
        // This runs after the turtle binding above. A completed chapter 0 sets the flag, which the
        // TurtleEffect handler checks, so TurtleBigBoss1Dlg does not play.
        if (primalBody.chapters[0].completed.value)
        {
            bossTurtleFailsTutorial.value = true;
        }
    }

    /// <summary>
    /// Drives the random map tutorial from randomTutorialCompleteCount. The first tutorial win sets
    /// SendFriendDlg as the level's post-level cutscene and starts the pet step. The second win
    /// sets QuestReward and binds random effects. The later blocks rebuild the menu prompt, markers
    /// and effect state that match a count already stored.
    /// </summary>
    private void BindRandomMapTutorial(PrimalBody primalBody)
    {
        if (!randomExploreTutorial.value)
        {
            // Stays attached without Once, so each later tutorial win is checked again; wins at
            // count 2 change nothing.
            primalBody.instanceController.levelFinished.Where(val =>
                    val.victory && val.level.source.id == randomTutorialMarkerID)
                .Listen(val =>
                {
                    if (randomTutorialCompleteCount == 0)
                    {
                        val.level.source.postLevelCutscene = primalBody.gameData.cutscenes.FirstOrDefault(
                            c => c.name == "SendFriendDlg");
                        petInBattleTutorial.value = true;
                        randomTutorialCompleteCount++;
                    }
                    else if (randomTutorialCompleteCount == 1)
                    {
                        val.level.source.postLevelCutscene = primalBody.gameData.cutscenes.FirstOrDefault(c =>
                            c.name == "QuestReward");
                        randomTutorialCompleteCount++;
                        randomExploreAfterFight = true;
                        randomEffectInit.value = true;
                        primalBody.randomMapController.BindEffects();
                    }
                });
        }

        if (!endPetBattleTutorial.value)
        {
            // When the pet battle ends, random effects are bound if the QuestReward step was
            // reached but effects are not yet initialised.
            endPetBattleTutorial.WhenOnce(val => val == true)
                .Listen(() =>
                {
                    if (randomExploreAfterFight && !randomEffectInit.Value)
                    {
                        randomEffectInit.value = true;
                        primalBody.randomMapController.BindEffects();
                    }
                });
        }

        // Handles a finished pet battle with only one tutorial win. The tutorial slot's timer is
        // reloaded unless the slot is still new, and QuestIntro is shown the first time the Random
        // menu becomes current.
        if (endPetBattleTutorial.value && randomTutorialCompleteCount == 1)
        {
            var slot =
                primalBody.randomMapController.levelSlots.FirstOrDefault(
                    s => s.id == randomTutorialMarkerID);
            if (slot != null && !slot.isNew.value)
                slot.ReloadTime(false);

            var innerCollect = new ConnectionCollector();

            innerCollect += MainMenu.getCurrentState.Bind(cat =>
            {
                if (cat.category != MenuCategory.Random || !endPetBattleTutorial.value ||
                    randomTutorialCompleteCount != 1)
                    return;

                GameController.instance.PushCommand(new PlayCutscene("QuestIntro",
                    false, true));
                innerCollect.DisconnectAll();
            });
        }
        
        // After both tutorial wins, and while exploration is not marked done, the random markers
        // are made to appear.
        if (randomTutorialCompleteCount == 2 && !randomExploreTutorial.value)
        {
            new TutorialUtils.RandomMarkersAppear().Activate(primalBody.instanceController);
        }
        
        // Marks effects as initialised without calling BindEffects here.
        if (randomExploreAfterFight && petInBattleTutorial.value && !randomEffectInit.value)
        {
            randomEffectInit.value = true;
        }
    }

    /// <summary>
    /// Marks the daily reward tutorial done when a ShowPopupAndWait&lt;string&gt; action starts
    /// after MainMenu.TutorialDailyOpened has been called. If chapter 0 marker 5 is already beaten,
    /// that call happens at once; otherwise it waits for a TutorNode6 win. Both paths share one
    /// collector, so the final DisconnectAll removes every listener.
    /// </summary>
    private void BindUnlockDailyReward(PrimalBody primalBody)
    {
        var innerCollect = new ConnectionCollector();

        if (primalBody.chapters[0].markers[5].beaten)
        {
            MainMenu.TutorialDailyOpened();

            innerCollect += MainMenu.inst.gameController.startedAction.Where(val => val is ShowPopupAndWait<string>)
                .Listen(() =>
                {
                    unlockDailyReward = true;
                    new DisableTutorMessage()
                    {
                        tutorId = "unlockDailyReward"
                    }.Send();
                    innerCollect.DisconnectAll();
                });
        }
        else
        {
            innerCollect += primalBody.instanceController.levelFinished.Where(vallev =>
                    vallev.victory && vallev.level.source.id == "TutorNode6")
                .Listen(vallev =>
                {
                    MainMenu.TutorialDailyOpened();

                    innerCollect += MainMenu.inst.gameController.startedAction.Where(val => val is ShowPopupAndWait<string>)
                        .Listen(() =>
                        {
                            unlockDailyReward = true;
                            new DisableTutorMessage()
                            {
                                tutorId = "unlockDailyReward"
                            }.Send();
                            innerCollect.DisconnectAll();
                        });
                });
        }
    }

    /// <summary>
    /// Five cells are created regardless of the chapter count, and BindAnimChapterTutorial indexes
    /// the array by chapter position.
    /// </summary>
    void Init()
    {
        if (animChapterTutorial == null)
        {
            animChapterTutorial = new Cell<bool>[5];
            for (int i = 0; i < animChapterTutorial.Length; i++)
            {
                animChapterTutorial[i] = new Cell<bool>(false);
            }
        }
    }

    private void BindAnimChapterTutorial(PrimalBody primalBody)
    {
        var innerCollect = new ConnectionCollector();
        primalBody.collect = innerCollect;
        Cell<int> newChapterOpen = new Cell<int>();

        // On the first run only, chapter 0 and every chapter that is not Locked are marked as
        // already shown. The whole array is then sent, and the binder stops if every cell is true.
        if (!firstUpdAnimTutorial)
        {
            animChapterTutorial[0].value = true;
            for (int i = 1; i < primalBody.chapters.Count; i++)
            {
                if (animChapterTutorial[i].value != true && primalBody.chapters[i].status.value != ProgressLocation.Lock)
                {
                    animChapterTutorial[i].value = true;
                }
            }

            new AnimationTutorialChapterMessage {newValue = animChapterTutorial}.Send();
            firstUpdAnimTutorial = true;
            if (animChapterTutorial.All(val => val.value))
                return;
        }

        // On each change of any chapter's completed cell, recomputes the index of the chapter
        // after the last completed one. Example with 5 chapters and the last completed at index 1:
        // isOpen is 2, and 5 > 2, so newChapterOpen becomes 2. With chapter 4 completed, isOpen is
        // 5 and the value becomes 0. It is also 0 when no chapter is completed, since the missing
        // match gives an index of -1.
        innerCollect += primalBody.chapters.ToCellOfCollection(val1 => val1.completed).Bind(val =>
        {
            var isOpen = primalBody.chapters.IndexOf(primalBody.chapters.LastOrDefault(valNew =>
                valNew.completed.value)) + 1;
            var chapterMoreThan1 = primalBody.chapters.Count > isOpen;
            if (chapterMoreThan1)
            {
                newChapterOpen.value = isOpen;
            }
            else
            {
                newChapterOpen.value = 0;
            }
        });

        // Reacts to any change in player level, newChapterOpen or menu state; a value of 0 means
        // no chapter is waiting.
        innerCollect += primalBody.level.Merge(newChapterOpen, (lvl, index) => new {lvl = lvl, index = index}).Merge(
            MainMenu.getCurrentState, (tuples, state1) => new {tuples = tuples, state1 = state1}).Bind(newtuples =>
        {
            if (newChapterOpen.value == 0)
                return;

            var index0 = newtuples.tuples.index;
            // The cutscene is considered only when the chapter is unlocked, its animation has not
            // been shown, and the Campaign menu is current.
            if (primalBody.IsChapterUnlocked(index0) && !animChapterTutorial[index0].value)
            {
                if (newtuples.state1.category == MenuCategory.Campaign)
                {
                    var cutscene = new PlayCutscene("NewChapterAvailable",true,true);
                    var cutseneDispose = new ConnectionCollector();
                    // If an EnterMenu command is running, the cutscene waits for it to finish, and
                    // the menu and flag are checked again. Otherwise it is pushed at once.
                    var enter = GameController.instance.currentlyExecuting.OfType<EnterMenu>().FirstOrDefault();
                    if (enter != null)
                    {
                        enter.completed.Listen(() =>
                        {
                            if (MainMenu.getCurrentState.Value.category == MenuCategory.Campaign &&
                                !animChapterTutorial[index0].value)
                            {
                                GameController.instance.PushCommand(cutscene);
                            }
                            else
                            {
                                // If the menu has changed or the animation was shown in the
                                // meantime, the completion listener is dropped and the cutscene is
                                // not pushed.
                                cutseneDispose.DisconnectAll();
                            }
                        });
                    }
                    else
                    {
                        GameController.instance.PushCommand(cutscene);
                    }
                    // On completion, the chapter is marked, its index is sent with status true,
                    // and a rolled RewardGems of battleDesign.newChapterReward is applied to the
                    // player.
                    cutseneDispose += cutscene.completed.Listen(() =>
                    {
                        animChapterTutorial[index0].value = true;
                        new AnimationTutorialChapterMessage() {index = index0, status = true}.Send();
                        var customReward = new RewardGems
                        {
                            isRolled = true,
                            count = GameData.instance.battleDesign.newChapterReward
                        };
                        customReward.Apply(primalBody);
                    });
                }
            }
        }); 
    }

    /// <summary>
    /// Repeats the disco ball tutorial on the second attempt at an unbeaten TutorNode6, in a stage
    /// with waveComplete 1, and only after the goblin champion dialogue is done. A beaten chapter 0
    /// marker 5 marks it done with no cutscene.
    /// </summary>
    private void BindDiscoBallRepeat(PrimalBody primalBody)
    {
        if (primalBody.chapters[0].markers[5].beaten)
        {
            tutorials["DiscoBallsRepeat"] = true;
            return;
        }

        var collector = new ConnectionCollector();
        collector += primalBody.instanceController.levelStagePrepared
            .Where(val => val.waveComplete == 1)
            .Listen(val =>
            {
                if (val.GetInfo().source.id == "TutorNode6" && !val.beaten && val.attemptCount == 2 &&
                    tutorials["NewGoblinChampionDlg3"])
                {
                    collector += primalBody.instanceController.actionDone
                        .Where(act => act is Actions.EndUnitSpawn)
                        .Listen(() =>
                        {
                            // After the first EndUnitSpawn, pending input and the instance's
                            // command queue are cleared before the stream is sent; the collector
                            // then disconnects.
                            primalBody.instanceController.ClearLastInput();
                            primalBody.instanceController.commandsQueue.Clear();
                            tutorialStreams["DiscoBallsRepeat"].Send();
                            collector.DisconnectAll();
                        });
                }
            });
    }

    /// <summary>
    /// Plays NewGoblinChampionDlg3 after the first EndUnitSpawn in a TutorNode6 stage with
    /// waveComplete 1, on any attempt. A beaten chapter 0 marker 5 marks it done without playing.
    /// </summary>
    private void BindGoblinChampionTutorial(PrimalBody primalBody)
    {
        if (primalBody.chapters[0].markers[5].beaten)
        {
            tutorials["NewGoblinChampionDlg3"] = true;
            return;
        }

        var collector = new ConnectionCollector();
        collector += primalBody.instanceController.levelStagePrepared
            .Where(val => val.waveComplete == 1)
            .Listen(val =>
            {
                if (val.GetInfo().source.id != "TutorNode6")
                    return;

                collector += primalBody.instanceController.actionDone
                    .Where(act => act is Actions.EndUnitSpawn)
                    .Listen(() =>
                    {
                        // When a Cutscene command is already queued, the stream is sent only after
                        // the next Cutscene action finishes. The connect collector then
                        // disconnects itself along with the outer one.
                        if (primalBody.instanceController.commandsQueue.Any(cmd => cmd is Actions.Cutscene))
                        {
                            var connect = new ConnectionCollector();
                            connect += primalBody.instanceController.actionDone
                                .Where(act => act is Actions.Cutscene)
                                .Listen(() =>
                                {
                                    primalBody.instanceController.ClearLastInput();
                                    tutorialStreams["NewGoblinChampionDlg3"].Send();
                                    collector.DisconnectAll();
                                    connect.DisconnectAll();
                                });
                        }
                        else
                        {
                            primalBody.instanceController.ClearLastInput();
                            tutorialStreams["NewGoblinChampionDlg3"].Send();
                            collector.DisconnectAll();
                        }
                    });
            });
    }

    /// <summary>
    /// A beaten chapter 0 marker 5 marks the timer tutorial done directly. Otherwise one
    /// PlayCutscene instance is shared by both triggers below, and its completion sets the flag and
    /// also disconnects the menu-entry listener.
    /// </summary>
    private void ResourceBonusTutorial(PrimalBody primalBody)
    {
        if (primalBody.chapters[0].markers[5].beaten)
        {
            new DisableTutorMessage()
            {
                tutorId = "bonusTimerTutorial"
            }.Send();
            bonusTimerTutorial.value = true;
        }
        else
        {
            var cutscene = new PlayCutscene("TimerTutorial", false, true);
            var innerCollect = new ConnectionCollector();

            innerCollect += cutscene.completed.Listen(() =>
            {
                new DisableTutorMessage()
                {
                    tutorId = "bonusTimerTutorial"
                }.Send();
                bonusTimerTutorial.value = true;
                innerCollect.DisconnectAll();
            });

            innerCollect += StreamAPI.Only<MenuAction, EnterMenu>(GameController.instance.startedAction)
                .Listen(val =>
                {
                    // Entering TutorNode5 after it has been beaten pushes the timer cutscene.
                    if (val.level.id == "TutorNode5" && val.level.beaten)
                    {
                        GameController.instance.PushCommand(cutscene);
                    }
                });

            // Pushed immediately when chapter 0 marker 4 is beaten, without waiting for a menu
            // entry.
            if (primalBody.chapters[0].markers[4].beaten)
                GameController.instance.PushCommand(cutscene);

            primalBody.collect = innerCollect;
        }
    }

    /// <summary>
    /// Plays TutorChestsNoDialog when chapter 0 marker 1 or 2 is beaten and the wood tutorial chest
    /// sits in a slot. Each completion raises openedWoodChestTutorial, and BindTutorialTrigger
    /// calls this only while that count is below 2.
    /// </summary>
    private void TwoWoodChestFastOpen(PrimalBody primalBody)
    {
        var chestSlot = GetChestTutorialSlot(primalBody, ChestController.WoodChestTutorial);

        if (primalBody.chapters[0].markers[2].beaten || primalBody.chapters[0].markers[1].beaten)
        {
            if (chestSlot != null && chestSlot.chest != null)
            {
                var cutscene = new PlayCutscene("TutorChestsNoDialog", true);
                GameController.instance.PushCommand(cutscene);
                cutscene.completed.Listen((() =>
                {
                    openedWoodChestTutorial++;
                    new DisableTutorMessage() {tutorId = "openWoodChestTutorial"}.Send();
                }));
            }
        }
    }

    /// <summary>
    /// Returns the first slot holding a chest with the given id, or null if none. As a side effect,
    /// an Unlocking chest in that slot is deactivated and a DiactivateChestMessage with the slot's
    /// index is sent. Callers therefore trigger this even when they only inspect the slot.
    /// </summary>
    private ChestSlot GetChestTutorialSlot(PrimalBody primalBody, string chestId)
    {
        var chestSlot =
            primalBody.chestSlotStatus.FirstOrDefault(val => val.chest != null && val.chest.id == chestId);

        if (chestSlot != null && chestSlot.chest != null &&
            chestSlot.chest.Status(primalBody).value == ChestStatus.Unlocking)
        {
            chestSlot.chest.isAcivated.value = false;
            new DiactivateChestMessage()
            {
                slotNumber = primalBody.chestSlotStatus.IndexOf(chestSlot)
            }.Send();
        }

        return chestSlot;
    }

    /// <summary>
    /// Marks the first chest tutorial done once chapter 0 marker 1 is beaten. Otherwise
    /// NewTutorChestsFirst is pushed when marker 0 is beaten and the bronze chest is in a slot. The
    /// stream listener then plays InventoryInfo, sets the flag and disconnects.
    /// </summary>
    private void FirstChestOpenTutorialBind(PrimalBody primalBody)
    {
        var connection = new ConnectionCollector();
        var bronzeChestSlot = GetChestTutorialSlot(primalBody, ChestController.BronzeChestTutorial);

        if (primalBody.chapters[0].markers[1].beaten)
        {
            openChestTutorial = true;
            new DisableTutorMessage()
            {
                tutorId = "openChestTutorial"
            }.Send();
        }
        else
        {
            if (primalBody.chapters[0].markers[0].beaten && bronzeChestSlot != null && bronzeChestSlot.chest != null)
            {
                GameController.instance.PushCommand(new PlayCutscene("NewTutorChestsFirst", true));
            }

            connection += openChestTutorialStream.Listen(() =>
            {
                GameController.instance.PushCommand(new PlayCutscene("InventoryInfo", true));
                openChestTutorial = true;
                new DisableTutorMessage()
                {
                    tutorId = "openChestTutorial"
                }.Send();
                connection.DisconnectAll();
            });

            primalBody.collect = connection;
        }
    }

    /// <summary>
    /// On each random map win after random exploration is done, turns another Easy slot into the
    /// red tutorial slot. It also sets SendFriendDlg as the post-level cutscene of the level just
    /// won.
    /// </summary>
    private void BindPetBattleTutorial(PrimalBody body)
    {
        var innerConnections = new ConnectionCollector();

        innerConnections += body.randomMapController.battleResult
            .Where(val => val.victory)
            .Listen(val =>
            {
                if (endPetBattleTutorial.Value)
                {
                    innerConnections.DisconnectAll();
                    return;
                }

                if (!randomExploreTutorial.value)
                    return;

                RandomMapController rc = body.randomMapController;
                // The won slot is matched by colour and pack difficulty and left out, so the
                // tutorial slot replaces a different slot. With no other Easy slot, the step is
                // logged and skipped for this win.
                var completeSlot = rc.levelSlots.FirstOrDefault(slot =>
                    slot.collor == val.level.source.collor && slot.difficulty == val.level.source.packDifficulty);
                var availableSlots = rc.levelSlots.Where(slot => slot != completeSlot).ToList();

                LevelSlot availableSlot = availableSlots.FirstOrDefault(slot => slot.difficulty == Difficulty.Easy);
                if (availableSlot == null)
                {
                    Logger.Say("availableSlots is null, can't start pet tutorial!!!");
                    return;
                }

                RandomLevelSlot tutorialSlot = rc.CreateSlot(randomTutorialMarkerID, availableSlot.difficulty,
                    CollorType.Red);
                rc.levelSlots.Replace(rc.levelSlots.IndexOf(availableSlot), tutorialSlot);

                val.level.source.postLevelCutscene =
                    body.gameData.cutscenes.FirstOrDefault(c => c.name == "SendFriendDlg");
                petInBattleTutorial.value = true;
                // The listeners stay until the tutorial slot falls asleep or a win finds the pet
                // battle already ended.
                innerConnections += tutorialSlot.fellAsleep.Listen(() => { innerConnections.DisconnectAll(); });
            });

        body.collect = innerConnections;
    }

    /// <summary>
    /// Not serialised; holds the one-shot menu listener of RestorePetBattleTutorial.
    /// </summary>
    [NonSerialized]
    [JsonIgnore]
    public ConnectionCollector RestorePetBattleTutorialInnerConnections = new ConnectionCollector();

    /// <summary>
    /// On the first menu state with category Random, disconnects itself and asks the game
    /// controller to sync the pet tutorial restore.
    /// </summary>
    private void RestorePetBattleTutorial(PrimalBody body)
    {
        RestorePetBattleTutorialInnerConnections += MainMenu.getCurrentState.Bind(val =>
        {
            if (val.category != MenuCategory.Random)
                return;

            RestorePetBattleTutorialInnerConnections.DisconnectAll();

            GameController.instance.Sync(new SyncFuckingPetRestoreTutorial());
        });
    }

    /// <summary>
    /// While the random effect tutorial is pending, each colour's active effect is forced to its
    /// mana-increase effect, and the reload date is set to DateTime.MaxValue. When
    /// randomEffectTutorial turns true, the date is set to DateTime.MinValue.
    /// </summary>
    private void BindRandomEffectTutorial(PrimalBody body)
    {
        if (!randomEffectTutorial.value)
        {
            body.logger.Log("BindRandomEffectTutorial");

            body.randomMapController.collect = randomEffectTutorial.Where(val => val).Listen(() =>
            {
                body.randomMapController.reloadEffectsDate.value = DateTime.MinValue;
            });

            // Clearing first leaves exactly these four colour entries.
            body.randomMapController.activeEffectsIds.Clear();
            body.randomMapController.activeEffectsIds[CollorType.Red] = "redModManaIncrease";
            body.randomMapController.activeEffectsIds[CollorType.Blue] = "blueModManaIncrease";
            body.randomMapController.activeEffectsIds[CollorType.Green] = "greenModManaIncrease";
            body.randomMapController.activeEffectsIds[CollorType.Purple] = "purpleModManaIncrease";
            body.randomMapController.reloadEffectsDate.value = DateTime.MaxValue;
        }
    }

    /// <summary>
    /// Marks every named tutorial done, disposes its stream, and sets the listed flags. Keys are
    /// copied to a list first because the loop writes to the same dictionary. Flags not set here,
    /// such as openChestTutorial or championArenaTutorial, keep their values.
    /// </summary>
    public void SwitchOff()
    {
        foreach (var key in tutorials.Keys.ToList())
        {
            tutorials[key] = true;
            tutorialStreams[key].Dispose();
        }

        speedUpChestTutorial = true;
        randomExploreAfterFight = true;
        randomExploreTutorial.value = true;
        randomEffectInit.value = true;
        randomEffectTutorial.value = true;
        randomEffectUITutorial.value = true;
        randomDeckTutorial = true;
        petInBattleTutorial.value = true;
        questTutorial = true;
        dungeonTutorial = true;
        boosterTutorial.value = true;
        buildButtonsEnabled.value = true;
        endPetBattleTutorial.value = true;
        randomDeckTutorialInFight = true;
        speedUpChestTutorialStream.Dispose();
    }
    
    /// <summary>
    /// Returns the id that follows lastBoosterUsedId, wrapping to the first. Example with [a, b,
    /// c]: a last id of b gives index 1 and returns c. A last id of c gives 3, which is not below
    /// 3, so it returns a. An unknown last id gives -1 and returns a. An empty list returns null.
    /// </summary>
    public static string GetBoosterId(PrimalBody body, List<string> ids)
    {
        if (ids.Count < 1)
            return ids.FirstOrDefault();

        var index = ids.IndexOf(body.tutorialCustomTrigger.lastBoosterUsedId);
        return index + 1 < ids.Count ? ids[index + 1] : ids[0];
    }
    
    /// <summary>
    /// Sets up two booster prompts, both fired when the player's relative HP drops below 0.3 during
    /// a battle. While chapter 0 is incomplete, GiveBoosterChaptOne plays on a retried level after
    /// marker 2. Once chapter 0 is complete, BoosterTutorial plays once.
    /// </summary>
    private void BindBoosterTutorial(PrimalBody primalBody)
    {
        var innerCollect = new ConnectionCollector();
        var hpCollector = new ConnectionCollector();

        if (!primalBody.chapters[0].completed.value)
        {
            innerCollect += primalBody.instanceController.levelPrepared.Listen(val =>
            {
                // Each level preparation drops the previous level's HP listener, so at most one is
                // active.
                hpCollector.DisconnectAll();

                if (primalBody.chapters[0].completed.value)
                {
                    if (boosterTutorial.value)
                    {
                        innerCollect.DisconnectAll();
                    }
                    return;
                }

                // No prompt is given when the instance already holds consumables.
                if (primalBody.instanceController.consumables.Any())
                    return;

                var markers = primalBody.chapters[0].markers;
                // Example: marker 2 beaten, current level unbeaten with attemptCount 1, and HP
                // falls to 0.25 in battle. GiveBoosterChaptOne is pushed once, and isUse blocks
                // repeats within that level.
                if (markers[2].beaten && !val.beaten && val.attemptCount > 0)
                {
                    var isUse = false;
                    hpCollector += primalBody.instanceController.player.hpRelative.Where(hp =>
                            hp < 0.3f && primalBody.instanceController.battleOngoing && !isUse)
                        .Listen(hp =>
                        {
                            primalBody.instanceController.PushCommand(
                                new Actions.Cutscene("GiveBoosterChaptOne"), false);
                            boosterTutorial.value = true;
                            isUse = true;
                        });
                }
            });
        }

        if (!boosterTutorial.value)
        {
            // Attached only while the flag is false. The Where clause still requires a completed
            // chapter 0, so the listener stays idle before that.
            innerCollect += primalBody.instanceController.player.hpRelative.Where(
                    val => val < 0.3f && !boosterTutorial.value && primalBody.chapters[0].completed.value &&
                           primalBody.instanceController.battleOngoing)
                .Listen(val =>
                {
                    primalBody.instanceController.PushCommand(new Actions.Cutscene("BoosterTutorial"), false);
                    innerCollect.DisconnectAll();
                    boosterTutorial.value = true;
                });
        }
    }
    
    /// <summary>
    /// Pushes WannaRessurrect once when HP drops below 0.01 during a battle, except on chapter 0
    /// markers 0 to 2. markerInd is -1 when the level is not a MarkerState of chapter 0, and such
    /// levels qualify.
    /// </summary>
    private void BindWannaRessurrectTutorial(PrimalBody primalBody)
    {
        var innerCollect = new ConnectionCollector();

        if (!wannaRessurrectTutorial.value)
        {
            innerCollect += primalBody.instanceController.player.hpRelative.Where(val =>
                {
                    var markerInd = primalBody.chapters[0].markers.IndexOf(
                        primalBody.instanceController.level as MarkerState);
                    return val < 0.01f && !wannaRessurrectTutorial.value && primalBody.instanceController.battleOngoing &&
                        (markerInd == -1 || markerInd > 2);
                })
                .Listen(val =>
                {
                    var cutscene = new Actions.Cutscene("WannaRessurrect");
                    primalBody.instanceController.PushCommand(cutscene, false);
                    innerCollect.DisconnectAll();
                });
        }
    }
}
