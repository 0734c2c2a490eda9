/*
 * Models a champion arena event slot. Its timers, reward table and skip cost come from
 * battleDesign, and its level comes from LevelGenerator.GenerateChampionArena with the slot's
 * color. WakeUp marks the slot activated and subscribes to nowWithoutBattleTime; on each tick it
 * asks the server to reload once both reloadDate and activeDate have passed. After a run, the
 * chest, gem and consumable generators compare waveComplete with the ChampionArenaReward
 * thresholds to decide what is granted.
 */
using System;
using System.Collections.Generic;
using MsgPack.Serialization;

/// <summary>
/// Объект слота Чемпионской арены
/// </summary>
[Serializable]
[MessagePackRuntimeType]
public class ChampionArenaSlot : EventSlot
{
    /// <summary>
    /// Sets the fixed id for this slot type and the color that GenerateLevel and the chest reward
    /// use.
    /// </summary>
    public ChampionArenaSlot(CollorType color)
    {
        id = "ChampionArenaSlot";
        collor = color;
    }

    /// <summary>
    /// Leaves id and collor unset, so they have to be filled in by a deserializer or assigned
    /// later.
    /// </summary>
    public ChampionArenaSlot()
    {
    }

    public override void WakeUp()
    {
        base.WakeUp();
        isActivate.value = true;
        if (activeDate == null)
        {
            activeDate = new Cell<DateTime>(root.GetNow() + TimeSpan.FromMinutes(root.gameData.battleDesign.ChampionArenaTimers[1]));
        }
        // On each tick, once both the reload and the active windows have ended, sends a reload
        // sync keyed by the descriptor's numericId. It sends again on every later tick until the
        // dates move, for example through ReloadTime.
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
            return "Random_node_arena";
        }
    }

    protected override LevelSteps GenerateLevel()
    {
        return LevelGenerator.GenerateChampionArena(root, GameMode.Random, collor);
    }

    public override LocationType Type
    {
        get { return LocationType.ChampionArena; }
    }

    public override ChestStored GenerateChestStored()
    {
        var rewards = root.gameData.battleDesign.ChampionArenaReward;
        // FindLast returns the last entry in list order whose Level is at or below waveComplete.
        // With levels 5, 10, 20 and waveComplete 12, it yields the level-10 entry. If no entry is
        // reached, no chest is given.
        var chest = rewards.FindLast(tuple => tuple.Level <= waveComplete);
        if (chest == null)
        {
            return null;
        }

        // Both the monster level and the node level come from the instance controller's cached
        // monster level.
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
        var rewardList = bd.ChampionArenaReward;
        // Checks tiers 2, 1, 0 in that order and adds the arenaAdditionalReward amount for the
        // highest threshold reached. With levels 5, 10, 20 and waveComplete 12, this adds
        // arenaAdditionalReward[1]. Both lists need at least three entries.
        rew.count += waveComplete >= rewardList[2].Level ? bd.arenaAdditionalReward[2] :
                            waveComplete >= rewardList[1].Level ? bd.arenaAdditionalReward[1] :
                            waveComplete >= rewardList[0].Level ? bd.arenaAdditionalReward[0] :
                            0;
        // A zero count returns null instead of an empty gem reward.
        return rew.count == 0 ? null : rew;
    }

    public override RewardConsumables GenerateRewardConsumables()
    {
        var rewardList = root.gameData.battleDesign.ChampionArenaReward;
        // One boost is rolled only when the first tier's level has been reached.
        if (waveComplete >= rewardList[0].Level)
        {
            var consumeables = new RewardConsumables();
            consumeables.RollOneBoost(root);
            return consumeables;
        }
        return null;
    }

    public override List<RewardByLevel> GetRewardList()
    {
        return root.gameData.battleDesign.ChampionArenaReward;
    }

    protected override int GetReloadTimeMinutes()
    {
        return root.gameData.battleDesign.ChampionArenaTimers[0];
    }

    protected override int GetSkipCost()
    {
        return root.gameData.battleDesign.championArenaSkipCost;
    }

    public override void ReloadTime(bool force)
    {
        // Unless forced, the reset happens only after both windows have ended. It starts a new
        // reload period from now and ends the active period at once.
        if (force || (reloadDate.value <= root.GetNow() && activeDate.value <= root.GetNow()))
        {
            reloadDate.value = root.GetNow() + TimeSpan.FromMinutes(GetReloadTimeMinutes());
            activeDate.value = root.GetNow();
        }
    }

    public override int GetActiveTime()
    {
        // Uses ChampionArenaTimers[1] for the active window, the same index WakeUp uses. Index 0
        // holds the reload minutes.
        return root.gameData.battleDesign.ChampionArenaTimers[1];
    }
}
