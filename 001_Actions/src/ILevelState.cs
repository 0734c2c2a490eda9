/*
 * Declares per-level state that extends IId with kill counts, the completed wave, the attempt
 * count and a beaten flag. From that state it yields level info, the chest, the monsters, the
 * grouped rewards and the generated reward objects.
 */
using MsgPack.Serialization;

using System.Collections.Generic;
using System.Linq;

public interface ILevelState: IId
{
    List<int> killCount { get; set; }
    int waveComplete { get; set; }
    int attemptCount { get; set; }
    bool beaten { get; set; }

    int level { get; }

    LevelSteps GetInfo();
    LocalMarkerDescription GetDesc();

    bool ChestAvailable();
    Chest GetChest();
    List<List<MonsterInformation>> GetMonsters();
    List<IGrouping<string, RewardInfo>> GetRewards();
    ChestStored GenerateChestStored();
    RewardGems GenerateRewardGems();
    RewardConsumables GenerateRewardConsumables();
}
