/*
 * An event slot for the random-deck mode whose timers, rewards and skip cost all come from the
 * battle design data. WakeUp opens an active window and, on each time tick, requests a reload
 * through GameController once that window has passed. Rewards are tiered by how many waves were
 * completed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MsgPack.Serialization;

[Serializable, MessagePackRuntimeType]
public class RandomDeckSlot : EventSlot
{
    public RandomDeckSlot(CollorType color)
    {
        id = "RandomDeckSlot";
        collor = color;
    }

    public RandomDeckSlot()
    {

    }

    public override void WakeUp()
    {
        base.WakeUp();
        isActivate.value = true;

        // An existing activeDate is kept. Only a missing one starts a window of
        // RandomDeckTimers[1] minutes, the same value GetActiveTime returns.
        if (activeDate == null)
        {
            activeDate = new Cell<DateTime>(root.GetNow() + TimeSpan.FromMinutes(root.gameData.battleDesign.RandomDeckTimers[1]));
        }
        
        collect = root.nowWithoutBattleTime.Listen((val) =>
        {
            if (!isReloading.value && activeDate.value <= root.GetNow())
            {
                GameController.instance.Sync(new SyncReloadEventSlot() { id = GetDesc().numericId });
            }
        });
    }

    public override string icon { get { return "Random_node_Deck"; } }

    protected override LevelSteps GenerateLevel()
    {
        return LevelGenerator.GenerateRandomDeck(root, GameMode.Random, collor);
    }

    public override LocationType Type { get { return LocationType.RandomDeck; } }

    public override ChestStored GenerateChestStored()
    {
        List<RewardByLevel> rewardByLevelList = root.gameData.battleDesign.RandomDeckReward;
        // Takes the last entry in list order whose Level is at most waveComplete. For example,
        // levels 5, 10 and 15 with 12 waves give the 10 entry. Below the first level there is no
        // chest.
        var reward = rewardByLevelList.FindLast(tuple => (tuple.Level <= waveComplete));
        if (reward == null)
        {
            return null;
        }
        
        return new ChestStored
        {
            id = reward.Chest,
            acquiredFrom = ChestSource.RandomMap,
            collor = collor,
            monsterLevel = root.instanceController.cachedMonsterLevel,
            nodeLevel = root.instanceController.cachedMonsterLevel
        };
    }

    public override RewardGems GenerateRewardGems()
    {
        StaticGD gameData = root.gameData.battleDesign;
        var reward = new RewardGems
        {
            isRolled = true,
            count = 0
        };
        List<RewardByLevel> rewardByLevelList = gameData.RandomDeckReward;
        // Checks the first three tiers from highest down, so the list needs at least three
        // entries. For example, 10 waves against 5, 10 and 15 pays randomDeckAdditionalReward[1];
        // below every tier the result is null.
        reward.count += (waveComplete >= rewardByLevelList[2].Level ? gameData.randomDeckAdditionalReward[2] :
            (waveComplete >= rewardByLevelList[1].Level ? gameData.randomDeckAdditionalReward[1] :
            (waveComplete >= rewardByLevelList[0].Level ? gameData.randomDeckAdditionalReward[0] : 0)));

        return reward.count == 0 ? null : reward;
    }

    public override RewardConsumables GenerateRewardConsumables()
    {
        List<RewardByLevel> rewardByLevelList = root.gameData.battleDesign.RandomDeckReward;
        // Grants one boost once the first tier is reached.
        if (waveComplete >= rewardByLevelList[0].Level)
        {
            RewardConsumables res = new RewardConsumables();
            res.RollOneBoost(root, 1);
            return res;
        }

        return null;
    }

    public override List<RewardByLevel> GetRewardList()
    {
        return root.gameData.battleDesign.RandomDeckReward;
    }

    protected override int GetReloadTimeMinutes()
    {
        return root.gameData.battleDesign.RandomDeckTimers[0];
    }

    protected override int GetSkipCost()
    {
        return root.gameData.battleDesign.randomDeckSkipCost;
    }

    public override void ReloadTime(bool force)
    {
        // && binds tighter than ||, so force skips the check. Otherwise this runs only when the
        // slot is not reloading and the active window has ended, the same test the WakeUp listener
        // uses.
        if (force || !isReloading.value && activeDate.value <= root.GetNow())
        {
            reloadDate.value = root.GetNow() + TimeSpan.FromMinutes(GetReloadTimeMinutes());
            activeDate.value = root.GetNow();

            root.logger.Log("set reload and activate " + reloadDate.value.ToString("s") + " " + activeDate.value.ToString("s"), false);
        }
    }

    public override int GetActiveTime()
    {
        return root.gameData.battleDesign.RandomDeckTimers[1];
    }
}
