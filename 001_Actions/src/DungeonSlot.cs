/*
 * Models a dungeon event slot. Its timers, rewards and skip cost come from battleDesign, and its
 * level comes from LevelGenerator.GenerateDungeon with the slot's color. WakeUp marks the slot
 * activated and, on each nowWithoutBattleTime tick, asks the server to reload once both the reload
 * and the active dates have passed. The reward generators compare waveComplete with the
 * DungeonReward thresholds. The active window length comes from the inherited GetActiveTime, which
 * reads DungeonTimers[1].
 */
using System;
using System.Collections.Generic;
using MsgPack.Serialization;

/// <summary>
/// Объект слота Подземелья
/// </summary>
[Serializable]
[MessagePackRuntimeType]
public class DungeonSlot : EventSlot
{
    /// <summary>
    /// Sets the fixed id for this slot type and the color used by level generation and chests.
    /// </summary>
    public DungeonSlot(CollorType color)
    {
        id = "DungeonSlot";
        collor = color;        
    }

    public DungeonSlot()
    {
    }

    public override void WakeUp()
    {
        base.WakeUp();
        isActivate.value = true;
        if (activeDate == null)
        {
            activeDate = new Cell<DateTime>(root.GetNow().AddMinutes(root.gameData.battleDesign.DungeonTimers[1]));
        }
        // Once both windows are over, sends a reload sync keyed by numericId on every tick until
        // the dates change.
        collect = root.nowWithoutBattleTime.Listen(val =>
        {
            if (reloadDate.value <= root.GetNow() && activeDate.value <= root.GetNow())
            {
                GameController.instance.Sync(new SyncReloadEventSlot()
                {
                    id = GetDesc().numericId,
                });
            }
        });
    }

    public override string icon
    {
        get
        {
            return "Random_node_dungeon";
        }
    }

    protected override LevelSteps GenerateLevel()
    {
        return LevelGenerator.GenerateDungeon(root, GameMode.Random, collor);
    }

    public override LocationType Type
    {
        get { return LocationType.Dungeon; }
    }

    public override ChestStored GenerateChestStored()
    {
        var rewards = root.gameData.battleDesign.DungeonReward;
        // Picks the last DungeonReward entry in list order whose Level is at or below
        // waveComplete. With levels 3, 8, 15 and waveComplete 9, the level-8 chest is chosen. If
        // no entry is reached, the result is null.
        var chest = rewards.FindLast(tuple => tuple.Level <= waveComplete);
        if (chest == null)
        {
            return null;
        }
        
        return new ChestStored
        {
            id = chest.Chest,
            acquiredFrom = ChestSource.RandomMap,
            collor = collor,
            monsterLevel = root.instanceController.cachedMonsterLevel,
            nodeLevel = root.instanceController.cachedMonsterLevel
        };
    }

    public override RewardGems GenerateRewardGems()
    {
        var bd = root.gameData.battleDesign;
        var rew = new RewardGems
        {
            isRolled = true,
            count = 0
        };
        var rewardList = bd.DungeonReward;
        // The highest reached tier decides the gem amount. With levels 3, 8, 15 and waveComplete
        // 15, this adds dungeonAdditionalReward[2]. Both lists need at least three entries.
        rew.count += waveComplete >= rewardList[2].Level ? bd.dungeonAdditionalReward[2] :
                            waveComplete >= rewardList[1].Level ? bd.dungeonAdditionalReward[1] :
                            waveComplete >= rewardList[0].Level ? bd.dungeonAdditionalReward[0] :
                            0;
        // A run below the first tier returns null instead of zero gems.
        return rew.count == 0 ? null : rew;
    }

    public override RewardConsumables GenerateRewardConsumables()
    {
        var rewardList = root.gameData.battleDesign.DungeonReward;
        // A single boost is granted once the first tier's level is reached.
        if (waveComplete >= rewardList[0].Level)
        {
            var consumeables = new RewardConsumables();
            consumeables.RollOneBoost(root);
            return consumeables;
        }
        return null;
    }

    protected override int GetReloadTimeMinutes()
    {
        return root.gameData.battleDesign.DungeonTimers[0];
    }

    protected override int GetSkipCost()
    {
        return root.gameData.battleDesign.dungeonSkipCost;
    }

    public override List<RewardByLevel> GetRewardList()
    {
        return root.gameData.battleDesign.DungeonReward;
    }

    public override void ReloadTime(bool force)
    {
        // A forced call skips the check. Otherwise the slot restarts its reload period only after
        // both the reload and the active dates are in the past.
        if (force || (reloadDate.value <= root.GetNow() && activeDate.value <= root.GetNow()))
        {
            reloadDate.value = root.GetNow() + TimeSpan.FromMinutes(GetReloadTimeMinutes());
            activeDate.value = root.GetNow();
        }
    }
}
