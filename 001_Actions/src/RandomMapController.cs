/*
 * Keeps the set of map slots (random level slots plus dungeon, champion arena and random-deck
 * event slots) for a serializable game-state object. It creates slots up to a level-dependent
 * total, keeps each color at no more than three slots, and rotates one island effect per color on
 * a timer. Spread seeds missing effect entries, caches the battle design and calls Init. Init
 * either waits for chapter index 1 to complete or subscribes to battle results, slot additions and
 * level changes, which all lead into Refresh. Battle outcomes arrive through BattleResult,
 * directly or through PetBattleResult, and a won random slot is removed and then replaced.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Random = System.Random;

[Serializable]
public class RandomMapController : Organism<PrimalBody, PrimalBody>
{
    /// <summary>
    /// The four colors that carry effects. Their order is the order in which ReloadAllEffects picks
    /// an effect for each color.
    /// </summary>
    private readonly List<CollorType> _colors = new List<CollorType> { CollorType.Red, CollorType.Blue, CollorType.Green, CollorType.Purple };
    private StaticGD _bd;
    /// <summary>
    /// Backing field for LastAddedSlot. While it is null, the getter falls back to the last
    /// RandomLevelSlot in levelSlots, and Last throws if there is no such slot.
    /// </summary>
    private LevelSlot _lastAddedSlot;
    /// <summary>
    /// Cleared by Init when the controller is still locked.
    /// </summary>
    public bool oneTimeRegenerate = true;
    public BioCollection<LevelSlot> levelSlots = new BioCollection<LevelSlot>();
    /// <summary>
    /// Time after which the per-color effects are re-rolled. Starting at MinValue makes the first
    /// check trigger a reload.
    /// </summary>
    public Cell<DateTime> reloadEffectsDate = new Cell<DateTime>(DateTime.MinValue);
    /// <summary>
    /// Current effect id for each color. Spread seeds every color in _colors with an empty string,
    /// so LoadEffect's lookup finds a key for those four colors.
    /// </summary>
    public Dictionary<CollorType, string> activeEffectsIds = new Dictionary<CollorType, string>();
    [JsonIgnore] public LevelSlot LastAddedSlot
    {
        get { return _lastAddedSlot ?? levelSlots.Last(val => val is RandomLevelSlot); }
        set { _lastAddedSlot = value; }
    }
    /// <summary>
    /// Results pushed here reach BattleResult only after Init subscribes, so results sent while the
    /// controller is locked are not handled.
    /// </summary>
    [JsonIgnore] public Stream<BattleResult> battleResult = new Stream<BattleResult>();
    /// <summary>
    /// Fires after each new random or tutorial slot is added.
    /// </summary>
    [JsonIgnore] public EmptyStream update = new EmptyStream();
    public bool overrideUnlock;
    public bool enabled;

    public RandomMapController()
    {
    }

    public override void Spread()
    {
        base.Spread();

        foreach (CollorType collorType in _colors)
        {
            if (!activeEffectsIds.ContainsKey(collorType))
            {
                activeEffectsIds[collorType] = string.Empty;
            }
        }

        // Lets overrideUnlock skip the wait for chapter completion in Init.
        if (overrideUnlock) { enabled = true; }

        _bd = root.gameData.battleDesign;
        Init();
    }

    public void Init()
    {
        // Locked path: a single listener waits for chapter index 1 to become completed, then sets
        // enabled and re-enters Init to take the full path. Until then there are no battle, slot
        // or level subscriptions.
        if (!enabled)
        {
            root.chapters[1].completed.Where(b => b).Once().Listen(() =>
            {
                enabled = true;
                Init();
            });
            oneTimeRegenerate = false;
            return;
        }

        collect = battleResult.Listen(val => BattleResult(val, root));

        // Re-rolls a slot's numericId from root.random until no other slot shares it.
        // TrySkipLevelReload, SendPetToBattle and slot position syncs all address slots by this
        // id.
        collect = levelSlots.ProcessEach(slot =>
        {
            slot.GetInfo();
            while (levelSlots.ContainsAny(levelSlot => levelSlot.GetDesc().numericId == slot.GetDesc().numericId && levelSlot != slot))
            {
                slot.GetDesc().numericId = root.random.InternalSample();
            }
        });

        levelSlots.asCell.Bind(slots => root.random.logger.Log(slots.FormatEach(slot => slot.GetDesc().numericId.ToString()), false));
        Refresh();
        collect = root.level.ListenUpdates(_ => Refresh());
        // Effects are bound only once the randomEffectInit tutorial trigger is set.
        if (root.tutorialCustomTrigger.randomEffectInit.value) BindEffects();
    }

    /// <summary>
    /// Applies the current color effects to every existing slot and to each slot added later. On
    /// every nowWithoutBattleTime tick it sends a CheckRandomMapReloadEffects sync once
    /// reloadEffectsDate has passed.
    /// </summary>
    public void BindEffects()
    {
        root.logger.Log("BindEffects");
        levelSlots.ForEach(LoadEffect);
        collect = root.nowWithoutBattleTime.Listen(val =>
        {
            if (reloadEffectsDate.value < root.GetNow())
            {
                GameController.instance.Sync(new CheckRandomMapReloadEffects());
            }
        });
        collect = levelSlots.ObserveAdd().Listen(val =>
        {
            root.logger.Log("effect add " + val.Value.id);
            LoadEffect(val.Value);
        });
    }

    public void CheckRandomMapReloadEffects()
    {
        // ReloadAllEffects repeats this date check itself.
        if (reloadEffectsDate.value < root.GetNow()) ReloadAllEffects();
    }

    public void TrySkipPetFight(RandomLevelSlot slot, bool isFree)
    {
        GameController.instance.Sync(new TrySkipPetFight { slotId = slot.GetDesc().numericId, free = isFree });
    }

    public bool TrySkipLevelReload(LevelSlot slot)
    {
        // Pins the clock so that the skip cost and the new reloadDate use the same instant.
        // overrideNow is cleared on both exits.
        root.overrideNow = root.GetNow();
        // Before the explore tutorial is done the skip costs 0. After it, the cost comes from the
        // slot's time-based skip cost.
        Acorn cost = new Acorn(root.tutorialCustomTrigger.randomExploreTutorial.value ? slot.GetSkipCostByTime(true) : 0);
        if (!cost.CheckPay(root))
        {
            root.overrideNow = null;
            return false;
        }
        // Runs only after payment is confirmed possible. It is followed by analytics, the actual
        // payment and the local reloadDate update.
        new TrySkipLevelReload { slotId = slot.GetDesc().numericId }.Send();
        AnalyticsUtils.Crystals(string.Empty, CrystalActionType.speed_up, cost.count, slot.Type.ToString(), string.Empty, slot.collor.ToString(), ComeType.decome);
        cost.Pay(root);
        root.logger.Log("try skip level reload price: " + cost.count + " lastReloadDate "+slot.reloadDate.value);
        root.logger.Log(slot.id + " last reload" + slot.reloadDate.value.ToString("s"));
        slot.reloadDate.value = root.GetNow();
        root.logger.Log(slot.id + " set reload" + slot.reloadDate.value.ToString("s"));
        root.overrideNow = null;
        return true;
    }

    public void SendPetToBattle(RandomLevelSlot slot, PrimalBody body, string petId)
    {
        new SendPetToBattle { petId = petId, slotId = slot.GetDesc().numericId }.Send();
        slot.petInBattle.value = true;
        slot.petId.value = petId;
        // The pet returns friendAdventureTime minutes from now. For example, a value of 30 sets an
        // end 30 minutes ahead, and the passives controller receives the same end time.
        slot.petBattleEnd.value = root.GetNow() + TimeSpan.FromMinutes(root.gameData.battleDesign.friendAdventureTime);
        root.instanceController.passivesController.GoToBattle(petId, slot.petBattleEnd.value);
    }

    /// <summary>
    /// Matches the saved level and the slot by source id. If a random slot is lost, its level save
    /// data is kept in body.randomLevels, added only once. If it is won, the saved level and the
    /// slot are dropped, and Refresh receives the slot so the replacement avoids its color. Other
    /// slots are reloaded only on victory.
    /// </summary>
    public void BattleResult(BattleResult val, PrimalBody body)
    {
        var level = body.randomLevels.FirstOrDefault(val2 => val2.id == val.level.source.id);
        var slot = levelSlots.FirstOrDefault(slot1 => slot1.GetInfo().source.id == val.level.source.id);

        if (slot is RandomLevelSlot)
        {
            if (!val.victory)
            {
                if (!body.randomLevels.Contains(level)) { body.randomLevels.Add(val.level.SaveData()); }
            }
            else
            {
                body.randomLevels.Remove(level);

                levelSlots.Remove(slot);
                Refresh(slot);

                // Reload is suppressed only mid pet-battle tutorial, meaning petInBattle is set,
                // the tutorial has not ended and exactly one random tutorial has been completed.
                // It is also suppressed when ReloadEasyOrNormalMarker returns true.
                var reloadLocation = body.tutorialCustomTrigger.endPetBattleTutorial.value || body.tutorialCustomTrigger.randomTutorialCompleteCount != 1 || !body.tutorialCustomTrigger.petInBattleTutorial.value;
                reloadLocation = reloadLocation && !ReloadEasyOrNormalMarker();

                if (reloadLocation) LastAddedSlot.ReloadTime(true);
            }
        }
        else if (val.victory) ReloadEventSlot(slot);
    }

    /// <summary>
    /// Applies only during the explore-after-fight tutorial. It returns false when another easy or
    /// normal random slot is not reloading. Otherwise it returns true if LastAddedSlot itself is
    /// easy or normal. If it is not, it resets the first easy or normal slot's reloadDate to now
    /// and returns false.
    /// </summary>
    private bool ReloadEasyOrNormalMarker()
    {
        if (!root.tutorialCustomTrigger.randomExploreAfterFight || !root.tutorialCustomTrigger.randomExploreTutorial.value)
            return false;

        var tutorSlotReloading = levelSlots.OfType<RandomLevelSlot>().Any(val => val != LastAddedSlot && (val.difficulty == Difficulty.Easy || val.difficulty == Difficulty.Normal) && !val.isReloading.value);
        if (tutorSlotReloading) return false;

        if (LastAddedSlot.difficulty == Difficulty.Easy || LastAddedSlot.difficulty == Difficulty.Normal) return true;

        var tutorialSlot = levelSlots.OfType<RandomLevelSlot>().FirstOrDefault(val => val.difficulty == Difficulty.Easy || val.difficulty == Difficulty.Normal);
        if (tutorialSlot != null) tutorialSlot.reloadDate.value = root.GetNow();
        return false;
    }

    public void Refresh(LevelSlot completedSlot = null)
    {
        root.logger.Log("Random refresh");
        // Until randomExploreAfterFight is set, the map holds only the single
        // "TutorialRandomLevel" slot, created once.
        if (!root.tutorialCustomTrigger.randomExploreAfterFight) 
        {
            if (levelSlots.Any(val => val.id == "TutorialRandomLevel")){Logger.Say("already exist tutor");return;}
            Logger.Say("create tutor");
            LastAddedSlot = CreateTutorialSlot();
            levelSlots.Add(LastAddedSlot);
            update.Send();
        }
        else
        {
            GenerateEventSlots();
            // Missing random slots equal the level's RandomMapTotal minus the current random
            // slots. For example, a total of 6 with 4 present gives 2 attempts, and the loop stops
            // at the first color that cannot take a slot.
            int slotsCount = Utils.ValueByLevel(_bd.RandomMapTotal, root.level.value) - levelSlots.Count(s => s is RandomLevelSlot);
            if (slotsCount <= 0) return;
            for (var i = 0; i < slotsCount; i++)
            {
                // Excludes the completed slot's color so the replacement lands elsewhere.
                // CollorType.Any means no color is excluded.
                CollorType color = GetColor(false, completedSlot?.collor??CollorType.Any);
                // The shuffle makes TryAddSlot take a random difficulty among those the color
                // still lacks.
                IEnumerable<Difficulty> difficulties = new List<Difficulty> { Difficulty.Easy, Difficulty.Normal, Difficulty.Hard }.Shuffle(root.random);
                if (!TryAddSlot(difficulties, color)) break;
            }
        }
    }

    /// <summary>
    /// Counts all slots per color and keeps the colors with fewer than 3 that differ from
    /// oldSlotColor. For events it also requires fewer than 2 event slots of that color. If no
    /// color qualifies, it returns oldSlotColor. For example, with Blue 3, Red 2, Green 1, Purple 0
    /// and an old color of Red, the result is Green or Purple.
    /// </summary>
    private CollorType GetColor(bool isEvent = false, CollorType oldSlotColor = CollorType.Any)
    {
        var squares = new Dictionary<CollorType, int>{ { CollorType.Blue, 0 }, { CollorType.Green, 0 }, { CollorType.Purple, 0 }, { CollorType.Red, 0 } };
        foreach (var val in levelSlots)
        {
            squares[val.collor]++;
        }
        var colors = squares.Where(pair=>pair.Value < 3).Where(pair=> oldSlotColor == CollorType.Any || pair.Key != oldSlotColor).ToList();
        if (isEvent)
        {
            var eventColors = levelSlots.OfType<EventSlot>().Select(val => val.collor);
            colors = colors.Where(islandColor => eventColors.Count(c => c == islandColor.Key) < 2).ToList();
            if(colors.Count == 0) return oldSlotColor;
        }
        return colors.Count > 0 ? colors.RandomElement(root.random).Key : oldSlotColor;
    }

    /// <summary>
    /// A color holds at most one random slot per difficulty, so at most three. The method returns
    /// false once all three exist for the color.
    /// </summary>
    private bool TryAddSlot(IEnumerable<Difficulty> difficulties, CollorType color)
    {
        var colorSlots = levelSlots.OfType<RandomLevelSlot>().Where(s => s.collor == color).ToList();

        foreach (Difficulty difficulty in difficulties)
        {
            if (colorSlots.All(n => n.difficulty != difficulty))
            {
                LastAddedSlot = CreateSlot(root.random.InternalSample().ToString(), difficulty, color);
                levelSlots.Add(LastAddedSlot);
                update.Send();
                return true;
            }
        }
        return false;
    }

    private void ReloadEventSlot(LevelSlot slot)
    {
        root.logger.Log("ReloadEventSlot" + slot.id);
        // Moves the event slot to a different color where possible. isNew makes RandomRegion pick
        // a fresh position for it, and the kill count restarts with the reload.
        slot.collor = GetColor(true, slot.collor);
        slot.isNew.value = true;
        slot.ReloadTime(true);
        slot.killCount.Clear();
    }

    public RandomLevelSlot CreateSlot(string id, Difficulty difficulty, CollorType collor)
    {
        root.logger.Log("CreateSlot" + id + ' ' + difficulty + ' ' + collor);
        var customSlot = new RandomLevelSlot
        {
            difficulty = difficulty,
            collor = collor,
            isActivate = new BoolCell(true),
            reloadDate = new Cell<DateTime>(root.GetNow()),
            id = id
        };
        root.logger.Log(id + ' ' + customSlot.reloadDate.value.ToString("s"));
        return customSlot;
    }

    /// <summary>
    /// During the pet-battle tutorial the slot uses FriendTutorNode: Item1 is the color, Item2
    /// overrides the difficulty level and Item3 is the difficulty. Otherwise it uses the plain
    /// tutor node settings.
    /// </summary>
    public RandomLevelSlot CreateTutorialSlot()
    {
        RandomLevelSlot slot = null;
        if (root.tutorialCustomTrigger.petInBattleTutorial.value && !root.tutorialCustomTrigger.endPetBattleTutorial.value)
        {
            slot = CreateSlot("TutorialRandomLevel", GameData.bd.FriendTutorNode.Item3, GameData.bd.FriendTutorNode.Item1);
            slot.overrideDifficultLevel = GameData.bd.FriendTutorNode.Item2;
        }
        else
        {
            slot = CreateSlot("TutorialRandomLevel", GameData.instance.battleDesign.TutorNodeDifficulty, GameData.instance.battleDesign.TutorNodeColor);
        }
        return slot;
    }

    public void PetBattleResult(RandomLevelSlot slot, PrimalBody body, PetFightResultData val)
    {
        var data = new BattleResult();
        var petId = slot.petId.value;

        data.victory = val.result;
        data.level = slot.GetInfo();

        // A skipped or lost fight resets the pet's passives, and a real win puts the pet to rest.
        if (val.skipped || !val.result)
        {
            root.instanceController.passivesController.Reset(petId);
        }
        else
        {
            root.instanceController.passivesController.ActivateRest(petId);
        }

        // A win produces the pet reward instead of going through BattleResult. Only a loss goes
        // through BattleResult, which keeps the level data.
        if (val.result)
            slot.GeneratePetReward();
        else BattleResult(data, body);
    }

    private void GenerateEventSlots()
    {
        root.logger.Log("GenerateEventSlots");
        // Each event kind gets at most one slot, created once its tutorial flag is set.
        // GetColor(true) keeps event slots to fewer than two per color.
        if (levelSlots.All(val => !(val is DungeonSlot)) && root.tutorialCustomTrigger.dungeonTutorial)
        {
            var slot = new DungeonSlot(GetColor(true));
            levelSlots.Add(slot);
        }
        if (levelSlots.All(val => !(val is ChampionArenaSlot)) && root.tutorialCustomTrigger.championArenaTutorial)
        {
            var slot = new ChampionArenaSlot(GetColor(true));
            levelSlots.Add(slot);
        }

        if (levelSlots.All(val => !(val is RandomDeckSlot)) && root.tutorialCustomTrigger.randomDeckTutorial) //не шаблонитсь, т.к. необходимо соблюдать порядок генерации в слоте в файле RandomMapView.cs
        {
            var slot = new RandomDeckSlot(GetColor(true));
            levelSlots.Add(slot);
        }
    }

    public void ReloadAllEffects()
    {
        if (reloadEffectsDate.value < root.GetNow())
        {
            root.logger.Log("ReloadAllEffects");
            // The pool is computed once and leaves out the currently active ids, so no color is
            // given an effect that is active at the time of the reload.
            var rangeEffects = root.gameData.instaceEffectPrototypes.OfType<IslandEffect>().Where(val => !activeEffectsIds.ContainsValue(val.id)).ToList();
            root.logger.Log(rangeEffects.FormatEach(effect => effect + "  "));

            foreach (CollorType type in _colors)
            {
                CollorType innerColor = type;
                IslandEffect ef = rangeEffects.Where(val => val.color == innerColor).RandomElement(root.random);
                levelSlots.Where(slot => slot.collor == innerColor)
                    .ForEach(slot => slot.ReplaceEffect(ef.id));
                activeEffectsIds[innerColor] = ef.id;
                root.logger.Log("set color " + innerColor + " " + ef.id);
            }
            // The next re-roll is due ChangeModTimer minutes from now.
            reloadEffectsDate.value = root.GetNow() + TimeSpan.FromMinutes(_bd.ChangeModTimer);
        }
    }

    public void LoadEffect(LevelSlot slot)
    {
        root.logger.Log("new random slot " + slot.GetDesc().numericId);
        if(activeEffectsIds[slot.collor] != null) slot.ReplaceEffect(activeEffectsIds[slot.collor]);
    }

    /// <summary>
    /// If the target color already has 3 slots, its first slot is evicted to a random color that
    /// has fewer than 3. The evicted slot reloads its effect and is flagged new so it is
    /// repositioned. The moved slot is then treated the same way.
    /// </summary>
    public void PlaceSlotToColor(LevelSlot slot, CollorType color)
    {
        if (slot.collor == color) return;
        if (levelSlots.Count(val => val.collor == color) >= 3)
        {
            var oldSlot = levelSlots.FirstOrDefault(val => val.collor == color);
            var nonActiveColors = _colors.Where(val => levelSlots.Count(l => l.collor == val) < 3);
            var oldColor = nonActiveColors.RandomElement(root.random);
            oldSlot.collor = oldColor;
            LoadEffect(oldSlot);
            oldSlot.isNew.value = true;
        }
        slot.collor = color;
        slot.isNew.value = true;
        LoadEffect(slot);
    }

    public void ResetSlot(LevelSlot slot)
    {
        // Resetting the reload date to now.
        slot.reloadDate.value = root.GetNow();
    }
}
