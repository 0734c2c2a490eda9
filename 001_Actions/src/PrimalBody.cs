/*
 * Holds one player's whole profile: progress counters as reactive cells, campaign chapters, owned
 * and locked cards, three decks, chest slots, currencies, and the JSON helpers that read and write
 * it. Create makes a fresh profile with starting currencies, while stringToPrimalBody rebuilds one
 * from JSON. ApplyPrimalBody installs a profile on GameController, runs Init to attach chapter
 * info and builds instanceController, assigns gameData, and only then calls Arise. WakeUp reads
 * both gameData and instanceController, so it needs those steps first. Owned cards are saved as
 * availableStates plus per-deck id lists in buildIds, and WakeUp turns them back into containers
 * and deck slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using MsgPack.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using UniRx;
using Screen = UnityEngine.Screen;
using Random = System.Random;

[Serializable]
public class PrimalBody : Root<IOrganism, IRoot>
{
    /// <summary>
    /// WakeUp writes this into currentVersion only after VersionController.Update and the version
    /// 137 check have read the stored number. A new object starts at this value, and a loaded save
    /// replaces it with the number the save carries.
    /// </summary>
    public static int globalVersion = 140;

    public int currentVersion = globalVersion;

    [JsonIgnore]
    public static int port = 10078;

    public static string remoteUrl = "203.0.113.10";

    public List<string> receivedGifts = new List<string>();
    [JsonIgnore]
    public GameData gameData;
    /// <summary>
    /// MessagePackMember numbers are the keys in binary saves, so renumbering or reusing one would
    /// read older data into a different field. Here the DateTime is stored as Unix epoch time.
    /// </summary>
    [MessagePackMember(0)]
    [MessagePackDateTimeMember(DateTimeConversionMethod = DateTimeMemberConversionMethod.UnixEpoc)]
    public DateTime serverDateTime = DateTime.UtcNow;
    /// <summary>
    /// GetNow adds this offset to the local UTC clock, but only while the server is in use.
    /// </summary>
    [JsonIgnore]
    public TimeSpan serverTimeDiff = TimeSpan.Zero;

    /// <summary>
    /// GetNow returns this fixed time only when it is set and the server is in use. Otherwise it is
    /// ignored.
    /// </summary>
    [JsonIgnore]
    public DateTime? overrideNow;

    [JsonIgnore]
    public InstanceController instanceController;

    //player
    [MessagePackMember(1)]
    public IntCell level = new IntCell(1);
    [MessagePackMember(2)]
    public BoolCell bossLevel12Complited = new BoolCell();
    [MessagePackMember(3)]
    public BoolCell criticalDamageEnabled = new BoolCell(false);
    /// <summary>
    /// WakeUp's binding consumes this on level-up and leaves only the remainder toward the next
    /// level.
    /// </summary>
    [MessagePackMember(4)]
    public Cell<long> experience = new Cell<long>(0);
    /// <summary>
    /// Stays 0 until WakeUp binds it to level through CalculateMaxHp.
    /// </summary>
    [MessagePackMember(5)]
    public IntCell maxHp = new IntCell(0);
    [MessagePackMember(6)]
    public IntCell leagueNumber = new IntCell(1);
    [MessagePackMember(7)]
    public IntCell diamonds = new IntCell(5);
    [MessagePackMember(8)]
    public IntCell victoryCount = new IntCell(0);
    [MessagePackMember(9)]
    public IntCell defeatCount = new IntCell(0);

    /// <summary>
    /// InitWinDefCoefficient moves these two coefficients after qualifying battles, and
    /// GetMonsterLevel adds them to the monster level. One is used for campaign battles and one for
    /// random battles.
    /// </summary>
    [MessagePackMember(10)]
    public FloatCell winDefCoefCampaign = new FloatCell(0f);
    [MessagePackMember(11)]
    public FloatCell winDefCoefRandom = new FloatCell(0f);
    [MessagePackMember(12)]
    public FloatCell enemyHpMultiplier = new FloatCell(1f);

    /// <summary>
    /// Init fills the list, taking locations by position, so the order of GameData locations sets
    /// the chapter order.
    /// </summary>
    [MessagePackMember(13)]
    public BioCollection<LocalMapState> chapters = new BioCollection<LocalMapState>();
    [MessagePackMember(14)]
    public TraderController traderController = new TraderController();
    /// <summary>
    /// Not saved. WakeUp refills these three prototype lists from GameData through Utils.Clone each
    /// time it runs.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<BaseAbility> abilityPrototypes = new List<BaseAbility>();
    [JsonIgnore]
    public IEnumerable<Passive> passivePrototypes = new List<Passive>();
    [JsonIgnore]
    public IEnumerable<Consumable> consumablePrototypes = new List<Consumable>();
    public ChestController chestController = new ChestController();

    //Prepared new content from server
    [MessagePackMember(16)]
    public List<GeneratedLevelSave> randomLevels = new List<GeneratedLevelSave>();

    /// <summary>
    /// Null until InitChests creates the default seven-slot layout.
    /// </summary>
    [MessagePackMember(17)]
    public List<ChestSlot> chestSlotStatus;
    [MessagePackMember(18)]
    [MessagePackDateTimeMember]
    public Cell<DateTime> freeOpenTime;
    [MessagePackMember(19)]
    public int freeChestCount;
    [MessagePackMember(20)]
    public QuestController questController = new QuestController();
    public TournamentBase tournament = new TournamentBase();

    [MessagePackMember(22)]
    public RandomMapController randomMapController = new RandomMapController();
    /// <summary>
    /// Not saved. WakeUp rebuilds this list from availableStates, or from the initial card and pet
    /// sets when no states exist.
    /// </summary>
    [JsonIgnore]
    public BioCollection<CardContainerBase> availableCards = new BioCollection<CardContainerBase>();

    /// <summary>
    /// Holds a container for every prototype that is not owned. WakeUp creates it with unlocked set
    /// to false.
    /// </summary>
    [JsonIgnore]
    public BioCollection<CardContainerBase> lockedCards = new BioCollection<CardContainerBase>();

    /// <summary>
    /// This is the saved form of the owned cards. FlushBuildIds snapshots it from availableCards,
    /// and WakeUp materializes it back by id.
    /// </summary>
    [MessagePackMember(23)]
    [MessagePackRuntimeCollectionItemType]
    public List<CardState> availableStates = new List<CardState>();

    /// <summary>
    /// These are lazy LINQ queries over availableCards, so they reflect cards added after WakeUp
    /// creates them.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<CardContainerBase> availableAbilities;
    [JsonIgnore]
    public IEnumerable<CardContainerBase> availablePassives;
    [JsonIgnore]
    public IEnumerable<CardContainerBase> availableConsumables;
    [MessagePackMember(27)]
    public List<string> lastChestCardRewards = new List<string>();
    [NotAChild]
    [JsonIgnore]
    public InorganicCollection<Build> _build;
    [JsonIgnore]
    public List<ICardImplementation> allPrototypes = new List<ICardImplementation>();
    [MessagePackMember(28)]
    public TutorialCustomTrigger tutorialCustomTrigger;
    /// <summary>
    /// Card ids indexed as [deck][card type][slot], with "none" in empty slots. Loading casts the
    /// middle position to CardType, so the list order Ability, Passives, Consumable must match the
    /// enum's numbering.
    /// </summary>
    [MessagePackMember(29)]
    public List<List<List<string>>> buildIds;
    [JsonIgnore]
    public Cell<Build> selectedDeck = new Cell<Build>();
    /// <summary>
    /// Kept equal to the position of selectedDeck in _build by a binding made in WakeUp.
    /// </summary>
    public int selectedDeckIndex;

    [MessagePackMember(30)]
    public ValueCell gold = new ValueCell(1000000);
    [MessagePackMember(31)]
    public ValueCell acorn = new ValueCell(5);
    /// <summary>
    /// There is one counter per resource and colour pair, 5 × 4 = 20 entries. Each key is the two
    /// enum names concatenated, for example Res2 and Blue give "Res2Blue". Create overwrites every
    /// value with battleDesign.initialRes.
    /// </summary>
    [MessagePackMember(32)]
    public Dictionary<string, ValueCell> upgradeResources = new Dictionary<string, ValueCell>
    {
        {UpResourceType.Res0.ToString() + CollorType.Green, new ValueCell(0)},
        {UpResourceType.Res0.ToString() + CollorType.Red, new ValueCell(0)},
        {UpResourceType.Res0.ToString() + CollorType.Blue, new ValueCell(0)},
        {UpResourceType.Res0.ToString() + CollorType.Purple, new ValueCell(0)},
        {UpResourceType.Res1.ToString() + CollorType.Green, new ValueCell(0)},
        {UpResourceType.Res1.ToString() + CollorType.Red, new ValueCell(0)},
        {UpResourceType.Res1.ToString() + CollorType.Blue, new ValueCell(0)},
        {UpResourceType.Res1.ToString() + CollorType.Purple, new ValueCell(0)},
        {UpResourceType.Res2.ToString() + CollorType.Green, new ValueCell(0)},
        {UpResourceType.Res2.ToString() + CollorType.Red, new ValueCell(0)},
        {UpResourceType.Res2.ToString() + CollorType.Blue, new ValueCell(0)},
        {UpResourceType.Res2.ToString() + CollorType.Purple, new ValueCell(0)},
        {UpResourceType.Res3.ToString() + CollorType.Green, new ValueCell(0)},
        {UpResourceType.Res3.ToString() + CollorType.Red, new ValueCell(0)},
        {UpResourceType.Res3.ToString() + CollorType.Blue, new ValueCell(0)},
        {UpResourceType.Res3.ToString() + CollorType.Purple, new ValueCell(0)},
        {UpResourceType.Res4.ToString() + CollorType.Green, new ValueCell(0)},
        {UpResourceType.Res4.ToString() + CollorType.Red, new ValueCell(0)},
        {UpResourceType.Res4.ToString() + CollorType.Blue, new ValueCell(0)},
        {UpResourceType.Res4.ToString() + CollorType.Purple, new ValueCell(0)},
    };

    public IntCell inviteFriendsCount = new IntCell(0);
    public IntCell purchasesCount = new IntCell(0);
    public DoubleCell playerSpendMoney = new DoubleCell(0);

    public BoolCell isFirstLogin = new BoolCell(false);
    public BoolCell isJoinBearGroup = new BoolCell(false);
    public BoolCell isJoinSocialGroup = new BoolCell(false);

    [JsonIgnore] public Stream<CardContainerBase> upgradeStream = new Stream<CardContainerBase>();
    /// <summary>
    /// Interval accumulates the deltas pushed into this cell to time its repeating callbacks.
    /// </summary>
    [JsonIgnore] public DoubleCell globalTime = new DoubleCell(100);
    [JsonIgnore] public Cell<DateTime> now = new Cell<DateTime>();
    [JsonIgnore] public Cell<DateTime> nowIgnoreCutscene = new Cell<DateTime>();
    [JsonIgnore] public Stream<DateTime> nowWithoutBattleTime = new Stream<DateTime>();

    [JsonIgnore]
    public BattleLogger logger = new BattleLogger();

    [MessagePackMember(38)] public FloatTimeCell floatTime = new FloatTimeCell(1);
    [MessagePackMember(39)] public bool manaTutorialShown = false;
    [MessagePackMember(40)] public int manaTutorialCount = 0;
    [MessagePackMember(41)] public Cell<int> tapsDid = new IntCell();
    [MessagePackMember(42)] [MessagePackRuntimeCollectionItemType] public BioCollection<TutorialUtils.MenuTrigger> triggers = new BioCollection<TutorialUtils.MenuTrigger>();
    [MessagePackMember(43)] public List<string> usedMonsterAbilities = new List<string>();
    [MessagePackMember(44)] public List<string> unlockedMonsters = new List<string>();

    [JsonIgnore]
    public Executer globalTimeExecuter;

    /// <summary>
    /// Saved with the profile. Create seeds it with 0 and "pb", and WakeUp attaches the battle
    /// logger to it, so it must be set before WakeUp runs.
    /// </summary>
    [MessagePackMember(45)]
    public Utils.RandomGenerator _random;

    ICell<int> _selectedDeckIndex;

    [MessagePackMember(47)]
    public int lastMessageId;

    [MessagePackMember(48)]
    public Cell<bool> ban = new Cell<bool>(false);

    [MessagePackMember(49)]
    public string id;

    [MessagePackMember(50)]
    public Cell<string> linkedSocial = new Cell<string>();

    [MessagePackMember(51)]
    public Cell<string> nick = new Cell<string>();

    [MessagePackMember(52)]
    public DialogueControllerStateData dialogueControllerStateData = new DialogueControllerStateData();

    [MessagePackMember(53)]
    public Cell<int> receivedRewardForInvite = new Cell<int>(0);

    public GiftInfo gift;
    public Cell<DateTime> registerDate;
    public DailyReward dailyReward;
    public bool dailyRewardReceived;
    public DateTime? lastCopySave;
    public bool resetOldConsumables;
    [JsonIgnore]
    public bool giveFirstLoginReward;

    [MessagePackMember(55)]
    public Cell<bool> rewardBySocialLogin = new Cell<bool>(true);

    /// <summary>
    /// Not saved, and WakeUp recreates it with the current UTC time if it is null.
    /// </summary>
    [JsonIgnore]
    public Cell<DateTime> lastPingDateTime = new Cell<DateTime>(DateTime.UtcNow);

    /// <summary>
    /// -1 means unset. WakeUp replaces it with the current level the first time it runs.
    /// </summary>
    public int lastLevelWithGem = -1;

    /// <summary>
    /// TryAddChest fires this with the game mode and chest whenever a chest lands in a slot.
    /// </summary>
    [JsonIgnore] public Stream<GameMode, ChestStored> recievedChestStream = new Stream<GameMode, ChestStored>();


    /// <summary>
    /// Picks the time source in priority order: a set overrideNow with the server active, then
    /// server-adjusted UTC, then plain UTC. For example, with the server active, no override and
    /// serverTimeDiff of +5 minutes, it returns UtcNow plus 5 minutes.
    /// </summary>
    public DateTime GetNow()
    {
        if (overrideNow != null && ServerController.instance.useServer)
            return overrideNow.Value;
        if (ServerController.instance.useServer)
            return DateTime.UtcNow.Add(serverTimeDiff);
        return DateTime.UtcNow;
    }

    /// <summary>
    /// Combines the chapters' completed flags, reversed, with level into a cell of the chapter
    /// index the menu should show.
    /// </summary>
    [JsonIgnore]
    public ICell<int> currentChapter =>
        chapters.Select(ch => ch.completed).Reverse().ToCellOfCollection().SelectMany(
            c => level,
            (c, l) => new {comletedIndex = c.Count() - c.IndexOf(i => i), level = l})
            .Select(state =>
            {
                // Scans from the last chapter down and returns the first match. Because && binds
                // tighter than ||, isStartCampaign(i) alone is enough. Otherwise a chapter needs
                // its unlock level reached, i no greater than comletedIndex, and its chapter
                // animation flag set. comletedIndex counts chapters up to the last completed one:
                // with chapters 0 and 1 of 4 completed, the reversed flags are [F,F,T,T], the
                // first true is at 2, and 4 − 2 = 2.
                for (int i = chapters.Count - 1;
                    i >= 0;
                    i--)
                {
                    // Это проверка, чтоб меню не переключало главу сразу после того как мы авто переклчили в бою.
                    // Чтоб переключилось только тогда, когда покажется всплывашка глава открылась.
                    if (GameData.instance.chaptersLevelUnlock[i] <= level.value &&
                        state.comletedIndex >= i &&
                        tutorialCustomTrigger != null && tutorialCustomTrigger.animChapterTutorial[i].value ||
                        isStartCampaign(i))
                    {
                        return i;
                    }
                }
                // Falls back to the first chapter when no chapter qualifies.
                return 0;
            });

    /// <summary>
    /// True only when the chapter exists, has markers, and its first marker has been attempted at
    /// least once.
    /// </summary>
    public bool isStartCampaign(int index)
    {
        if (chapters.Count <= index || chapters[index].markers.Count == 0)
            return false;
        return chapters[index].markers[0].attemptCount > 0;
    }

    /// <summary>
    /// Chapter 0 needs only the unlock level. Any later chapter also needs the previous chapter
    /// completed. Independently, a chapter whose campaign has already been started counts as
    /// unlocked. Index must be within chaptersLevelUnlock, and index − 1 within chapters.
    /// </summary>
    public bool IsChapterUnlocked(int index)
    {
        return GameData.instance.chaptersLevelUnlock[index] <= level.value && (index == 0 || chapters[index - 1].completed.value) || 
               isStartCampaign(index);
    }

    [JsonIgnore]
    public Utils.RandomGenerator random
    {
        get { return _random; }
        set { _random = value; }
    }

    /// <summary>
    /// Created lazily with three empty decks, so the first read of build or build[...] also makes
    /// _build non-null.
    /// </summary>
    [JsonIgnore]
    public InorganicCollection<Build> build
    {
        get
        {
            return _build ?? (_build = new InorganicCollection<Build>
            {
                new Build(),
                new Build(),
                new Build()
            });
        }
    }

    /// <summary>
    /// Each subscription has its own accumulator t, which starts at Double.MaxValue so the first
    /// tick fires at once. Later ticks add their delta and fire once the total exceeds val, then
    /// reset to 0 and drop any overshoot. With val 1 and ticks of 0.4, it fires on the first tick
    /// and again on the third one after that (0.4, 0.8, 1.2).
    /// </summary>
    public IEmptyStream Interval(float val)
    {
        return new AnonymousEmptyStream(action =>
        {
            double t = Double.MaxValue;

            return globalTime.Bind(d =>
            {
                t += d;
                if (t > val)
                {
                    action();
                    t = 0;
                }
            });
        });
    }

    public void Apply(ITrophy trophy)
    {
        trophy.Apply(this);
    }

    /// <summary>
    /// Builds an unbound profile with a fixed-seed generator and starting acorns and upgrade
    /// resources from battleDesign. Init and WakeUp still have to run, through ApplyPrimalBody,
    /// before use.
    /// </summary>
    public static PrimalBody Create()
    {
        var pb = new PrimalBody();
        pb.random = new Utils.RandomGenerator(0, "pb");
        pb.acorn.value = GameData.instance.battleDesign.initialDiamonds;

        foreach (KeyValuePair<string, ValueCell> v in pb.upgradeResources)
        {
            v.Value.value = GameData.instance.battleDesign.initialRes;
        }

        return pb;
    }

    /// <summary>
    /// Each call replaces globalTimeExecuter and instanceController with new instances.
    /// </summary>
    public void Init()
    {
        globalTimeExecuter = new Executer();
        instanceController = new InstanceController();

        // Chapters loaded from a save get their info back first. Chapters are then appended only
        // up to the smaller of the location count and chapterCount, so existing saves with fewer
        // chapters are topped up without rebuilding the ones already there.
        foreach (var chapter in chapters)
        {
            // The next line reads chapter.info directly, so every saved chapter id must exist in
            // GameData locations.
            chapter.info = GameData.instance.locations.FirstOrDefault(l => l.id == chapter.id);
            chapter.numericId = chapter.info.numericId;
            chapter.FillMarkers(this);
        }
        // For example, with 2 saved chapters, chapterCount 5 and 4 locations, the loop appends
        // chapters for locations 2 and 3 only.
        if (chapters.Count == 0 || chapters.Count < GameData.bd.chapterCount)
            for (int i = chapters.Count; i < GameData.instance.locations.Count && i < GameData.bd.chapterCount; i++)
            {
                var loc = GameData.instance.locations[i]; //Campaign mode map info
                var chapter = new LocalMapState();

                chapter.id = loc.id;
                chapter.numericId = loc.numericId;
                chapter.info = loc;

                chapter.FillMarkers(this);
                chapters.Add(chapter);
            }
    }

    /// <summary>
    /// Chapters whose info was never attached are skipped instead of failing on a null info.
    /// </summary>
    public LocalMapState GetChapter(string mapId)
    {
        return chapters.FirstOrDefault(val => val.info != null && val.info.id == mapId);
    }

    public LocalMapState GetChapter(int mapId)
    {
        return chapters.FirstOrDefault(val => val.numericId == mapId);
    }

    /// <summary>
    /// Indexes chapters by the current value of currentChapter, which is 0 when no chapter
    /// qualifies.
    /// </summary>
    public LocalMapState GetCurrentChapter()
    {
        return chapters[currentChapter.value];
    }
    public MarkerState GetCurrentMarker()
    {
        //Выбираю маркер из активной главы который сейчас можно проходить, если их нет выбираю последний.
        return GetCurrentChapter().markers.FirstOrDefault(m => m.progress.value == MarkerProgress.Unlock) ??
               GetCurrentChapter().markers.LastOrDefault();
    }

    /// <summary>
    /// Counts only Empty and Fill slots, so Free and NeedBuy slots are left out. The default layout
    /// from InitChests gives 4.
    /// </summary>
    public int TotalSlotCount()
    {
        return chestSlotStatus.Count(c => c.status.value == ChestSlotStatus.Empty || c.status.value == ChestSlotStatus.Fill);
    }

    public int EmptySlotCount()
    {
        return chestSlotStatus.Count(c => c.status.value == ChestSlotStatus.Empty);
    }

    //Зло, возвращает true, если юнит добавлен в available, false если с таким именем уже был.
    public bool AddToAvailableAndBuild(CardContainerBase info)
    {
        CardContainerBase findResult = availableCards.FirstOrDefault(val => val.id == info.id);
        if (findResult == null)
        {
            // если карты нет в доступных то добавляем ее туда
            availableCards.Add(info);
            foreach (var b in build)
                AddToBuild(b, info.id, info.type);
            return true;
        }
        else
        {
            // если она там есть то мы добавляем ее во все билды
            foreach (var b in build)
                AddToBuild(b, info.id, info.type);
            return false;
        }
    }

    /// <summary>
    /// Does nothing if the deck already holds a card with this id. Decks after the first are also
    /// left alone until the tutorial flag buildButtonsEnabled, read through
    /// instanceController.root, is set. The slot receives the availableCards entry with this id, so
    /// the card must already be owned or the slot gets null.
    /// </summary>
    public void AddToBuild(Build b, string ability, CardType type)
    {
        foreach (var card in b.currBuild(type))
        {
            if (card.value != null && card.value.id == ability)
                return;
        }

        if (build.IndexOf(b) > 0 && !instanceController.root.tutorialCustomTrigger.buildButtonsEnabled.value)
            return;

        var free = b.GetFreeSlot(type);
        if (free != null)
            free.value = availableCards.FirstOrDefault(val => val.id == ability);
    }

    /// <summary>
    /// Clears every slot of that type holding the id, not just the first. The int is cast to
    /// CardType.
    /// </summary>
    public void RemoveFromBuild(Build b, string ability, int type)
    {
        foreach (var card in b.currBuild((CardType) type))
        {
            if (card.value != null && card.value.id == ability)
                card.value = null;
        }
    }

    /// <summary>
    /// Same clearing as RemoveFromBuild, but applied to all three decks.
    /// </summary>
    public void RemoveFromBuilds(string ability, int type)
    {
        foreach (var b in build)
            foreach (var card in b.currBuild((CardType) type))
            {
                if (card.value != null && card.value.id == ability)
                    card.value = null;
            }
    }

    /// <summary>
    /// Makes a fresh container from the prototype and binds a clone of the source state, so level
    /// changes on the copy do not reach src. RebindStats runs after the new state is bound.
    /// </summary>
    public AbilityContainer CloneAbilityContainer(AbilityContainer src)
    {
        var res = MaterializeCard(src.id) as AbilityContainer;
        res.BindState(GameDataLoader.Clone(src.state, true));
        res.RebindStats();
        return res;
    }

    /// <summary>
    /// The level is clamped to 0..60, so 75 becomes 60. Duplicates are set to the amount needed for
    /// the previous upgrade, and isNew is cleared after the stats are rebound.
    /// </summary>
    public AbilityContainer CloneAbilityContainer(AbilityContainer src, int stateLevel)
    {
        var res = MaterializeCard(src.id) as AbilityContainer;
        CardState cardState = GameDataLoader.Clone(src.state, true);
        cardState.level.value = Utils.Clamp(stateLevel, 0, 60);
        cardState.duplicates.value = cardState.duplicatesNeededToUpgradePrevious.value;
        res.BindState(cardState);
        res.RebindStats();
        cardState.isNew.value = false;
        return res;
    }

    /// <summary>
    /// Passive counterpart of the level-setting CloneAbilityContainer, with the same clamp and
    /// duplicate rule.
    /// </summary>
    public PassiveContainer ClonePassiveContainer(PassiveContainer src, int stateLevel)
    {
        var res = MaterializeCard(src.id) as PassiveContainer;
        CardState cardState = GameDataLoader.Clone(src.state, true);
        cardState.level.value = Utils.Clamp(stateLevel, 0, 60);
        cardState.duplicates.value = cardState.duplicatesNeededToUpgradePrevious.value;
        res.BindState(cardState);
        res.RebindStats();
        cardState.isNew.value = false;
        return res;
    }

    /// <summary>
    /// cardInfo must be a CardContainer&lt;T&gt;. The cloned implementation gets the container's
    /// state and the container itself for the three card kinds, and any other T is returned without
    /// them.
    /// </summary>
    public static T CloneImplementation<T>(ICardInfo cardInfo)
    {
        //Для clientUsed монстров, возможно это заменяет какую-то связку.
        var card = cardInfo as CardContainer<T>;
        var res = GameDataLoader.Clone(card.implementation, true);
        if (res is BaseAbility)
        {
            (res as BaseAbility).state = card.state as AbilityState;
            (res as BaseAbility).container = card;
        }
        else if (res is Passive)
        {
            (res as Passive).state = card.state as PassiveState;
            (res as Passive).container = card;
        }
        else if (res is Consumable)
        {
            (res as Consumable).state = card.state as ConsumableState;
            (res as Consumable).container = card;
        }
        return res;
    }

    /// <summary>
    /// If no prototype has this id, the null lookup reaches the overload below, which logs and
    /// returns null.
    /// </summary>
    public CardContainerBase MaterializeCard(string id, bool unlocked = true)
    {
        return MaterializeCard(allPrototypes.FirstOrDefault(val => val.id == id), unlocked);
    }

    /// <summary>
    /// Chooses the container class from the implementation's kind. Consumables start with a count
    /// of 0. unlocked separates owned cards from the entries in lockedCards.
    /// </summary>
    public CardContainerBase MaterializeCard(ICardImplementation cardImpl, bool unlocked = true)
    {
        CardContainerBase toAdd = null;
        if (cardImpl == null)
        {
            Logger.Say("Well, fuck");
            return null;
        }

        if (cardImpl is BaseAbility)
        {
            toAdd = new AbilityContainer(cardImpl as BaseAbility);
        }
        else if (cardImpl is Passive)
        {
            toAdd = new PassiveContainer(cardImpl as Passive);
        }
        else if (cardImpl is Consumable)
        {
            toAdd = new ConsumableContainer(cardImpl as Consumable);
            toAdd.GetState<ConsumableState>().count.value = 0;
        }

        toAdd.unlocked = unlocked;
        return toAdd;
    }

    /// <summary>
    /// Used when restoring saved cards. It returns null for an unknown id, and the consumable count
    /// comes from the bound state instead of being reset.
    /// </summary>
    public CardContainerBase MaterializeCard(string id, CardState state)
    {
        ICardImplementation cardImpl = allPrototypes.FirstOrDefault(val => val.id == id);
        CardContainerBase toAdd = null;
        if (cardImpl != null)
        {
            if (cardImpl is BaseAbility)
            {
                toAdd = new AbilityContainer(cardImpl as BaseAbility);
            }
            else if (cardImpl is Passive)
            {
                toAdd = new PassiveContainer(cardImpl as Passive);
            }
            else if (cardImpl is Consumable)
            {
                toAdd = new ConsumableContainer(cardImpl as Consumable);
            }
        }

        if (toAdd != null)
            toAdd.BindState(state);

        return toAdd;
    }
    /// <summary>
    /// Rebuilds all runtime state from saved fields: prototypes, owned cards, decks, chests, level
    /// and HP bindings, tutorial flags and locked cards. It ends with version migration.
    /// </summary>
    public override void WakeUp()
    {
        if (registerDate == null)
        {
            registerDate = new Cell<DateTime>(GetNow());
        }

        List<CardContainerBase> answer;
        using (new TimeWatcher("Filling card prototypes", 1))
        {
            abilityPrototypes = GameData.instance.abilityPrototypes.Select(Utils.Clone).ToList();
            passivePrototypes = GameData.instance.passivePrototype.Select(Utils.Clone).ToList();
            consumablePrototypes = GameData.instance.consumables.Select(Utils.Clone).ToList();
            allPrototypes = new List<ICardImplementation>();
            allPrototypes.AddRange(abilityPrototypes.Select(val => val as ICardImplementation));
            allPrototypes.AddRange(passivePrototypes.Select(val => val as ICardImplementation));
            allPrototypes.AddRange(consumablePrototypes.Select(val => val as ICardImplementation));

            // An empty or missing state list means a new profile, which gets the configured
            // starting cards and pets with isNew cleared.
            if (availableStates == null || !availableStates.Any())
            {
                // Setup player's initial cards
                foreach (string abilityId in gameData.battleDesign.initialCardSet)
                {
                    CardContainerBase ability = MaterializeCard(abilityId);
                    ability.state.isNew.value = false;
                    availableCards.Add(ability);
                }

                //Setup player's initial pets
                foreach (string petId in gameData.battleDesign.initialPetSet)
                {
                    CardContainerBase pet = MaterializeCard(petId);
                    pet.state.isNew.value = false;
                    availableCards.Add(pet);
                }
            }
            else
            {
                // Saved states whose id no longer matches any prototype are dropped by the null
                // filter.
                availableCards.AddRange(availableStates.Select(i => MaterializeCard(i.id, i)).Where(c => c != null));
            }

            // answer includes every ability container, even the one id excluded from
            // availableAbilities. It is used only to fill the first deck when no deck layout was
            // saved.
            answer = availableCards.Where(val => val is AbilityContainer).ToList();
            availableAbilities = availableCards.Where(val => val is AbilityContainer && val.id != "RatAbility");

            availablePassives = availableCards.Where(val => val is PassiveContainer);

            availableConsumables = availableCards.Where(val => val is ConsumableContainer);
        }


        // Pays the social-login reward once. It needs a linked social id that does not start with
        // "uniq_" and an unset isFirstLogin. isFirstLogin is set here and by CheckSocialReward, so
        // only one of the two pays.
        if (linkedSocial.value != null && !linkedSocial.value.StartsWith("uniq_") && !isFirstLogin.value)
        {
            isFirstLogin.value = true;
            giveFirstLoginReward = true;
            var loginReward = new Acorn(GameData.instance.battleDesign.loginReward);
            loginReward.Apply(this);
            if (ServerController.instance.currentConnector != null)
                AnalyticsUtils.Crystals(string.Empty, CrystalActionType.get, loginReward.Count, "social", "login", ServerController.instance.currentConnector.value.loginType.ToString(), ComeType.income);
        }

        // With no saved layout, every owned ability goes into the first deck, and FlushBuildIds
        // then records that layout and the card states.
        if (buildIds == null)
        {
            var chosenBuild = build[0];
            foreach (var availableCard in answer)
            {
                AddToBuild(chosenBuild, availableCard.id, CardType.Ability);
            }
            FlushBuildIds();
        }

        else
        {
            // Restores each slot by id. "none" or any id not owned matches nothing and leaves the
            // slot null. The saved shape must fit the three decks and their slot counts.
            int buildIdx = 0;
            foreach (var b in buildIds)
            {
                int typeId = 0;
                foreach (var t in b)
                {
                    var slotId = 0;
                    foreach (var v in t)
                    {
                        build[buildIdx].currBuild((CardType)typeId)[slotId].value = availableCards.FirstOrDefault(val => val.id == v);
                        slotId++;
                    }
                    typeId++;
                }
                buildIdx++;
            }
        }

        // The build[...] read also creates _build, which the next line uses directly.
        selectedDeck.value = build[selectedDeckIndex];
        collect = selectedDeck.Bind(d => { selectedDeckIndex = _build.IndexOf(d); });
        // Sends DeckIndexChanged only when the deck actually changes and is found in _build;
        // IndexOf gives -1 otherwise.
        collect = selectedDeck.BindHistoric((build1, build2) => {
            if (build1 != build2 && selectedDeckIndex >= 0)
                new DeckIndexChanged(selectedDeckIndex).Send();
        }, false);


        InitChests();

        base.WakeUp();
        random.logger = logger;

        // Converts accumulated experience into levels and keeps the leftover. For example, at
        // level 2 with NeedExpForLevel(2)=100, (3)=150, (4)>30 and val 280, it gives level 4 with
        // 30 experience. At or above PlayerLevelMax experience just accumulates, and level 0 is
        // treated as 1.
        collect = experience.Bind(val =>
        {
            int rewLvl = level.value;
            if (rewLvl >= gameData.battleDesign.PlayerLevelMax)
            {
                return;
            }

            if (rewLvl == 0)
                rewLvl = 1;

            // The loop also stops once rewLvl passes expLvls.Count, so the level can be at most
            // expLvls.Count + 1.
            for (; rewLvl <= gameData.expLvls.Count && gameData.NeedExpForLevel(rewLvl) <= val; val -= gameData.NeedExpForLevel(rewLvl), rewLvl++)
            {
            }


            level.value = rewLvl;
            experience.value = val;
        });

        collect = level.Bind(val => { maxHp.value = CalculateMaxHp(val);});
        // Needs instanceController from Init, because it subscribes to levelFinished.
        InitWinDefCoefficient();

        if (tutorialCustomTrigger == null)
        {
            tutorialCustomTrigger = new TutorialCustomTrigger();
        }

        // Saves older than version 137 that already finished chapter 0 get random exploration
        // unlocked.
        if (currentVersion < 137)
            if (chapters[0].completed.value)
            {
                randomMapController.overrideUnlock = true;
                tutorialCustomTrigger.randomExploreAfterFight = true;
                tutorialCustomTrigger.randomExploreTutorial.value = true;
            }

        tutorialCustomTrigger.BindTutorialTrigger(this);


        // Adds a locked entry for every ability, passive and consumable prototype not already
        // listed, except the one excluded ability id.
        foreach (var abil in abilityPrototypes)
        {
            if (lockedCards.FirstOrDefault(val => val.id == abil.id) == null && abil.id != "RatAbility")
            {
                lockedCards.Add(MaterializeCard(abil.id, false));
            }
        }

        foreach (var pet in passivePrototypes)
        {
            if (lockedCards.FirstOrDefault(val => val.id == pet.id) == null)
            {
                lockedCards.Add(MaterializeCard(pet.id, false));
            }
        }

        foreach (var cons in consumablePrototypes)
        {
            if (lockedCards.FirstOrDefault(val => val.id == cons.id) == null)
            {
                lockedCards.Add(MaterializeCard(cons.id, false));
            }
        }

        // Each change to availableCards removes every owned id from lockedCards, so the locked
        // list stays the unowned remainder.
        collect = availableCards.asCell.Bind(available => {
            foreach (var a in available)
            {
                var lockedCard = lockedCards.FirstOrDefault(l => l.id == a.id);
                lockedCards.Remove(lockedCard);
            }
        });


        if (lastPingDateTime == null)
        {
            lastPingDateTime = new Cell<DateTime>(DateTime.UtcNow);
        }

        // Without the server, the daily reward is rolled locally on each WakeUp.
        // dailyRewardReceived is true only when a reward came back and was boxed.
        if (!ServerController.instance.useServer)
        {
            if (dailyReward == null)
            {
                dailyReward = new DailyReward();
            }
            var rewardInifo = dailyReward.RollReward(this);
            dailyRewardReceived = rewardInifo != null;
            if (rewardInifo != null)
            {
                dailyReward.BoxingReward(this, rewardInifo);
            }
        }

        if (lastLevelWithGem == -1)
            lastLevelWithGem = level.value;

        CheckLostCard();

        // Migrations run before currentVersion is stamped, so they still see the version the save
        // was made with.
        var versionController = new VersionController();
        versionController.Update(this);
        currentVersion = globalVersion;
    }

    /// <summary>
    /// Writes the decks as id lists with "none" for empty slots, in Ability, Passives, Consumable
    /// order, and snapshots every owned card's state. This is the form WakeUp reads back.
    /// </summary>
    public void FlushBuildIds()
    {
        buildIds = build.Select(bld => new List<List<string>>
        {
            bld.currBuild(CardType.Ability)
                .Select(c => c.value != null ? c.value.id : "none")
                .ToList(),
            bld.currBuild(CardType.Passives)
                .Select(c => c.value != null ? c.value.id : "none").ToList(),
            bld.currBuild(CardType.Consumable)
                .Select(c => c.value != null ? c.value.id : "none").ToList()
        }).ToList();
        availableStates = availableCards.Select(c => c.state).ToList();
    }

    /// <summary>
    /// Puts every consumable with a positive count into a free consumable slot of each deck,
    /// subject to AddToBuild's rules.
    /// </summary>
    public void AddConsumbleToFreeSlot()
    {
        var consumables = availableConsumables.Where(val => val.GetState<ConsumableState>().count.value > 0);
        foreach (var consumable in consumables)
        {
            foreach (var b in build)            
                AddToBuild(b, consumable.id, CardType.Consumable);
        }
    }

    /// <summary>
    /// Levels up to 3 are linear, so level 1 gives 300 and level 3 gives 900. Above that HP grows
    /// geometrically: with base 1000 and scale 1.1, level 5 gives 1000 × 1.1² = 1210.
    /// </summary>
    public int CalculateMaxHp(int val)
    {
        if (val <= 3)
            return val * 300;
        else
            return (int) (gameData.battleDesign.basePlayerHp * Math.Pow(gameData.battleDesign.playerHpScale,val - 3));
    }

    /// <summary>
    /// The default layout is 1 Free, 4 Empty and 2 NeedBuy slots. Sorting is by status enum value,
    /// then slots with a chest before empty ones, since false sorts before true. A slot change
    /// re-sorts into a new list, so held indices or references to the old list can go stale.
    /// </summary>
    public void InitChests()
    {
        if (chestSlotStatus == null)
        {
            chestSlotStatus = new List<ChestSlot>();
            chestSlotStatus.Add(new ChestSlot {status = new Cell<ChestSlotStatus>(ChestSlotStatus.Free)});
            chestSlotStatus.Add(new ChestSlot {status = new Cell<ChestSlotStatus>(ChestSlotStatus.Empty)});
            chestSlotStatus.Add(new ChestSlot {status = new Cell<ChestSlotStatus>(ChestSlotStatus.Empty)});
            chestSlotStatus.Add(new ChestSlot { status = new Cell<ChestSlotStatus>(ChestSlotStatus.Empty)});
            chestSlotStatus.Add(new ChestSlot { status = new Cell<ChestSlotStatus>(ChestSlotStatus.Empty)});
            chestSlotStatus.Add(new ChestSlot {status = new Cell<ChestSlotStatus>(ChestSlotStatus.NeedBuy)});
            chestSlotStatus.Add(new ChestSlot { status = new Cell<ChestSlotStatus>(ChestSlotStatus.NeedBuy)});
        }

        //Sorting slots by status, slots holding a chest first
        for (int i = 0; i < chestSlotStatus.Count; i++)
        {
            chestSlotStatus = chestSlotStatus.OrderBy(val => val.status.value).ThenBy(val => val.chest == null).ToList();
            chestSlotStatus[i].changed.Listen(() =>
            {
                chestSlotStatus = chestSlotStatus.OrderBy(val => val.status.value).ThenBy(val => val.chest == null).ToList();
            });
        }
    }

    /// <summary>
    /// Only Campaign and RandomLevel locations with at least two completed waves count. Game mode 0
    /// adjusts the campaign coefficient and other modes adjust the random one. The difficulty picks
    /// the battleDesign step added on a win or on a loss, and other difficulties leave it
    /// unchanged.
    /// </summary>
    public void InitWinDefCoefficient()
    {
        var bd = gameData.battleDesign;
        collect = instanceController.levelFinished.Listen(val =>
        {
            var mode = val.level.source.locationType;
            if (mode != LocationType.Campaign && mode != LocationType.RandomLevel)
                return;

            if (instanceController.level.waveComplete < 2)
                return;
            var coefficient = (int) val.level.gameMode == 0 ? winDefCoefCampaign : winDefCoefRandom;
            switch (val.level.source.packDifficulty)
            {
                case Difficulty.Easy:
                    coefficient.value += val.victory ? bd.KIncreasePerWinEasy : bd.KDecreasePerLoseEasy;
                    break;
                case Difficulty.Normal:
                    coefficient.value += val.victory ? bd.KIncreasePerWinMedium : bd.KDecreasePerLoseMedium;
                    break;
                case Difficulty.Hard:
                    coefficient.value += val.victory ? bd.KIncreasePerWinHard : bd.KDecreasePerLoseHard;
                    break;
            }
        });
    }

    /// <summary>
    /// An unknown difficulty throws even for a campaign level with levelInfo, because the switch
    /// runs first. For example, a random map with start level 5, a coefficient of 1.6 and a node of
    /// 0.5 gives floor(7.1) = 7.
    /// </summary>
    public int GetMonsterLevel(Difficulty difficulty, GameMode gameMode, ILevelState levelInfo = null)
    {
        float nodeIndex;
        switch (difficulty)
        {
            case Difficulty.Easy:
                nodeIndex = gameData.battleDesign.EasyNode;
                break;
            case Difficulty.Normal:
                nodeIndex = gameData.battleDesign.MediumNode;
                break;
            case Difficulty.Hard:
                nodeIndex = gameData.battleDesign.HardNode;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(difficulty), difficulty, null);
        }
        if (gameMode == GameMode.Campaign && levelInfo != null)
            return levelInfo.level;
        if (gameMode == GameMode.Random)
            return (int) Math.Floor(GameData.bd.RandomMapStartLevel + winDefCoefRandom.value + nodeIndex);
        return (int) Math.Floor(GameData.bd.RandomMapStartLevel + winDefCoefCampaign.value + nodeIndex);

    }

    /// <summary>
    /// Settings for reading only. Writing builds its own settings with the write-side derived-type
    /// converter.
    /// </summary>
    public static Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings()
    {
        TypeNameHandling = TypeNameHandling.None,
        Converters = new List<Newtonsoft.Json.JsonConverter>
        {
            new DictionaryWithSpecialEnumKeyConverter(),
            new DerivedTypeConverterRead()
        },
        PreserveReferencesHandling = PreserveReferencesHandling.None,
        NullValueHandling = NullValueHandling.Include
    };

    static public PrimalBody stringToPrimalBody(string user)
    {
        var primalBody = Newtonsoft.Json.JsonConvert.DeserializeObject<PrimalBody>(user, JsonSerializerSettings);

        return primalBody;
    }


    /// <summary>
    /// The explicit Formatting argument overrides the settings' None, so output is indented except
    /// on mobile platforms.
    /// </summary>
    public static string primalBodyToString<T>(T body)
    {
        var serializeSettings = new Newtonsoft.Json.JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.None,
            Converters = new List<Newtonsoft.Json.JsonConverter>
            {
                new DictionaryWithSpecialEnumKeyConverter(),
                new DerivedTypeConverterWrite()
            },
            PreserveReferencesHandling = PreserveReferencesHandling.None,
            NullValueHandling = NullValueHandling.Include,
            Formatting = Newtonsoft.Json.Formatting.None
        };
        return Newtonsoft.Json.JsonConvert.SerializeObject(body, Application.isMobilePlatform ? Newtonsoft.Json.Formatting.None : Newtonsoft.Json.Formatting.Indented, serializeSettings);
    }

    /// <summary>
    /// Init runs before gameData is set and before Arise. The old time coroutine is stopped before
    /// a new TickGLobTime starts, so only one ticks at a time.
    /// </summary>
    public static PrimalBody ApplyPrimalBody(PrimalBody primalBody)
    {
        GameController.instance.primalBody = primalBody;
        primalBody.Init();

        if (GameController.instance.time != null)
            GameController.instance.StopCoroutine(GameController.instance.time);
        primalBody.gameData = GameData.instance;
        (primalBody as IOrganism).Arise(null, primalBody);
        GameController.instance.time = GameController.instance.StartCoroutine(GameController.instance.TickGLobTime());
        primalBody.instanceController.silent = false;

        foreach (var chapter in GameData.instance.locations)
        {
            primalBody.GetChapter(chapter.id);
        }

        PopupController.inst.Initialize(primalBody);
        return primalBody;
    }

    public void CheckLinkedSocial(string dbId)
    {
        linkedSocial.value = dbId;
    }

    /// <summary>
    /// Only Empty slots receive chests, so Free and NeedBuy slots never do. It returns the slot's
    /// position in the current list, or -1 when none is empty.
    /// </summary>
    public int TryAddChest(GameMode gameMode, ChestStored chest)
    {
        var slot = chestSlotStatus.FirstOrDefault(val => val.status.value == ChestSlotStatus.Empty);
        if (slot != null)
        {
            slot.chest = chest;
            slot.status.value = ChestSlotStatus.Fill;
            recievedChestStream.Send(gameMode, chest);
            return chestSlotStatus.IndexOf(slot);
        }
        return -1;
    }

    /// <summary>
    /// Shares the isFirstLogin flag with WakeUp's login reward and adds loginReward to acorn
    /// directly.
    /// </summary>
    public void CheckSocialReward(LinkResult responseLinkResult)
    {
        if (responseLinkResult == LinkResult.Success && !isFirstLogin.value)
        {
            acorn.value += GameData.instance.battleDesign.loginReward;
            isFirstLogin.value = true;
        }
    }

    /// <summary>
    /// For every beaten marker, any unlock card the profile lacks is created, marked new and added
    /// to the decks.
    /// </summary>
    public void CheckLostCard()
    {
        foreach (var chapter in chapters)
        {
            foreach (var marker in chapter.markers.Where(val => val.beaten))
            {
                var description = marker.GetDesc();
                var cards = description.unlockedCards;
                if (cards == null || cards.Count == 0)
                {
                    continue;
                }

                foreach (var c in cards)
                {
                    var card1 = c;
                    if (availableCards.FirstOrDefault(val => val.id == card1) != null)
                    {
                        continue;
                    }

                    var cont = MaterializeCard(c);
                    cont.state.isNew.value = true;
                    AddToAvailableAndBuild(cont);
                    Logger.Say("add card to inventory, cause it not exist : " + card1);
                }
            }
        }
    }

    /// <summary>
    /// Folds resources, chest count, card duplicates, acorns and a marker count into one integer.
    /// </summary>
    public int GetStateInt()
    {
        int stateInt = 0;
        foreach (var key in upgradeResources.Keys.ToList())
        {
            stateInt += upgradeResources[key].Value;
        }
        stateInt += chestSlotStatus.Count(val => val.chest != null);
        availableAbilities.OfType<AbilityContainer>().ForEach(val => { stateInt += val.state.duplicates.value; });
        availablePassives.OfType<PassiveContainer>().ForEach(val => { stateInt += val.state.duplicates.value; });
        stateInt += acorn.Value;
        stateInt += chapters.SelectMany(val => val.markers.Select(m => m.beaten)).Count();
        return stateInt;
    }

    /// <summary>
    /// Builds a line-based text snapshot of resources, chest slots ("n" for an empty slot), cards,
    /// random map slots and profile fields. The first resource values are appended with no
    /// separators.
    /// </summary>
    public string GetStatusString()
    {
        var sb = new StringBuilder();
        foreach (var key in upgradeResources.Keys.ToList())
        {
            sb.Append(upgradeResources[key].Value);
        }

        foreach (var s in chestSlotStatus)
        {
            if (s.chest == null)
            {
                sb.AppendLine("n");
                continue;
            }
            sb.AppendLine(s.status.value.ToString());
            sb.AppendLine(s.chest.id);
            sb.AppendLine(s.chest.acquiredFrom.ToString());
            sb.AppendLine(s.chest.collor.ToString());
            sb.AppendLine(s.chest.monsterLevel.ToString());
            sb.AppendLine(s.chest.nodeLevel.ToString());
        }

        foreach (var cont in availableCards)
        {
            sb.AppendLine(cont.id);
            sb.AppendLine(cont.state != null ? cont.state.duplicates.value + " " + cont.state.level.value : "n");
        }

        foreach (var cont in availablePassives)
        {
            var pc = cont as PassiveContainer;
            if (pc != null)
            {
                sb.AppendLine(pc.battleState.value.ToString());
                sb.AppendLine(pc.level.value.ToString());
            }
        }

        foreach (var cont in availableConsumables)
        {
            sb.AppendLine(cont.level.value.ToString());
            sb.AppendLine(cont.id);
        }

        sb.AppendLine("acorn" + acorn.value);
        sb.AppendLine(
            chapters.SelectMany(val => val.markers.Select(m => m.beaten)).Count().ToString());

        foreach (var levelSlot in randomMapController.levelSlots)
        {
            sb.AppendLine(levelSlot.id);
            sb.AppendLine(levelSlot.cachedRandomLevel.ToString());
            sb.AppendLine(levelSlot.difficulty.ToString());
            sb.AppendLine(levelSlot.beaten.ToString());
            sb.AppendLine(levelSlot.Type.ToString());
            sb.AppendLine(levelSlot.killCount.ToString());
        }
        sb.AppendLine(experience.value.ToString());
        sb.AppendLine(upgradeResources.FormatEach(pair => pair.Key + pair.Value));
        sb.AppendLine(id);
        sb.AppendLine(enemyHpMultiplier.value.ToString());
        sb.AppendLine(linkedSocial.value);
        sb.AppendLine(nick.value);
        sb.AppendLine(questController.quests.FormatEach(quest => quest._id + quest.questType));
        sb.AppendLine(level.value.ToString());
        return sb.ToString();
    }
}
