/*
 * Base map slot that holds a level's persisted state: difficulty, color, reload date, kill counts,
 * wave progress and island effects. WakeUp converts reloadDate to UTC and updates isReloading on
 * each nowWithoutBattleTime tick. GetInfo generates the level lazily through the subclass's
 * GenerateLevel. GenerateLevelInternal records the random numbers used in randoms so the same
 * level can be rebuilt. Monster, reward and skip-cost queries read from that generated level and
 * from battleDesign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;

[Serializable]
[TypeRequired]
[MessagePackRuntimeType]
public class LevelSlot : Organism<RandomMapController, PrimalBody>, ILevelState, IIslandEffect, IId
{
    // 0 id
    // 1 difficulty
    // 2 collor
    // 3 reloadDate
    // 4 activate
    // 5 position
    // 6 isnew
    // 7 kill count
    // 8 wavecomplete
    // 9 attemptCount
    // 10 beaten
    // 11 islandEffects

    // 5 position
    // 7 kill count
    // 8 wavecomplete
    // 9 attemptCount
    // 10 beaten

    [MessagePackMember(1)]
    public Difficulty difficulty;
    [MessagePackMember(2)]
    public CollorType collor;
    [MessagePackMember(3)]
    public Cell<DateTime> reloadDate;

    [MessagePackMember(4)]
    public Cell<bool> isActivate = new BoolCell();
    [MessagePackMember(5)]
    public Cell<Position> position = new Cell<Position>(new Position(0, 0));
    [MessagePackMember(6)]
    public Cell<bool> isNew = new BoolCell(true);

    [Newtonsoft.Json.JsonIgnore]
    public readonly Cell<bool> isReloading = new BoolCell(false);
    [MessagePackMember(7)]
    public List<int> killCount { get; set; }
    [MessagePackMember(8)]
    public int waveComplete { get; set; }
    [MessagePackMember(9)]
    public int attemptCount { get; set; }
    [MessagePackMember(10)]
    public bool beaten { get; set; }
    [MessagePackMember(11)]
    List<string> _islandEffects = new List<string>();

    /// <summary>
    /// Cached result of GenerateLevelInternal, filled on the first GetInfo call.
    /// </summary>
    protected LevelSteps _levelSteps;
    [MessagePackMember(0)]
    public string id { get; set; }

    public int overrideDifficultLevel = int.MinValue;
    /// <summary>
    /// Random sequence recorded during generation. When present, it is replayed so the same level
    /// comes back.
    /// </summary>
    public int[] randoms;
	public int cachedRandomLevel;
    public LevelSlot()
    {
        killCount = new List<int>();
    }

    public virtual string icon {
        get {
            return "";
        }
    }

    public override void WakeUp()
    {
        base.WakeUp();

        if (reloadDate == null)
        {
            reloadDate = new Cell<DateTime>(DateTime.MinValue);
        }
        reloadDate.Value = reloadDate.Value.ToUniversalTime();
        root.logger.Log(id + "set reload and activate " + reloadDate.value.ToString("s"));
        // time refresh stream
        collect = root.nowWithoutBattleTime.Listen(val =>
        {
            // True while reloadDate is now or later and the subclass's CheckReload also agrees.
            isReloading.value = reloadDate.value >= root.GetNow() && CheckReload();
        });
    }

    public virtual void ReloadTime(bool force)
    {
        reloadDate.value = root.GetNow() + TimeSpan.FromMinutes(GetReloadTimeMinutes());
        root.logger.Log(id + " set reload " + reloadDate.value.ToString("s"));
    }

    [Newtonsoft.Json.JsonIgnore]
    public virtual LocationType Type
    {
        get { return LocationType.Any; }
    }

    /// <summary>
    /// Методы брали информацию из GenerateLevel, но он существовал только внутри наследников,
    /// теперь информация может быть сохранена и нужные методы по-прежнему работают.
    /// </summary>
    public LocalMarkerDescription GetDesc()
    {
        // The descriptor comes from the generated level, so calling this may trigger generation.
        return GetInfo().source;
    }

    public bool ChestAvailable()
    {
        return GetChest() != null;
    }

    public Chest GetChest()
    {
        return null;
    }

    public List<List<MonsterInformation>> GetMonsters()
    {
        // Collects each Enemy stage's cached monster list, giving one inner list per enemy stage.
        return
            GetInfo().steps.Where(s => s.type == StageActionType.Enemy)
                .Select(s => s.packDescription as RandomLevelPackProvider)
                .Select(provider => provider.cached)
                .ToList();
    }

    public List<IGrouping<string, RewardInfo>> GetRewards()
    {
        // Looks up the RandomLevel drop table for each monster type. Types without a table give
        // null, which the next line filters out.
        var packs = GetMonsters().SelectMany(list => list).Select(pack =>
            GameData.instance.drops.FirstOrDefault(val => val.type == pack.monsterType && val.source == LocationType.RandomLevel)).ToList();
        var allPacks = packs.Where(val => val != null).SelectMany(val => val.items).ToList();
        // Card rewards are excluded. The remaining trophies are rolled at the slot level and
        // grouped by name.
        return
            allPacks.Where(rew => rew.typeOfReward != ChestRewardType.Cards)
                .SelectMany(r => r.GetTrophies(root, ChestSource.RandomMap, MonsterType.Casual, level, collor, GameData.instance.battleDesign.RandomMap2, false, level))
                .GroupBy(val => val.Name).ToList();
    }

    public virtual ChestStored GenerateChestStored()
    {
        return null;
    }

    public virtual RewardGems GenerateRewardGems()
    {
        return null;
    }

    public virtual RewardConsumables GenerateRewardConsumables()
    {
        return null;
    }

    public void ForceRegenerate()
    {
        // Rebuilds the level by replaying the saved randoms if any exist.
        _levelSteps = GenerateLevelInternal(false);
    }

    [Newtonsoft.Json.JsonIgnore]
    public virtual int level
    {
        get {
            return root.GetMonsterLevel(difficulty, GameMode.Random);
        }
    }

    public LevelSteps GetInfo()
    {
        // Generates the level only on the first call and returns the cache afterwards.
        return _levelSteps ?? (_levelSteps = GenerateLevelInternal(false));
    }

    protected virtual LevelSteps GenerateLevel()
    {
        return null;
    }

    public LevelSteps GenerateLevelInternal(bool forceRecreate)
    {
        var old = root.random;
        // With saved randoms and no forced rebuild, root.random is swapped for a generator that
        // replays them. Otherwise the live generator starts recording.
        if (randoms != null && !forceRecreate)
        {
            old = root.random;
            root.random = new Utils.RandomGeneratorFromSave(0, randoms, "pb");
        }
        else
        {
            root.random.ReplayStart();
        }
        
        LevelSteps info;
        try
        {
            info = GenerateLevel();
        }
        catch (Exception e)
        {
            // If generation fails, the live generator is restored and generation runs again.
            // forceRecreate is set so the new sequence replaces randoms.
            root.random = old;
            root.random.ReplayStart();
            info = GenerateLevel();
            forceRecreate = true;
            // attempt to collect debug information
            try
            {
                root.logger.Log(e.Message + " " + e.StackTrace + id + " " + randoms.FormatEach(i => i + " "));
            }
            catch (Exception)
            {
                // ignored
            }
        }
        // The replay path restores the live generator. The recording path stores the numbers it
        // drew into randoms.
        if (randoms != null && !forceRecreate)
        {
            root.random = old;
        }
        else
        {
            randoms = root.random.ReplayStop();
        }

        return info;
    }

    public List<string> effects
    {
        get { return _islandEffects; }
        set { _islandEffects = value; }
    }

    /// <summary>
    /// Replaces all current effects with the given one.
    /// </summary>
    public void ReplaceEffect(string id)
    {
        _islandEffects.Clear();
        _islandEffects.Add(id);
    }

    protected virtual int GetReloadTimeMinutes()
    {
        return root.gameData.battleDesign.RandomMap1;
    }

    protected virtual int GetSkipCost()
    {
        return root.gameData.battleDesign.randomMarkerSkipCost;
    }

    public int GetSkipCostByTime(bool logThis = false)
    {
        // timeCoef is the fraction of the reload period still left. With 30 of 60 minutes left and
        // a skip cost of 10, it is 0.5 and the cost is floor(5) = 5.
        var timeCoef = (reloadDate.value - root.GetNow()).TotalMinutes / GetReloadTimeMinutes();
        if (logThis)
        {
            root.logger.Log(" timeCoef" + timeCoef);
        }
        // The cost never drops below 1, even after the reload period has passed.
        return ((int)Math.Floor(timeCoef * GetSkipCost())).Clamp(1, int.MaxValue);
    }

    protected virtual bool CheckReload()
    {
        // By default, only reloadDate decides isReloading.
        return true;
    }
}
