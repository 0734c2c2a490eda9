#region Usings

using MsgPack.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System.Linq;

#endregion

#region Array of ints classes

[Serializable]
public class RetardedRangeBase
{}

[Serializable]
public class RetardedRange : RetardedRangeBase
{
	[MessagePackMember(0)]
	public float from;
	[MessagePackMember(1)]
	public float to;

	public RetardedRange()
	{}

	public RetardedRange(float from, float to)
	{
		this.from = from;
		this.to = to;
	}

	public override int GetHashCode()
	{
		// The float fields are scaled and truncated to an int, so nearby ranges can share a hash;
		// equality still uses the epsilon test below.
		return (int)(from * 9973 + to * 31);
	}

	public override bool Equals(object obj)
	{
		var other = obj as RetardedRange;
		if (other == null)
			return false;
		// Float.Epsilon is the smallest positive float, so this is in effect exact equality.
		return Math.Abs(this.from - other.from) < float.Epsilon && Math.Abs(this.to - other.to) < float.Epsilon;
	}
}

[Serializable]
public class RetardedRangeIntegral : RetardedRangeBase
{
    [MessagePackMember(0)]
    public int from;
    [MessagePackMember(1)]
    public int to;

    public RetardedRangeIntegral()
    { }

    public RetardedRangeIntegral(int from, int to)
    {
        this.from = from;
        this.to = to;
    }

    public override int GetHashCode()
    {
        // With from 1 and to 2 the hash is 9973 + 62 = 10035; large values can overflow and wrap,
        // which is harmless for hashing.
        return from * 9973 + to * 31;
    }

    public override bool Equals(object obj)
    {
        var other = obj as RetardedRangeIntegral;
        if (other == null)
            return false;
        return this.from == other.from && this.to == other.to;
    }
}

#endregion

#region Global design container

[Serializable]
public class StaticGD
{
    public SerializableDictionary<string, double> chestCoefficients = new SerializableDictionary<string, double>();
    public int PlayerLevelMax;
    public int                                      chapterCount = 1;
    /// <summary>
    /// Длительность отображения всплывающих сообщений
    /// </summary>
    public float                                    risingTextDuration;
    /// <summary>
    /// длительность показа туллтипов
    /// </summary>
    public float                                    tooltipShowTime;
    public int                                      RandomMapMaxTotal;
    public int                                      RandomMap1;
    public string                                   RandomMap2;
	/// <summary>
	/// Array of card count in random map pack, card pack levels go from the largest to the smallest
	/// </summary>
	public int[]                                    RandomLevelPackCount;
	/// <summary>
	/// bonus resource timer after wich stating chembles
	/// </summary>
	public int                                      bonusResourceTimerStartNode;
	/// <summary>
	/// bonus resource timer chemble length in node level number
	/// </summary>
	public int                                      bonusResourceTimerLength;
	/// <summary>
	/// multiplier for timer length for every step
	/// </summary>
	public int                                      bonusResourceTimerMultiplier;
    /// <summary>
    /// All hit damage is caused by this constant multiplied by source card damage stat
    /// </summary>
    public float                                    hitsPerSecond = 9;
    /// <summary>
    /// All auto hit damage is caused by this constant multiplied by source card damage stat
    /// </summary>
    public float                                    hitsPerSecondAutotap = 4;
	/// <summary>
	/// Mana recovery speed
	/// </summary>
	public float                                    manaRecoveryPerSecond = 1;
	/// <summary>
	/// Mana max amount
	/// </summary>
	public float                                    maxMana = 12;
    /// <summary>
    /// hard, normal, and easy node ratio in map
    /// </summary>
    public float                                    EasyNode;
    public float                                    MediumNode;
    public float                                    HardNode;
    /// <summary>
    /// by this value level increases when player wins node amount of < EasyNode, MediumNode, HardNode>
    /// </summary>
    public float                                    KIncreasePerWinEasy;
    public float                                    KIncreasePerWinMedium;
    public float                                    KIncreasePerWinHard;
    /// <summary>
    /// by this value level decreases when player loses node amount of < EasyNode, MediumNode, HardNode>
    /// </summary>
    public float                                    KDecreasePerLoseEasy;
    public float                                    KDecreasePerLoseMedium;
    public float                                    KDecreasePerLoseHard;
	/// <summary>
	/// Array of resources for players [0] and for attackers in dungeons[1]
	/// </summary>
	public List<float>                              Res0TypeCoeff = new List<float>();
    public List<float>                              Res2TypeCoeff = new List<float>();
	/// <summary>
	/// Array of exp for players [0] and for attackers in dungeons[1]
	/// </summary>
    public List<float>                              ExpTypeCoeff = new List<float>();
    public float                                    LevelCorrection = 5;
    /// <summary>
    /// Base new cycle push value
    /// </summary>
    public float                                    CycleWeightStandart = 10;
    /// <summary>
    /// New cycle push modifier by every new pass through
    /// </summary>
    public float                                    CycleWeightMultiply = 2;
    /// <summary>
    /// The amount multiplied and substracted by level monster can have while it not in ability to give crystals
    /// </summary>
    public List<float>                              KilledMonsterResDecrease = new List<float>();
    public List<float>                              KilledMonsterExpDecrease = new List<float>();
    /// <summary>
    /// Starter deck id list
    /// </summary>
    public List<string>                              initialCardSet = new List<string>();
    public List<string>                             initialPetSet = new List<string>();
    public List<string>                             initialWeaponSet = new List<string>();
	/// <summary>
	/// amounts of time after wich dungeon timer will get new value, changing the start level of opponents
	/// </summary>
	public int[]                                    DungeonTimers;
	/// <summary>
	/// amount of wawes in dungeon
	/// </summary>
	public int                                      DungeonMaxWaves;
	/// <summary>
	/// Dungeon starting level is plr lvl - s
	/// </summary>
	public int                                      DungeonStartLevelDecrease;
	/// <summary>
	/// Levels will be increasing by one with this interval
	/// </summary>
	public float                                    DungeonLevelIncreaseInterval;
	/// <summary>
	/// resources will be granted by this array
	/// </summary>
	public List<RewardByLevel>                      DungeonReward;

	public UniRx.Tuple<int, float>                  DungeonHealthRegen;

	/// <summary>
	/// amounts of time after wich random deck timer will get new value, changing the start level of opponents
	/// </summary>
	public int[]                                    RandomDeckTimers;
    /// <summary>
    /// amounts of time after wich player deck will be checked for missing color
    /// </summary>
    public int[]                                    RandomDeckCardCheck;
    /// <summary>
    /// Hp of friend regeneration in hp per deck time pass
    /// </summary>
    public int[]                                    RandomDeckFriends;
    /// <summary>
    /// missing color multiplier
    /// </summary>
    public float                                    RandomDeckColorMult;
	/// <summary>
	/// amount of wawes in deck
	/// </summary>
	public int                                      RandomDeckMaxWaves;
	/// <summary>
	/// Deck starting level is plr lvl - s
	/// </summary>
	public int                                      RandomDeckCardLevelDecrease;
	/// <summary>
	/// Levels will be increasing by one with this interval
	/// </summary>
	public float                                    RandomDeckLevelIncreaseInterval;

	public UniRx.Tuple<int, float>                  RandomDeckHealthRegen;

	/// <summary>
	/// resources will be granted by this array
	/// </summary>
	public List<RewardByLevel>                      RandomDeckReward;

    /// <summary>
    /// Tutor node color
    /// </summary>
    public CollorType                               TutorNodeColor;
    /// <summary>
    /// TutorNode dif
    /// </summary>
    public Difficulty                               TutorNodeDifficulty;
    /// <summary>
    /// Gui change arrow timer
    /// </summary>
    public int                                      ChangeModTimer;

    /// <summary>
	/// amounts of time after wich champion arena timer will get new value, changing the start level of opponents
	/// </summary>
	public int[]                                    ChampionArenaTimers;
	/// <summary>
	/// amount of wawes in champion arena
	/// </summary>
	public int                                      ChampionArenaMaxWaves;
	/// <summary>
	/// ChampionArena starting level is plr lvl - s
	/// </summary>
	public int                                      ChampionArenaStartLevelDecrease;
	/// <summary>
	/// Levels will be increasing by one with this interval
	/// </summary>
	public float                                    ChampionArenaLevelIncreaseInterval;
	/// <summary>
	/// resources will be granted by this array
	/// </summary>
	public List<RewardByLevel>                      ChampionArenaReward;

	public UniRx.Tuple<int, float>                      ChampionArenaHealthRegen;

	/// <summary>
	/// Vault chest resource growth rate (nonlinear)
	/// </summary>
	public List<float>                              MChest = new List<float>();
	/// <summary>
	/// Diamond chest resource growth rate (nonlinear)
	/// </summary>
	public List<float>                              ZChest = new List<float>();

	/// <summary>
	/// Cost of 1 speedup for a friend adventure, 0 = no skip
	/// </summary>
	public int                                      randomMarkerSkipCost;
    public int                                      randomMarkerFriendSkipCost;
    /// <summary>
    /// Cost of 1 speedup for a dungeon, 0 = no skip
    /// </summary>
    public int                                      dungeonSkipCost;
	/// <summary>
	/// Cost of 1 speedup for a champion arena, 0 = no skip
	/// </summary>
	public int                                      championArenaSkipCost;
    /// <summary>
    /// Cost of first speedup in any deck slot
    /// </summary>
    public int                                      randomDeckSkipCost;
	/// <summary>
	/// Cost of 1 speedup for every missed hour on gold daily chest
	/// </summary>
	public int                                      loginReward;

	/// <summary>
	/// Reward for inviting one friend to the game
	/// </summary>
	public int                                      inviteReward;
    public int inviteMaxCount = 10;
	/// <summary>
	/// Reward for joining a friends network
	/// </summary>
	public int                                      joinReward;
    public int Roulette1;
    public string Roulette2;
    public int OppositeColor1;
    public string OppositeColor2;
    public int BigBossWin1;
    public string BigBossWin2;
    public int BigBossWin3;
    public int BigBossLose1;
    public float                                    baseDotInterval;
    public int                                      baseFriendPower;
    public int                                      chestSlotCost;
    public float                                    LastCardsWeightFactor;

	/// <summary>
	/// Default scaling values; they are overwritten when design data is deserialized with these
	/// fields present.
	/// </summary>
	public float                                    manaPenaltyPerHit = 0.05f;
	public float                                    abilityScalePerLevel = 0.05f;
    public float                                    weaponScalePerLevel = 0.05f;
    public float                                    dailyRewardModifier = 1.15f;
    public float                                    baseMobHp;
    public float                                    baseMobDamage;
    public float                                    mobResistIncrease;
    public int                                      abilityPowerIncrease = 1;
    public int                                      baseAbilityPower = 3;
    public SerializableDictionary<Role, float>      packFrontWeights = new SerializableDictionary<Role, float>();
    public SerializableDictionary<Role, float>      packBackWeights = new SerializableDictionary<Role, float>();
    public SerializableDictionary<Role, float>      packMiddleWeights = new SerializableDictionary<Role, float>();
    public int                                      tutorNodeMonsterExp;
    public float                                    mobDamageScale;
    public bool                                     unlockAllLevels;
    public float                                    OffensivePriorityReduction = 0.2f;
    public float                                    OffensivePriorityIncrease = 0.25f;
    public float                                    chestDelta = 0.2f;
    public float                                    roleChanceReduction;
    /// <summary>
    /// Monsters squad weight decrease when entering random map
    /// </summary>
    public float                                    baseMonsterWeightDecrease;

    /// <summary>
    /// Array of free chest oppening delays
    /// </summary>
    public int[]                                    freeChestTime;
    public string                                   firstFreeChestId;
    public string                                   freeChestId;

    public float                                    basePlayerHp = 300;
    public float                                    baseHealAmount = 200;
    public float                                    healScale;
    public float                                    playerHpScale = 1.1f;
    public float                                    resurrectionPercent = 0.5f;
    public int                                      resurrectionCost = 50;
    public float                                    maxStamina = 10;
    public float                                    staminaPerHit = 0.3f;
    public float                                    staminaRegen = 0.7f;
    public float                                    staminaRegenDelay = 3f;
    public float                                    waveStartMana = 10;
    public float                                    battleStartMana = 20;
    public float                                    wavesPerLevel = 2f;
    public int                                      levelUpReward = 15;
    public int                                      miniBossReward = 15;
    public int                                      bigBossReward = 25;
    /// <summary>
    /// Three additional reward tiers per mode, indexed by difficulty or tier elsewhere.
    /// </summary>
    public int[]                                    dungeonAdditionalReward = new int[] { 5, 10, 15 };
    public int[]                                    arenaAdditionalReward = new int[] { 10, 15, 20 };
    public int[]                                    randomDeckAdditionalReward = new int[] { 5, 10, 15 };
    public int                                      newChapterReward = 25;
    public int                                      questCancelFreeCount;
    public float                                    questDelta;
    public float                                    questRecoveryTimeSimple;
    public float                                    questRecoveryTimeAdvanced;
    public float                                    questCancelTimeSimple;
    public float                                    questCancelTimeAdvanced;
    public float                                    questChestChance;
    public float                                    questMonsterChestChance;
    public float                                    questBoostChance;
    public float                                    questCrystalChance;
    public List<float>                              questCrystalType;
    public List<int>                                questCrystalCount;
    public int                                      questBoostAmount;
    public float                                    questCancelFreeInterval;
    public List<int>                                questCountSimple = new List<int>();
    public List<int>                                questCountAdvanced = new List<int>();
    public Dictionary<string, float>                questTypeWeights = new Dictionary<string, float>();
    public List<List<string>>                       questInitial = new List<List<string>>();
    public int                                      questCancelPrice;
    public List<string>                             hardFinishQuestIds = new List<string>();
    public int                                      superQuestSubquestCount;
    public int                                      PowerUpPackSize;
    public float                                    PowerUpDamage;
    public float                                    PowerUpCooldown;
    public Dictionary<QuestType, string>            questChestByType = new Dictionary<QuestType, string>();
    public int                                      challengeRoom;
    public int                                      challengeRewardedPercent;
    public int                                      challengeRestartTime;
    public int                                      initialDiamonds;
    public int                                      initialRes;
    public List<LevelValuePair>                     RandomMapMinEasy;
    public List<LevelValuePair>                     RandomMapMinNorm;
    public List<LevelValuePair>                     RandomMapMinHard;
    public List<LevelValuePair>                     RandomMapMaxEasy;
    public List<LevelValuePair>                     RandomMapMaxNorm;
    public List<LevelValuePair>                     RandomMapMaxHard;
    public List<LevelValuePair>                     RandomMapTotal;
    public int                                      RandomMapStartLevel;
    public int                                      friendAdventureTime;
    public long                                     friendAdventureRest;
    public int                                      friendsAdventureMax;
    public bool                                     friendAdventureEvent;
    public int                                      friendAdventureLvL;
    public List<string>                             listOfChestIds;
    public int                                      FriendTutorCondition;
    public float                                    baseFreezeDuration;
    public int notificationTimeNewDay;
    public int notificationTimeLastChance;
    public UniRx.Tuple<CollorType, int, Difficulty> FriendTutorNode;

    public Dictionary<LocationType, string> eventUnlocks = new Dictionary<LocationType, string>();

    public float DamageStatScaling(int level)
	{
        // Damage scaling compounds 10% per level from 1: level 1 gives 1, level 3 gives 1.1 * 1.1
        // = 1.21.
        return (float)Math.Pow(1.1f, level - 1);
    }
}

#endregion

//MessagePack classes that contains data units
//-------------------------------------------------------
#region Level desing

[Serializable]
public class LevelValuePair
{
    public int level;
    /// <summary>
    /// Value is the amount granted at the given level.
    /// </summary>
    public int value;       //кристалы

    public LevelValuePair()
    { }

    public LevelValuePair(int level, int value)
    {
        this.level = level;
        this.value = value;
    }
}

[Serializable]
public class RewardByLevel
{
	public int		Level;
	/// <summary>
	/// Chest is the chest id granted from the given level.
	/// </summary>
	public string Chest;

	public RewardByLevel()
	{
	}

	public RewardByLevel(int level, string chest)
	{
		Level = level;
		Chest = chest;
	}
}

#endregion
