/*
 * A regular random map slot whose level comes from LevelGenerator.GenerateRandomLevel. It also
 * supports sending a pet to fight it. While petInBattle is set and petBattleEnd has passed, each
 * globalTime tick requests a pet fight result sync. GeneratePetReward rolls monster drops without
 * experience, creates a chest and sets haveReward. Applyreward then sends the reward message. The
 * event-slot reward generators return null here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UniRx;

/// <summary>
/// Обычный рендом слот
/// </summary>
[Serializable]
public class RandomLevelSlot : LevelSlot
{
    /// <summary>
    /// Time when the current pet battle finishes. It is also used for the pet skip cost.
    /// </summary>
    public Cell<DateTime> petBattleEnd = new Cell<DateTime>(DateTime.MinValue);
    public Cell<string> petId = new Cell<string>(string.Empty);
    /// <summary>
    /// Receives pet fight results, which WakeUp hands to carrier.PetBattleResult.
    /// </summary>
    public Stream<PetFightResultData> petFightResult = new Stream<PetFightResultData>();
    public Stream<bool> getReward = new Stream<bool>();
    public Cell<bool> petInBattle = new BoolCell(false);
    public Cell<bool> haveReward = new BoolCell(false);
    /// <summary>
    /// The first resource reward found by GeneratePetReward. Applyreward requires it.
    /// </summary>
    public RewardResources resources;
    public ChestStored chest;

    public override string icon
    {
        get {
            return "Randommap_";
        }
    }

    protected override LevelSteps GenerateLevel()
    {
        // Passes the slot's difficulty, color, type, id and override level to the generator.
        return LevelGenerator.GenerateRandomLevel(root, GameMode.Random, difficulty, collor, Type, id, overrideDifficultLevel);
    }

    public override LocationType Type
    {
        get { return LocationType.RandomLevel; }
    }

    public override void WakeUp()
    {
        base.WakeUp();

        // After a result, the pet leaves battle and petBattleEnd is set to now, so
        // GetPetSkipCostByTime drops to 0.
        collect = petFightResult.Listen(val =>
        {
            carrier.PetBattleResult(this, root, val);
            petInBattle.value = false;
            petBattleEnd.value = root.GetNow();
        });

        // Each getReward event reports a victory for this slot's level to the carrier.
        collect = getReward.Listen(result => carrier.BattleResult(new BattleResult
        {
            victory = true,
            level = GetInfo()
        }, root));

        collect = root.globalTime.Bind(val =>
        {
            if (petInBattle.value && petBattleEnd.value <= root.GetNow())
            {
                // Identifies the level by the descriptor's string id, not by numericId.
                GameController.instance.Sync(new SyncPetFightResultData
                {
                    levelId = GetDesc().id,
                });
            }
        });
    }

    public void Applyreward()
    {
        // Needs both the haveReward flag and a resource reward before syncing.
        if (!haveReward.value || resources == null)
        {
            root.logger.Log("Apply non-existent reward");
            return;
        }
        GameController.instance.Sync(new PetBattleRewardMessage
        {
            slotId = GetDesc().numericId,
        });
    }
    
    public void GeneratePetReward()
    {
        var rewardPack = new RewardPack();
        foreach (var pack in GetMonsters().SelectMany(val => val))
        {
            // Uses the drop table for this monster type and the level's own location type, rolled
            // once at the slot level.
            var reward = GameData.instance.drops.FirstOrDefault(val => val.type == pack.monsterType && val.source == GetInfo().source.locationType).Clone();
            reward.Roll(root, GetInfo(), 1, true, level);
            rewardPack.Add(reward);
        }

        // Experience rewards are removed. The list is copied first so that removing items does not
        // break the loop.
        foreach (var rew in rewardPack.items.Where(val => val is RewardExperience).ToList())
        {
            rewardPack.items.Remove(rew);
        }

        chest = new ChestStored
        {
            id = root.gameData.battleDesign.RandomMap2,
            acquiredFrom = ChestSource.PetRandomMap,
            collor = GetInfo().source.collor,
            monsterLevel = root.instanceController.cachedMonsterLevel,
            nodeLevel = root.instanceController.cachedMonsterLevel
        };
        haveReward.value = true;
        // The chest level is taken from the descriptor's packDifficulty, which can differ from the
        // slot's own difficulty.
        chest.SetLevel(root.GetMonsterLevel(GetDesc().packDifficulty, GameMode.Random));
        // Only the first RewardResources item is kept. Other reward kinds in the pack are not
        // stored here.
        resources = rewardPack.items.FirstOrDefault(val => val is RewardResources) as RewardResources;
        AnalyticsUtils.Chests("random_node", collor.ToString(), "friend", chest.id, chest.chestLevel.ToString());
    }
    
    int GetPetSkipCost()
    {
        return root.gameData.battleDesign.randomMarkerFriendSkipCost;
    }

    int GetPetBattleTime()
    {
        return root.gameData.battleDesign.friendAdventureTime;
    }

    public int GetPetSkipCostByTime()
    {
        var timeCoef = ((petBattleEnd.value - root.GetNow()).TotalMinutes / GetPetBattleTime());
        // With a 120-minute battle, 30 minutes left and a skip cost of 8, the coefficient is 0.25
        // and the cost is 2. After the end time, the cost is 0.
        return ((int)Math.Floor(timeCoef * GetPetSkipCost())).Clamp(0, int.MaxValue);
    }

    public override ChestStored GenerateChestStored()
    {
        return null;
    }

    public override RewardGems GenerateRewardGems()
    {
        return null;
    }

    public override RewardConsumables GenerateRewardConsumables()
    {
        return null;
    }
}

/// <summary>
/// Outcome of a pet fight. skipped defaults to false.
/// </summary>
public class PetFightResultData
{
    public bool result;
    public bool skipped;

    public PetFightResultData(bool result, bool skipped = false)
    {
        this.result = result;
        this.skipped = skipped;
    }
}
