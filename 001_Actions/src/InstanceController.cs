/*
 * Runs a single battle. It sets up the player, deck, consumables, effects and subscriptions for a
 * level, then moves the fight forward in fixed steps until a finish coroutine either returns to
 * the menu or restarts the level. Input and scripted events enter as BattleActions through
 * PushCommand, which queues them and records player inputs into a replay and a command history.
 * Step takes the front of commandsQueue, and ExecuteAction prepares and applies it. Any
 * long-running part stays in executingCurrently until its process finishes and actionDone fires.
 * Tick advances the executers, monster time and mana, and halts time while time-blocking actions
 * or ability activations run. Fight must run before stepping, because it seeds the random
 * generator, builds the replay and subscribes the finish handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

public class InstanceController : Root<PrimalBody, PrimalBody>
{
    /// <summary>
    /// Per-battle player state; PrepareForFight resets its health, mana and death flags, and the
    /// death handling reads health and notFirstDeadInBattle.
    /// </summary>
    public Player player = new Player();

    public Stream<BattleResult> levelFinished = new Stream<BattleResult>();
    public OnceEmptyStream levelStarted = new OnceEmptyStream();
    public Stream<ILevelState> levelStagePrepared = new Stream<ILevelState>();
    public Stream<ILevelState> levelPrepared = new Stream<ILevelState>();
    public EmptyStream packCombatStarted = new EmptyStream();
    public Stream<List<MonsterInformation>> packAppeared = new Stream<List<MonsterInformation>>();
    public Stream<LevelSteps> levelFailed = new Stream<LevelSteps>();
    /// <summary>
    /// Setting this to true is what ends a battle: Fight subscribes once to its first true value
    /// and starts ProcessLevelFinished.
    /// </summary>
    public Cell<bool> finished = new Cell<bool>();

    /// <summary>
    /// Starts at false when the controller is created.
    /// </summary>
    public Cell<bool> isRewardTaken = new Cell<bool>(false);
    /// <summary>
    /// Replaced with a fresh multiplier of 1 in every PrepareForFight, so bonuses from an earlier
    /// battle do not carry over.
    /// </summary>
    public MultiplicativeSubstance resourceBonusMultiplier = new MultiplicativeSubstance(1f);
    /// <summary>
    /// Sent by PushCommand for every queued action unless silent is set, so it does not fire for
    /// actions rejected as duplicates or singletons.
    /// </summary>
    public Stream<BattleAction> pushedAction = new Stream<BattleAction>();
    /// <summary>
    /// Fires inside ExecuteAction after Prepare and before the interrupted and Forbidden checks, so
    /// listeners can still affect whether the action applies.
    /// </summary>
    public Stream<BattleAction> actionPrepare = new Stream<BattleAction>();
    public Stream<UniRx.Tuple<BaseAbility, int>> abilitySuccesfullyInvoked = new Stream<UniRx.Tuple<BaseAbility, int>>();
    public Stream<BaseAbility> abilitySuccesfullyUsed = new Stream<BaseAbility>();
    public Stream<EnemyEffect> enemyDotEffectPrepare = new Stream<EnemyEffect>();
    /// <summary>
    /// Fires either at once for InstantActions or from Step when a tracked process finishes; it
    /// does not fire for actions that were interrupted or forbidden.
    /// </summary>
    public Stream<BattleAction> actionDone = new Stream<BattleAction>();
    public Cell<StageAction> currentAction = new Cell<StageAction>();
    /// <summary>
    /// Filters actionPrepare down to actions of type T and casts them; each call builds a new
    /// filtered stream.
    /// </summary>
    public IStream<T> ActionsOfTypePreparing<T>() where T : class
    {
        return actionPrepare.Where(act=>act is T).Select(act=>act as T );
    }
    /// <summary>
    /// Same filtering as ActionsOfTypePreparing, applied to completed actions from actionDone.
    /// </summary>
    public IStream<T> ActionsOfTypeDone<T>() where T : class
    {
        return actionDone.Where(act=>act is T).Select(act=>act as T );
    }
    /// <summary>
    /// Built on first access and cached in damageDone_, so every caller shares one filtered stream
    /// over actionDone.
    /// </summary>
    public IStream<Actions.DamageEnemies> damageDone
    {
        get
        {
            return damageDone_ ?? (damageDone_ = actionDone.Where(act=>act is Actions.DamageEnemies).Select(act => (Actions.DamageEnemies)act));
        }
    }
    IStream<Actions.DamageEnemies> damageDone_;
    /// <summary>
    /// Starts at -1 and is set to 0 by PrepareForFight; ViewActionWithTimeShift uses it as an index
    /// into actions.
    /// </summary>
    public Cell<int> progress = new Cell<int>(-1);

    /// <summary>
    /// Indexed by progress in ViewActionWithTimeShift; ClearAbilities empties it.
    /// </summary>
    public List<StageAction> actions = new List<StageAction>();
    public BioCollection<TutorialUtils.CombatTrigger> triggers = new BioCollection<TutorialUtils.CombatTrigger>();
    public AbilityController abilityController = new AbilityController();
    public PassiveController passivesController = new PassiveController();
    public EnemyController enemies = new EnemyController();
    public BioCollection<Consumable> consumables = new BioCollection<Consumable>();
    public BioProcessor<HitResult> globHitProcessor = new BioProcessor<HitResult>();
    public BioProcessor<HitResult> meleeHitProcessor = new BioProcessor<HitResult>();
    public BioProcessor<HitResult> playerHitProcessor = new BioProcessor<HitResult>();
    public Stream<HitResult> hitConfirmed = new Stream<HitResult>();
    public Cell<float> hitPlayer = new Cell<float>();
 
    public BioProcessor<HitResult> critRolled = new BioProcessor<HitResult>();
    
    /// <summary>
    /// The monster, action and third executers are all disposed in ClearAbilities; Tick drives
    /// actionExecuter with the given dt and the third one with timeStep, while PushTime drives
    /// monsterExecuter.
    /// </summary>
    public Executer monsterExecuter = new Executer();
    public Executer actionExecuter = new Executer();
    public Executer whatevewExecuter = new Executer();

    public AdditiveSubstance manaCostAdditive = new AdditiveSubstance();
    /// <summary>
    /// Per-colour cost modifiers; the dictionary type suggests an entry is made on first lookup of
    /// a colour.
    /// </summary>
    public DictionaryAutoCreateIfNotExist<CollorType, AdditiveSubstance> additionalCardCostForColor = new DictionaryAutoCreateIfNotExist<CollorType, AdditiveSubstance>();

    public BioCollection<InstanceEffect> effects = new BioCollection<InstanceEffect>();
    public Stream<InstanceEffect> instanceEffectPushed = new Stream<InstanceEffect>();
    
    public MainHud hud;
    public EnvironmentController enviroment;
    public IVisualsManager view;
    
    public BoolCell armsAreVisible = new BoolCell(false);
    public BoolCell armsWaiting = new BoolCell(false);

    /// <summary>
    /// Kills in the current battle; FinishLevel adds it into the level's per-slot kill counters.
    /// </summary>
    public int killCount = 0;
    public float swapSpeed = 0.5f;
    public CombatPlayer combatPlayer;
    /// <summary>
    /// Pending actions; PushCommand appends or prepends to it and Step dispatches from its front.
    /// </summary>
    public List<BattleAction> commandsQueue = new List<BattleAction>();
    /// <summary>
    /// Owns the subscriptions made for one battle; PrepareForFight disconnects all of them before
    /// adding new ones, so listeners from a previous battle stop firing.
    /// </summary>
    public ConnectionCollector inGameCollector = new ConnectionCollector();
    public AggregatorStream squadDt = new AggregatorStream(.1f);
    public Stream<float> monsterDt = new Stream<float>();
    public AggregatorStream dotDt = new AggregatorStream(.2f);
    public EmptyStream anyTouch = new EmptyStream();
    public EmptyStream introsDone = new EmptyStream();
    public Stream<UniRx.Tuple<Unit, CollorType>> effectResisted = new Stream<UniRx.Tuple<Unit, CollorType>>();
    public Stream<EnemyEffect> appliedEnemyEffect = new Stream<EnemyEffect>();
    public Stream<EnemyAbility> startCastingEnemyAbility = new Stream<EnemyAbility>();
    public Stream<string> specialActions = new Stream<string>();
    public Cell<float> minDamageBuff = new Cell<float>();
    public FloatCell timeDamageBuffX = new FloatCell(1f);
    public static bool imba = false;
    public static float damageX;

    public const float manaEpsilon = 0.05f;
    public IProcessExecution currActionCoroutine;
    /// <summary>
    /// The level being fought, set in PrepareForFight and read by rewards, FinishLevel and the
    /// finish coroutine.
    /// </summary>
    public ILevelState level;
    public LevelSteps levelSteps;
    public CutsceneDescription queuedCutscene;
    public ForwardAccumulator enemyCharge;
    public bool chestReceived;
    public LevelReplay remoteReplay;

    public GameMode mode = GameMode.Any;
    public RewardPack collectedRewards = new RewardPack();

    public enum BattleTypeDamage
    {
        TimeDamage,
        ManaDamage
    }

    /// <summary>
    /// Static, so the selected damage type is shared by every controller; it starts as ManaDamage.
    /// </summary>
    public static Cell<BattleTypeDamage> damageTypeCell = new Cell<BattleTypeDamage>(BattleTypeDamage.ManaDamage);

    /// <summary>
    /// Set to -1 by PrepareForFight; listeners react only to values above 0, which count completed
    /// waves.
    /// </summary>
    public Cell<int> waveComplete = new IntCell(0);
    public MultiplicativeSubstance manaPerSecond = new MultiplicativeSubstance();
    public AdditiveSubstance timeBeforeDeathWindow = new AdditiveSubstance(0);

    /// <summary>
    /// Replaced in Fight with a generator seeded from the clock or from a master controller, so
    /// every random helper below draws from that seed.
    /// </summary>
    public Utils.RandomGenerator random = new Utils.RandomGenerator(0, "ic");
	
    /// <summary>
    /// Actions whose coroutine is still running, each paired with the process that runs it; Step
    /// removes entries once their process reports finished.
    /// </summary>
    public List<UniRx.Tuple<IProcessExecution, BattleAction>> executingCurrently = new List<UniRx.Tuple<IProcessExecution, BattleAction>>();
    /// <summary>
    /// True when any running action or any queued command has suspendBlindOnes set.
    /// </summary>
    public bool suspended
    {
        get
        {
            return executingCurrently.Any(val => val.Item2.suspendBlindOnes || commandsQueue.Any(val2 => val2.suspendBlindOnes));
        }
    }

    public Dictionary<string, bool> consumablesUsed = new Dictionary<string, bool>();

    public LevelReplay replay = new LevelReplay();

    /// <summary>
    /// Combined flag; Step skips all logic and Tick stops advancing time while it is true.
    /// PrepareForFight replaces it, and the finish coroutine sets it at the end of a battle.
    /// </summary>
    [JsonIgnore] public OrSubstance paused = new OrSubstance();
    [JsonIgnore] public OrSubstance stopTime = new OrSubstance();
    /// <summary>
    /// True when the queue holds at least one command that is neither a mob ability nor a
    /// DamagePlayer action.
    /// </summary>
    public bool busy
    {
        get { return commandsQueue.Count(val => !val.IsMobAbility() && !(val is Actions.DamagePlayer)) > 0; }
    }
    
    /// <summary>
    /// True while any queued command is not an input action; Step waits for this to clear before it
    /// declares the battle over or repositions enemies.
    /// </summary>
    public bool processing
    {
        get { return commandsQueue.Any(val => !val.IsInputAction()); }
    }

    /// <summary>
    /// Each read draws a new value from random and advances its sequence.
    /// </summary>
    public float randomValue
    {
        get { return random.NextFloat(); }
    }
    public int RandomRange(int from, int toExclusive)
    {
        return random.Range(from, toExclusive);
    }
    public float RandomRange(float from, float to)
    {
        return random.Range(from, to);
    }
    /// <summary>
    /// True only while the battle is running and no enemy is alive.
    /// </summary>
    public bool killAllEnemies
    {
        get { return battleOngoing && enemies.aliveEnemies.Count == 0; }
    }
    /// <summary>
    /// Draws from [from, toExclusive) until the result differs from but. With fewer than two values
    /// it returns 0 outright, so from 3 to 4 gives 0 rather than 3. From 0 to 3 with but 1 yields 0
    /// or 2.
    /// </summary>
    public int RandomButNot(int from, int toExclusive, int but)
    {
        if (toExclusive - from < 2) {
            return 0;
        }
        while (true)
        {
            var candidate = RandomRange(from, toExclusive);
            if (candidate != but) return candidate;
        }
    }

    /// <summary>
    /// random.Range(0, 2) gives 0 or 1, so this is true when the draw is 0.
    /// </summary>
    public bool randomBool
    {
        get { return random.Range(0, 2) == 0; }
    }

    /// <summary>
    /// Reset to false by PrepareForFight; Step only passes a non-zero time step to Tick while it is
    /// true.
    /// </summary>
    public BoolCell combatOngoing = new BoolCell(false);

    public Executer executer = new Executer();

    [JsonIgnore]
    private Dictionary<string, string> _healthAfterWave = new Dictionary<string, string>();

    public int cachedMonsterLevel;

    /// <summary>
    /// Set by Resurect when a resurrection is granted and reset by PrepareForFight.
    /// </summary>
    public Cell<bool> resurectionUsed = new BoolCell();

    /// <summary>
    /// Rolls the hit against a living target and applies the outcome to this controller; null or
    /// dead targets are ignored.
    /// </summary>
    public void ApplyHit(HitInfo i, Unit target)
    {
        if (target != null && target.isAlive)
        {
            var hit = i.Roll(target, this);
            hit.Apply(this);
        }
    }

    /// <summary>
    /// The controller counts as alive exactly while battleOngoing is set.
    /// </summary>
    public override bool isAlive
    {
        get { return battleOngoing; }
    }


    /// <summary>
    /// Tutorial or simulation mode can set silent; while it is true, PushCommand still queues
    /// actions but skips the replay and the pushedAction stream.
    /// </summary>
    private bool didPostProcess;
    public bool silent = false;
    public bool inputHappened;
    public bool blockInput = false;
    public List<long> commandHistory = new List<long>();


    /// <summary>
    /// Fixed step length; Step hands it to Tick whenever combat runs and time is not stopped.
    /// </summary>
    public float timeStep = 0.04f;
    /// <summary>
    /// Uses the clock's current second as the seed, or the master controller's seed so both produce
    /// the same random sequence. The replay keeps now.Second as its seed. PrepareForFight must run
    /// after the replay is rebuilt, because it passes the new replay to the card selection action.
    /// </summary>
    public void Fight(ILevelState inLevel, InstanceController master = null)
    {
        var now = root.GetNow();
        random = new Utils.RandomGenerator(master == null ? now.Second : master.random.GetSeed(), "ic");
        random.logger = root.logger;
        
        var levelSteps = inLevel.GetInfo();
        replay = new LevelReplay()
        {
            levelId = inLevel.GetDesc().numericId,
            locationId = levelSteps.source.instanceNumericId,
            randomSeed = now.Second,
            mode = levelSteps.gameMode
        };
        
        PrepareForFight(inLevel);
        cachedMonsterLevel = root.GetMonsterLevel(inLevel.GetInfo().source.packDifficulty,
                                                   inLevel.GetInfo().gameMode, inLevel);
        
        
        root.logger.Log("ic.cachedMonsterLevel " + cachedMonsterLevel, false); 

        // Subscribed after PrepareForFight, which disconnected the collector, so this handler
        // lasts for the current battle. It fires only on the first true value of finished.
        inGameCollector.add = finished.Where(f => f).Once().Listen(f =>
        {
            currActionCoroutine = executer.Execute(ProcessLevelFinished(inLevel));
        });
    }

    /// <summary>
    /// For steps whose pack comes from a RandomLevelPackProvider, assigns a fresh level to each
    /// cached monster from the level's difficulty and mode.
    /// </summary>
    public void RefreshMonsterLevel(ILevelState inLevel, LevelSteps info)
    {
        var allRandDescs = info.steps.Select(val => val.packDescription).OfType<RandomLevelPackProvider>();
        var monstersToRefresh = allRandDescs.SelectMany(val => val.cached);
        
        foreach (var monster in monstersToRefresh)
        {
            monster.level = root.GetMonsterLevel(info.source.packDifficulty, info.gameMode, inLevel);
        }
    }


    /// <summary>
    /// Resets every per-battle piece of state, builds the hand and consumables, queues opening
    /// actions and subscribes the battle listeners. The simulation flag only skips the camera and
    /// location setup.
    /// </summary>
    public void PrepareForFight(ILevelState inLevel, bool simulation = false, LevelReplay remoteReplay = null)
    {
        if (inLevel.GetDesc().locationType == LocationType.RandomLevel)
        {
            RefreshMonsterLevel(inLevel, inLevel.GetInfo());
        }
        
        // stopTime and paused are replaced rather than cleared, which drops any handles still held
        // against the old objects.
        stopTime = new OrSubstance();
        _healthAfterWave.Clear();
        levelSteps = inLevel.GetInfo();
        battleOngoing = true;

        inGameCollector.DisconnectAll();

        // ClearAbilities empties commandsQueue and disposes the executers, so it runs before the
        // queue is used for this battle's opening actions.
        ClearAbilities();
        level = inLevel;
        commandsQueue.Clear();
        commandHistory = new List<long>();
        mode = levelSteps.gameMode;
        combatPlayer = new CombatPlayer(levelSteps);
        
        tickCount = 0;

        enemies.Clear(true);
		
        progress.value = 0;
        waveComplete.value = -1;
        killCount = 0;
        
        paused = new OrSubstance();
        finished.value = false;
        player.dead.value = false;
        player.notFirstDeadInBattle.value = false;
        combatOngoing.value = false;
        armsAreVisible.value = false;
        armsWaiting.value = false;
        doneWithIntros = false;
        monsterSpawned = false;
        dotDt.Clear();
        squadDt.Clear();
        resourceBonusMultiplier = new MultiplicativeSubstance(1);
        manaPerSecond = new MultiplicativeSubstance(root.gameData.battleDesign.manaRecoveryPerSecond);
        resurectionUsed.value = false;

        HandProvider info;

        // The selected deck is used only when the level neither asks for an empty hand nor
        // overrides the deck. Otherwise the hand comes from the override's card ids, or from an
        // empty list when the override is null.
        if (!levelSteps.source.emptyHand &&
            (levelSteps.source.deckOverride == null || levelSteps.source.deckOverride.Count == 0))
        {
            // Cloning each ability container keeps battle changes off the deck's stored cards.
            info = new BuildProvider(root.selectedDeck.value
                .currBuild(CardType.Ability).Where(val => val.value != null)
                .Select(c => root.CloneAbilityContainer(c.value as AbilityContainer)).ToList(),
                player.playerDeckOverrideSize.value);
        }
        else
        {
            var deck = levelSteps.source.deckOverride != null
                           ? levelSteps.source.deckOverride
                                 .Select(card => (root.MaterializeCard(root.abilityPrototypes.First(val => val.id == card)) as AbilityContainer).implementation).ToList()
                           : new List<BaseAbility>();
            info = new TutorialProvider(deck, levelSteps.source.cardCount);

            player.mana.value = levelSteps.source.startingMana;
        }

        consumables.Clear();
        consumables.AddRange(
            root.selectedDeck.value
                .currBuild(CardType.Consumable).Where(c => c.value != null)
                .Select(val => (val.value as ConsumableContainer).implementation));
        // Every equipped consumable starts the battle as unused, keyed by its id.
        consumablesUsed.Clear();
        foreach (var c in consumables)
        {
            consumablesUsed[c.id] = false;
        }

        // Starting mana and health are derived from design data plus the player's modifiers; for
        // example, 100 max HP with a 0.8 multiplier starts at 80.
        player.mana.value = root.gameData.battleDesign.battleStartMana + player.additionalManaOnStart.value;
        player.health.value = player.maxHp.value * player.startingHealthMultiplier.value;

        // Random-deck levels skip the normal build and passives and instead queue a card selection
        // window that receives the remote and local replays.
        if (levelSteps.source.locationType != LocationType.RandomDeck)
        {
            abilityController.ProvideBuildAndDraw(root.selectedDeck.value, info);
            passivesController.ActivatePassives(root.selectedDeck.value);

            string[] toShow = passivesController.GetPetIds();

            if (toShow.Length > 0)
            {
                PushCommand(new Actions.PetIntroShow(toShow));
            }
        }
        else
        {
            PushCommand(new Actions.ShowCardSelectionWindow(remoteReplay, replay));
        }

        foreach (var battleEffect in levelSteps.source.battleEffects)
        {
            // Clones a prototype per listed effect; FirstOrDefault gives null for an unknown id.
            var effect = Utils.Clone(_gd.instaceEffectPrototypes.FirstOrDefault(val => val.id == battleEffect.id));
            PushEffect(effect);
        }

        var islandLevel = inLevel as IIslandEffect;
        if (islandLevel != null)
        {
            foreach (var battleEffect in islandLevel.effects)
            {
                var effect = Utils.Clone(_gd.instaceEffectPrototypes.FirstOrDefault(val => val.id == battleEffect));
                root.logger.Log("Applied island effect " + battleEffect + " is null:" + (effect == null));
                PushEffect(effect);
            }
        }

        if (inLevel is MarkerState)
        {
            var marker = inLevel as MarkerState;
            // The resource bonus applies only when the marker's bonus is active and the marker has
            // not been beaten.
            if (marker.bonusActivated.value && !marker.beaten)
            {
                resourceBonusMultiplier.Affect(this, _gd.battleDesign.bonusResourceTimerMultiplier);
            }
        }

        root.logger.Log("Current instance effects: " + effects.FormatEach(effect => effect.GetType().FullName));

        // Subscribes levelStarted to the first completed input action of the battle.
        SendStartStream();
        inGameCollector.add = hitConfirmed.Listen(hit =>
        {
            // Each confirmed weapon hit costs stamina, with a floor of 0, and restarts the
            // regeneration delay.
            if (hit.info.sourceDamage == sourceHitDamage.weapon)
            {
                player.stamina.value = Math.Max(player.stamina.value - root.gameData.battleDesign.staminaPerHit, 0);
                player.staminaRegenDelay = root.gameData.battleDesign.staminaRegenDelay;
            }
        });

        inGameCollector.add = waveComplete.Bind(val => level.waveComplete = val);

        // Stops a finish coroutine left from a previous battle so it cannot act on the new one.
        if (currActionCoroutine != null)
        {
            currActionCoroutine.Stop();
            currActionCoroutine = null;
        }

        if (!simulation)
        {
			view.SetLocation(levelSteps.source.locationId);
            view.SetCamera(new CameraState(), 0);
        }

        inGameCollector.add = introsDone.Listen(() =>
        {
            hud.BindToCombat(this);
            hud.ShowUIFade(true, false);
        });

        // Records rounded relative health for each wave above 0. Dictionary.Add throws if the same
        // wave number is reported twice in one battle.
        inGameCollector.add = waveComplete.Bind(val =>
        {
            if (val > 0)
            {
                _healthAfterWave.Add(string.Format("health w{0}", waveComplete.value),
                                     string.Format("{0}", System.Math.Round(player.hpRelative.value, 2)));
            }
        });

        AnalyticsUtils.SendDevFightAnalitic(level, false);
        view.PrepareForFight(this);

        // When a swap without a target and with a false flag, or a full invulnerability effect,
        // happens while a mob ability is running, all queued ability activations are dropped once
        // the next mob ability finishes.
        inGameCollector.add = enemies.swapStream.Where(s => s.Item3 == null && !s.Item4)
            .MergeWith(appliedEnemyEffect.Where(e => e is FullInvulnerability)).Where(() => executingCurrently.Any(e => e.Item2 is Actions.MobAbility))
            .Listen(() =>
            {
                this.ActionsOfTypeDone<Actions.MobAbility>().Once().Listen(() =>
                {
                    commandsQueue.RemoveAll(c => c is Actions.ActivateAbility);
                    Logger.Say("Clear Ability Queue");
                }).AddTo(inGameCollector);
            });

        collectedRewards = new RewardPack();
        levelPrepared.Send(level);
        blockInput = false;


        // Wave rewards apply only to event slots, and only if at least one chest slot is empty
        // when the battle is prepared.
        var eventSlot = level as EventSlot;
        if (eventSlot != null)
        {
            if (root.chestSlotStatus.Any(cell => cell.status.value == ChestSlotStatus.Empty))
            {
                inGameCollector.add = waveComplete.Bind(wave =>
                {
                    if (wave <= 0)
                    {
                        return;
                    }

                    // Picks the last reward entry whose level equals the completed wave and passes
                    // an empty chest id when none matches; the reward window is put at the front
                    // of the queue.
                    var tuple = eventSlot.GetRewardList().FindLast(tuple1 => tuple1.Level == wave);
                    PushCommand(new Actions.ShowWaveReward(wave, tuple != null ? tuple.Chest : String.Empty), true);
                });
            }
        }


        // -1 when the level is not among the first chapter's markers.
        var markerIndex = root.chapters[0].markers.IndexOf(level as MarkerState);
        // Ends the battle in defeat once. It fires when health drops below 1 and either a death
        // has already happened or the resurrection tutorial is off on one of the first three
        // markers. It also fires when the second-death flag turns true while health is already
        // below 1.
        inGameCollector.add = player.health.WhenOnce(h =>h < 1f && (player.notFirstDeadInBattle.value || (!root.tutorialCustomTrigger.wannaRessurrectTutorial.value && markerIndex != -1 && markerIndex < 3) )).MergeWith(player.notFirstDeadInBattle.WhenOnce(val => val && player.health.value < 1)).Listen(() =>
        {
            SoundManager.PlaySoundUI("YouAreDead");
            player.dead.value = true;
            finished.value = true;
            ClearEffects();
            ClearLastInput();
            commandsQueue.Clear();
        });
    }

    /// <summary>
    /// Drops queued input actions; for each queued ability or consumable use it also removes the
    /// latest matching replay entry, so the replay matches what actually ran.
    /// </summary>
    public void ClearLastInput()
    {
        commandsQueue.RemoveAll(val =>
        {
            if (val is Actions.ActivateAbility)
            {
                replay.RemoveLast(InputType.ActivateAbility);
            }
            if (val is Actions.UseConsumable)
            {
                replay.RemoveLast(InputType.ActivateConsumable);
            }

            return val is InputAction;
        });
    }

    /// <summary>
    /// Stored through collect, not inGameCollector, so PrepareForFight's DisconnectAll does not
    /// remove it.
    /// </summary>
    private void SendStartStream()
    {
        collect = actionDone.Where(val => val is InputAction).Once().Listen(val => levelStarted.Send());
    }

    /// <summary>
    /// Queues an action at the end, or at the front when toBeginning is set. Null actions are
    /// rejected. With exclusive set, a second action of the same runtime type is also rejected.
    /// </summary>
    public void PushCommand(BattleAction action, bool toBeginning = false, bool exclusive = false,
                            bool serverIgnore = false)
    {
        if (action == null || exclusive && commandsQueue.Any(val => val.GetType() == action.GetType()))
        {
            return;
        }

        // Only one SingletonAction may be queued or running at a time; later ones are dropped.
        if (action is SingletonAction)
        {
            if (commandsQueue.ContainsAny(battleAction => battleAction is SingletonAction)
                || executingCurrently.ContainsAny(ex => ex.Item2 is SingletonAction))
            {
                return;
            }
        }

        if (!toBeginning) commandsQueue.Add(action);
        else commandsQueue.Insert(0, action);

        if (silent) return;

        // Either the action's own serverIgnore flag or the parameter keeps it out of the replay
        // and command history.
        if (!action.serverIgnore && !serverIgnore)
        {
            AddToReplay(action);
        }

        pushedAction.Send(action);
    }

    /// <summary>
    /// Records inputs with the current tickCount and adds a number to commandHistory, which the
    /// finish coroutine hashes for the server check. For example, ability hash 500 pushed at tick
    /// 12 records 512.
    /// </summary>
    private void AddToReplay(BattleAction action)
    {
        if (action is Actions.ActivateAbility)
        {
            int hashId = (action as Actions.ActivateAbility).abilHash;
            replay.AddAction(InputType.ActivateAbility, hashId, tickCount);
            commandHistory.Add(hashId + tickCount);
            root.logger.Log("ActivateAbility: " + (action as Actions.ActivateAbility).abilHash + " -- " + tickCount);
        }
        else if (action is Actions.UseConsumable)
        {
            int id = (action as Actions.UseConsumable).item.numericId;
            replay.AddAction(InputType.ActivateConsumable, id, tickCount);
            commandHistory.Add(id + tickCount);
            root.logger.Log("ActivateConsumable: " + id +  " -- " + tickCount);
        }
        else if (action is Actions.BattleForceExit)
        {
            replay.AddAction(InputType.BattleForceExit, -1, tickCount);
            commandHistory.Add(tickCount);
            root.logger.Log("BattleExit:  -- " + tickCount);
        }
        else if (action is Actions.ShowMonsterInfo)
        {
            replay.AddAction(InputType.ShowMonsterInfo, -1, tickCount);
            commandHistory.Add(tickCount);
            root.logger.Log("ShowMonsterInfo:  -- " + tickCount);
        }
        else if (action is Actions.ShowCardInfo)
        {
            replay.AddAction(InputType.ShowCardInfo, -1, tickCount);
            commandHistory.Add(tickCount);
            root.logger.Log("ShowCardInfo:  -- " + tickCount);
        }
        else if (action is Actions.PauseGame)
        {
            replay.AddAction(InputType.Pause, -1, tickCount);
            commandHistory.Add(tickCount);
            root.logger.Log("PauseGame:  -- " + tickCount);
        }
        else if (action is Actions.ShowWaveReward)
        {
            replay.AddAction(InputType.ShowWaveReward, -1, tickCount);
            commandHistory.Add(tickCount);
            root.logger.Log("ShowWaveReward:  -- " + tickCount);
        }
        else
        {
            // Other actions enter only the command history, using a hash of their type name plus
            // the tick.
            commandHistory.Add(Utils.SimpleHash(action.GetType().Name) + tickCount);
            root.logger.Log(action.GetType() + ": -- " + tickCount);
        }
    }
    public bool inActionNow
    {
        get { return executingCurrently.Count > 0; }
    }
    /// <summary>
    /// One logic step: advances time, ends intros, detects the end of the battle, refreshes card
    /// effectiveness, dispatches the next queued command, retires finished processes, lets enemies
    /// act and handles player death.
    /// </summary>
    public void Step()
    {
        var freeze = stopTime.value;

        // Combat not running or time stopped still ticks, with dt 0, so executers driven by
        // timeStep keep advancing.
        Tick(combatOngoing.value && !freeze ? timeStep : 0f);

        // Intros end on the first step after monsters spawn where nothing before-battle is running
        // or queued; introsDone fires only once per battle.
        if (!doneWithIntros && monsterSpawned)
        {
            if (!executingCurrently.Any(a => a.Item2.beforeBattle))
            {
                if (!commandsQueue.Any(a => a.beforeBattle))
                {
                    introsDone.Send();
                    doneWithIntros = true;
                    Logger.Say("done with intros");
                }
            }
        }
        
        if (!paused.value)
        {
            // Because of short-circuit evaluation, combatPlayer.Next is called only once enemies
            // are done and nothing is queued or running. A false result means no step remains, so
            // rewards are created, unless already finished, and the step ends here.
            if (!enemies.battleOngoing && !processing && executingCurrently.Count == 0 && !combatPlayer.Next(this))
            {
                if (!finished.value)
                {
                    CreateRewardsGem();
                    CreateRewardsConsumables();
                    CreateChest();
                }

                return;
            }

            foreach (var ability in abilityController.hand)
            {
                // Highlighted abilities are always shown as effective; the others are checked
                // against the current state.
                if (abilityController.abilitiesHighlight.Contains(ability.id))
                {
                    ability.isEffective.value = Efficiency.effective;
                }
                else
                {
                    ability.CheckEffectiveness(this);
                }
            }

            if (!inActionNow && !processing)
            {
                enemies.Reposition();
            }

            // Drops queued pause requests once the level has no further steps and enemies are no
            // longer battling.
            if (commandsQueue.Count > 0 && commandsQueue.Any(val => val is Actions.PauseGame) && !combatPlayer.HasNextStep() && !enemies.battleOngoing)
            {
                commandsQueue.RemoveAll(val => val is Actions.PauseGame);
            }
            
            // Dispatches at most one command per step, only when no sequential action is running.
            // A front command with suspendBlindOnes also waits until nothing is running.
            if(commandsQueue.Count > 0)
            if (executingCurrently.Count(val=>val.Item2.sequential) == 0) 
                if (!commandsQueue.First().suspendBlindOnes || !inActionNow)
                    EvaluateAction(commandsQueue.Take(0));

            // Materialised with ToList before removal, since removing from executingCurrently
            // while enumerating the lazy query would throw.
            var m = executingCurrently.Where(val => val.Item1.finished).Select(val => val);
            foreach (var item in m.ToList())
            {
                actionDone.Send(item.Item2);

                if (item.Item2.NeedIncreaseTick())
                {
                    tickCount++;
                }
                executingCurrently.Remove(item);
            }

            // Enemy turns run only when nothing sequential is running and every queued sequential
            // command is an input action.
            if (executingCurrently.All(val => !val.Item2.sequential))
            {
                if (commandsQueue.All(val => !val.sequential || val is InputAction))
                {
                    enemies.enemyTurnController.ProcessQueue();
                }
            }

            enemies.TimeToAttackIfAnyoneInterestedDoingSo();

            // After the first death has been handled, health below 1 marks the player dead and
            // clears pending input.
            if (player.health.value < 1 && player.notFirstDeadInBattle.value)
            {
                player.dead.value = true;
                ClearLastInput();
            }

            // On a first death with the resurrection tutorial enabled, pending input is cleared
            // and the resurrection prompt is queued.
            if (player.health.value < 1 && !player.notFirstDeadInBattle.value && root.tutorialCustomTrigger.wannaRessurrectTutorial.value)
            {
                ClearLastInput();
                PushCommand(new Actions.ShowWannaResurrection());
            }
        }
    }

    /// <summary>
    /// Runs the action and, if it returns a coroutine process, starts it on executer and tracks it
    /// in executingCurrently so Step can retire it. The tick counter advances here for actions that
    /// ask for it, even when no process is returned.
    /// </summary>
    public ActionProcess EvaluateAction(BattleAction command)
    {
        var p = ExecuteAction(command);
        if (command.NeedIncreaseTick())
        {
            tickCount++;
        }
        if(p!=null)
            executingCurrently.Add(new UniRx.Tuple<IProcessExecution, BattleAction>(executer.Execute(p), command));
        return p;
    }

    /// <summary>
    /// Queues the end-of-level reward according to game mode. An already completed marker gets a
    /// reward without a chest, a tournament always gets a gold chest, and a random level stores its
    /// generated chest on the source. Other modes just finish. The return is false only for an
    /// already beaten level in the normal mode.
    /// </summary>
    private bool CreateChest()
    {
        levelSteps = level.GetInfo();

        var inFight = true;
        if (levelSteps.gameMode == GameMode.Any)
        {
            inFight = !level.beaten;
            var chest = level.GenerateChestStored();
            var state = level as MarkerState;
            if (state != null && state.progress.value == MarkerProgress.Complete)
            {
                PushCommand(new Actions.Reward());
            }
            else
            {
                PushCommand(new Actions.Reward(null, chest));
            }
        }
        else if (levelSteps.gameMode == GameMode.Tournament)
        {
            var chest = new ChestStored();
            chest.id = "GoldChest";
            chest.acquiredFrom = ChestSource.TournamentWin;
            PushCommand(new Actions.Reward(null, chest));
        }
        else if (levelSteps.gameMode == GameMode.Random)
        {
            levelSteps.source.chest = level.GenerateChestStored();
            PushCommand(new Actions.Reward(null,levelSteps.source.chest,levelSteps.source.id == "TutorialRandomLevel"));
        }
        else finished.value = true;

        return inFight;
    }

    /// <summary>
    /// Puts generated gem rewards at the front of collectedRewards for an unbeaten normal level or
    /// any event slot. Modes not matched set finished. It returns false for beaten normal levels,
    /// tournaments and random levels.
    /// </summary>
    public bool CreateRewardsGem()
    {
        levelSteps = level.GetInfo();

        var inFight = true;
        if (levelSteps.gameMode == GameMode.Any)
        {
            inFight = !level.beaten;
            if (inFight)
            {
                var rewardGems1 = level.GenerateRewardGems();
                if (rewardGems1 != null)
                {
                    collectedRewards.items.Insert(0,rewardGems1);
                }
            }

        }
        else if (levelSteps.gameMode == GameMode.Tournament)
        {
            inFight = false;
        }
        else if (level is EventSlot)
        {
            var rewardGems1 = level.GenerateRewardGems();
            if (rewardGems1 != null)
            {
                collectedRewards.items.Insert(0, rewardGems1);
            }
        }
        else if (levelSteps.gameMode == GameMode.Random)
        {
            inFight = false;
        }
        else finished.value = true;

        return inFight;
    }

    /// <summary>
    /// Only event slots add consumable rewards, and only when the booster tutorial flag is set;
    /// without that flag it returns false at once.
    /// </summary>
    public bool CreateRewardsConsumables()
    {
        levelSteps = level.GetInfo();

        var inFight = true;

        if (!root.tutorialCustomTrigger.boosterTutorial.value)
        {
            inFight = false;
            return inFight;
        }

        if (levelSteps.gameMode == GameMode.Any)
        {
            inFight = false;
        }
        else if (levelSteps.gameMode == GameMode.Tournament)
        {
            inFight = false;
        }
        else if (level is EventSlot)
        {
            var rewarConsumables = level.GenerateRewardConsumables();
            if (rewarConsumables != null)
            {
                collectedRewards.items.Add(rewarConsumables);
            }
        } else if (levelSteps.gameMode == GameMode.Random)
        {
            inFight = false;
        }
        else finished.value = true;

        return inFight;
    }

    /// <summary>
    /// Prepares the action, lets listeners see it, then stops with null if it was interrupted or is
    /// forbidden. Instant actions apply and complete at once, and the rest return a process
    /// wrapping their coroutine.
    /// </summary>
    public ActionProcess ExecuteAction(BattleAction act)
    {
        act.Prepare(this);
        actionPrepare.Send(act);
        if (act.interrupted)
        {
            return null;
        }

        if (act.Forbidden(this))
        {
            return null;
        }

        act.Apply(this);
        root.logger.Log(" --Execute :: " + act.GetType() + " tick: " + tickCount, true);

        if (act is InstantAction)
        {
            actionDone.Send(act);
            return null;
        }

        return new ActionProcess(act.ApplyCoro(this), this, act.hideHands);
    }

    /// <summary>
    /// Empties abilities, triggers, effects and the queue and disposes three executers. The closing
    /// Tick(1) then runs one update with a one-second delta.
    /// </summary>
    public void ClearAbilities()
    {
        queuedCutscene = null;

        actions.Clear();
        triggers.Clear();
        abilityController.Clear();
        effects.Clear();

        commandsQueue.Clear();

        actionExecuter.Dispose();
        monsterExecuter.Dispose();
        whatevewExecuter.Dispose();
        Tick(1);
    }

    /// <summary>
    /// Clamps the result to [0, maxHp]; for example, 95 of 100 plus 10 gives 100, and 5 minus 10
    /// gives 0.
    /// </summary>
    public void ChangeHealth(float value)
    {
        player.health.value = MathUtil.Clamp(player.health.value + value, 0, player.maxHp.value);
    }

	public void ChangeMana(float value)
	{
		player.mana.value = MathUtil.Clamp(player.mana.value + value, 0, player.maxMana);
	}

    /// <summary>
    /// Caches scene singletons and builds the enemy effect templates keyed by runtime type; a later
    /// template of the same type replaces an earlier one. _gd is assigned after base.WakeUp, and
    /// PrepareForFight reads it.
    /// </summary>
    public override void WakeUp()
    {
        hud = MainHud.instance;
        view = VisualsManager.instance;
        enviroment = EnvironmentController.instance;

        player.health.value = player.maxHp.value;

        foreach (var enemyEffect in GameData.instance.enemyEffects)
        {
            enemyEffectsReferences[enemyEffect.GetType()] = enemyEffect;
        }

        base.WakeUp();

        collect = finished.Bind(b => root.logger.Log("ic finished " + b, false));
		_gd = root.gameData;
    }

	//ADVANCED

	public void PushEffect(InstanceEffect effect)
	{
		// An exclusive effect is added only if no effect of its type is present; otherwise the
		// existing one's timer restarts. The pushed stream fires in both cases.
		if (effect.exclusive)
		{
			var b = effects.AddIfNotContainsType(effect);
			if (!b)
			{
				effects.First(val => val.GetType() == effect.GetType()).timer.Restart();
			}

		} else
		{
			effects.Add(effect);
		}

		instanceEffectPushed.Send(effect);
	}

    //ACTIONS
    public void DamagePlayer(float damage)
    {
        ChangeHealth(-damage);
        root.logger.Log("player damage: " + damage + " to " + player.health.value);
    }

    //CALLBACKS
    public void FinishLevel(bool success, bool restart = false)
    {
        if (success)
        {
            root.unlockedMonsters.AddRange(levelSteps.source.unlockedMonsters);
            // Distinct removes duplicates left by adding the same unlocks again.
            root.unlockedMonsters = root.unlockedMonsters.Distinct().ToList();

            root.victoryCount.value++;
            if (!level.beaten)
            {
                foreach (var card in levelSteps.source.cardsRewardIcon)
                {
                    var c = root.MaterializeCard(card);
                    c.state.isNew.value = true;
                    root.AddToAvailableAndBuild(c);
                }
                var medal = collectedRewards.items.FirstOrDefault(val => val is RewardGems);
                if (medal != null) medal.Apply(root);

                var booster = collectedRewards.items.FirstOrDefault(val => val is RewardConsumables);
                if (booster != null) booster.Apply(root);
            }
        }
        else
        {
            root.defeatCount.value++;
        }
        

        // Adds one to each of the first killCount slots, appending slots as needed. For example,
        // [2,1] with three kills becomes [3,2,1].
        for (int i = 0; i < killCount; i++)
        {
            if (i < level.killCount.Count)
            {
                level.killCount[i]++;
            }
            else
            {
                level.killCount.Add(1);
            }
        }
        root.logger.Log("killcount: " + level.killCount.FormatEach(i => i + " "));

        var battleResult = new BattleResult()
        {
            victory = success,
            playerHp = player.health.value,
            level = levelSteps,
            killCount = killCount
        };

        abilityController.forceUse.value = null;

        GameController.instance.inBattle.value = false;
        MainMenu.inst.isActiveNodeDim = true;
        AnalyticsUtils.SendFightAnalitic(success, this, _healthAfterWave);
        executingCurrently.Clear();
        commandsQueue.Clear();

        // The result is sent before enemies, abilities and effects are cleared, so listeners still
        // see the battle state.
        levelFinished.Send(battleResult);
        enemies.Clear(true);
        ClearAbilities();
        ClearEffects();
        

        if (restart)
        {
            root.overrideNow = null;
            Restart();
        }
        else
        {
            EnvironmentController.instance.Clear();
            VisualsManager.instance.Clear();
            
            var controller = GameController.instance;
            var dead = player.health.value < 1f;
            
            // Dying on the first tutorial node restarts the level instead of returning to the
            // menu.
            if (dead && level.GetInfo().source.id == "TutorNode1")
            {
                Restart();
                return;
            }
            
            controller.GoMenu(success, dead, level);
            battleOngoing = false;
        }
    }

    /// <summary>
    /// Hides the scene, clears battleOngoing and enters the same level again through the game
    /// controller.
    /// </summary>
    private void Restart()
    {
        var controller = GameController.instance;
        controller.instanceScene.StopAnimationsSoftly();
        controller.ui.SetActive(true);
        controller.instanceScene.Show(false);
        battleOngoing = false;
        controller.GoInstance(level);
    }

    private GameData _gd;

    //CLEANING FUNC
    private void ClearEffects()
    {
        effects.Clear();
    }

    private bool isPushReward = false;
    /// <summary>
    /// Finish coroutine started when finished turns true. It freezes time, blocks input and sends
    /// the replay with the command history hash. It then plays the death or victory pause, runs a
    /// special death reward if any, shows the result or retry popup and calls FinishLevel.
    /// </summary>
    protected IEnumerator ProcessLevelFinished(ILevelState inLevel)
    {
        root.overrideNow = root.GetNow();
        // Held until the end of the coroutine so time stays stopped while the popups run.
        var tempHandleArmsAffect = stopTime.AffectUnsafe(true);

        blockInput = true;
        
        replay.isVictory = GetVictory();
        
        long hashClient = Utils.SimpleHash(GameController.instance.primalBody.instanceController.commandHistory);
        CheckBattle checkBattle = new CheckBattle()
        {
            combat = GameController.instance.primalBody.instanceController.replay.Serialize(),
            hashClient = hashClient
        };
        checkBattle.Send();
        
        var retryLevel = false;
        var isVictory = false;
        var canShowResult = true;
        
        Logger.Say("Logics loop exit;");

        //HIDE AND ANIM
        if (player.dead.value)
        {
            yield return view.GetWait(timeBeforeDeathWindow.value);
            
            var fx1 = view.ApplyEffectToSquad("player_death", null, false, 0.5f);

            yield return view.GetWait(1.5f);

            {
                // Waits for a touch or 1.5 seconds, whichever comes first; index 0 is the touch,
                // which ends the death effect early.
                WhoIsFirst skipReactOrToctItBattle = new WhoIsFirst(val =>
                {
                    if (val == 0)
                    {
                        fx1.SetTrigger("end");
                    }
                }, new WaitForStreamEvent(InputController.instance.touchDown), view.GetWait(1.5f));

                yield return skipReactOrToctItBattle;
            }

            yield return view.GetWait(0.2f);
            fx1.Recycle();

            if (level.GetInfo().source.id == "TutorNode1")
            {
                canShowResult = false;
            }
        }
        else
        {
            yield return view.GetWait(0.5f);
            
            // Victory means the level has no remaining step and enemies are no longer battling.
            isVictory = !combatPlayer.HasNextStep() && !enemies.battleOngoing;
        }

        //BATTLE END
        if (level is ISpecialVictory && !isVictory)
        {
            var deathReward = new Actions.DeathReward(level);
            yield return new CoroProcess(deathReward.ApplyCoro(this));
            // For special-victory levels, the run counts as won if the death reward left a chest
            // on the source.
            isVictory = level.GetInfo().source.chest != null;
        }

        if (canShowResult)
        {
            if (inLevel is EventSlot)
            {
                var window = PopupController.Show(PopupType.EventFightComplete, inLevel as EventSlot, true);
                yield return new WaitForStreamEvent(window.currentlyOpen.When(b => !b));
            }
            else
            {
                var window = (LevelRetry) PopupController.Show(PopupType.Retry, new UniRx.Tuple<ILevelState, bool>(level, isVictory), true);
                // The retry popup's answer is stored in retryLevel; a retry is passed to
                // FinishLevel as a non-success with restart.
                yield return new WaitForStreamEvent<bool>(window.result, retry => retryLevel = retry);
            }
        }

        FinishLevel(!retryLevel && isVictory, retryLevel);
        // Left paused after the result so Step and Tick stay idle until the next PrepareForFight
        // replaces paused.
        paused.AffectUnsafe(true);

        tempHandleArmsAffect.Dispose();
    }

    /// <summary>
    /// A dead player never wins; otherwise it uses the same rule as the finish coroutine.
    /// </summary>
    public bool GetVictory()
    {
        var inst = root.instanceController;
        if (inst.player.dead.value)
        {
            return false;
        }
        
        return !combatPlayer.HasNextStep() && !enemies.battleOngoing;
    }

    /// <summary>
    /// Returns the action at progress plus shift, or null when that index falls outside the list.
    /// For example, progress 2 and shift -1 give actions[1].
    /// </summary>
    public StageAction ViewActionWithTimeShift(int shift)
    {
        var index = progress.value + shift;
        if (index < 0 || index >= actions.Count || actions == null || actions.Count == 0)
        {
            return null;
        }
        
        return actions[index];
    }

    /// <summary>
    /// Advances monster time: the monster executer, the three time streams and the enemies, and
    /// adds dt to currentTime.
    /// </summary>
    public void PushTime(float dt)
    {
        monsterExecuter.Tick(dt);

        monsterDt.Send(dt);
        squadDt.Send(dt);
        dotDt.Send(dt);

        enemies.Tick(dt);
        currentTime += dt;
    }

    /// <summary>
    /// Adds dt times the per-second rate and caps the result at maxMana; for example, 3 + 0.04 × 2
    /// gives 3.08.
    /// </summary>
    public void PushManaTick(float dt)
    {
        double newMana = player.mana.value + (dt * manaPerSecond.value);
        player.mana.value = System.Math.Min(newMana, player.maxMana);
    }

    public long tickCount = 0;


    public bool battleOngoing;
    /// <summary>
    /// executer and the third executer advance by timeStep whatever dt is, while actionExecuter
    /// uses dt. Nothing else advances when paused or dead.
    /// </summary>
    public void Tick(float dt)
    {
        // Time runs 1.5 times faster when the only living enemy is casual and the player is above
        // 20% health; for example, 0.04 becomes 0.06.
        float speedX = enemies.aliveEnemies.Count == 1 && enemies.aliveEnemies.First().mi.monsterType == MonsterType.Casual && player.health.value / player.maxHp.value > 0.2f ? 1.5F : 1f;
        
        
        executer.Tick(timeStep);
        actionExecuter.Tick(dt);
        whatevewExecuter.Tick(timeStep);


        if (paused.value || player.dead.value)
        {
            return;
        }

        // Monster time stops while a time-blocking action or an ability activation runs. Mana also
        // stops for these, except that time-blocking mob abilities let mana keep flowing.
        bool stop = executingCurrently.Any(val => val.Item2.timeBlocking || val.Item2 is Actions.ActivateAbility);
        PushTime(stop ? 0 : dt * speedX);

        bool stopMana = executingCurrently.Any(val => val.Item2.timeBlocking && !(val.Item2 is Actions.MobAbility) || val.Item2 is Actions.ActivateAbility);
        PushManaTick(stopMana ? 0 : dt * speedX);

        // The tick counter advances only if no running action blocks ticks, and it also stamps
        // replay entries.
        if (executingCurrently.All(val=>!val.Item2.tickBlocking))
        {
            tickCount++;
        }
    }

    /// <summary>
    /// Removes pending input, also dropping the matching replay entries through ClearLastInput.
    /// </summary>
    public void CleanActions()
    {
        ClearLastInput();
        commandsQueue.RemoveAll(action => action is InputAction);
    }

    /// <summary>
    /// Walks backwards and puts to sleep every effect, or only those marked to end after a pack
    /// when all is false.
    /// </summary>
    public void CleanInstanceEffects(bool all = true)
    {
        for (var i = effects.Count - 1; i >= 0; i--)
        {
            var e = effects[i];
            if (e.deathAfterPack || all) e.ToSleep();
        }
    }

    public bool doneWithIntros;
    public bool monsterSpawned;

    /// <summary>
    /// A granted resurrection restores health to the starting value scaled by the design's
    /// resurrection percent and softly interrupts living enemies. Either way the next death is
    /// final, because notFirstDeadInBattle is set.
    /// </summary>
    public void Resurect(bool resurrection)
    {
        if (resurrection)
        {
            player.health.value = player.maxHp.value * player.startingHealthMultiplier.value *
                                  root.gameData.battleDesign.resurrectionPercent;

            foreach (var t in enemies.aliveEnemies)
            {
                t.SoftInterrupt(root.tutorialCustomTrigger.wannaRessurrectTutorial.value, true);
            }

            resurectionUsed.value = true;
        }

        replay.resurrected = resurrection;
        
        player.notFirstDeadInBattle.value = true;
        root.tutorialCustomTrigger.wannaRessurrectTutorial.value = true;
    }

    public float currentTime;

    [NonSerialized] [JsonIgnore] Dictionary<Type, EnemyEffect> enemyEffectsReferences = new Dictionary<Type, EnemyEffect>();

    public void HealPlayer(float healAmount)
    {
        player.health.value = Math.Min(player.health.value + healAmount, player.maxHp.value);
    }

    /// <summary>
    /// Clones the template registered for T in WakeUp and gives the clone its own new stream;
    /// without a template it returns a new T.
    /// </summary>
    public T NewEnemyEffect<T>() where T : EnemyEffect, new()
    {
        EnemyEffect template;

        if (enemyEffectsReferences.TryGetValue(typeof(T), out template))
        {
            var clone = Utils.Clone(template);
            clone.SetFeelStream(new OnceEmptyStream());
            return (T) clone;
        }

        return new T();
    }

    /// <summary>
    /// Same as the overload above, then sets duration and power; power defaults to 99999 when not
    /// given.
    /// </summary>
    public T NewEnemyEffect<T>(float duration, float power = 99999f) where T : EnemyEffect, new()
    {
        T newEffect = NewEnemyEffect<T>();
        newEffect.duration = duration;
        newEffect.power = power;
        return newEffect;
    }
}
