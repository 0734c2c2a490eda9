/*
 * Holds progress for one level of a chapter: kill counts, attempts, victories, a bonus timer and a
 * lost chest. The owning LocalMapState sets info, the level's descriptor, through GetMarkerState.
 * The carrier chapter generates level steps, which GetInfo caches and GenerateLevel regenerates.
 * The reward methods read the descriptor's chest and enemy packs plus global drop tables. Spread
 * starts a bonus timer for later tutorial markers when they first unlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using Newtonsoft.Json;

[Serializable]
public class MarkerState : Organism<LocalMapState, PrimalBody>, ILevelState, IId
{
	[MessagePackMember(0)]
	public string id { get; set; }
	[NonSerialized]
	public LocalMarkerDescription info;

	private LevelSteps _levelSteps;


	[MessagePackMember(1)]
	public List<int> killCount { get; set; }

	[MessagePackMember(2)]
	public int waveComplete { get; set; }

	[MessagePackMember(3)]
	public int attemptCount { get; set; }

	[MessagePackMember(5)]
	public Cell<MarkerProgress> progress = new Cell<MarkerProgress>();

	[MessagePackMember(6)]
	public Cell<int> victoryCount = new Cell<int>(0);

	[MessagePackMember(7)]
	public Cell<DateTime> bonusDateTime = new Cell<DateTime>(DateTime.MinValue);

	[MessagePackMember(8)]
	public Cell<bool> bonusActivated = new BoolCell();

	/// <summary>
	/// LocalMapState.FillMarkers replaces this with a live cell; the default keeps markers that
	/// were never filled reachable.
	/// </summary>
	[NonSerialized]
	public ICell<bool> reachable = new StaticCell<bool>(true);

	[NonSerialized]
	public Cell<bool> unlocked = new BoolCell(true);

	public Cell<ChestStored> lostChest = new Cell<ChestStored>();

	public MarkerState()
	{
		killCount = new List<int>();
	}

	[JsonIgnore]
	public bool beaten
	{
		get
		{
			return progress.value == MarkerProgress.Complete;
		}
		set
		{ }
	}

	[NonSerialized]
	public List<MarkerState> previous;

	[JsonIgnore]
	public int level
	{
		get
		{
			return info.perfectLevel;
		}
	}

	/// <summary>
	/// Generates level steps on first call and caches them; GenerateLevel below always regenerates
	/// and overwrites the cache.
	/// </summary>
	public LevelSteps GetInfo()
	{
		return _levelSteps ?? (_levelSteps = carrier.GenerateLevel(info));
	}

	public LevelSteps GenerateLevel()
	{
		return _levelSteps = carrier.GenerateLevel(info);
	}

	public LocalMarkerDescription GetDesc()
	{
		return info;
	}

	public bool ChestAvailable()
	{
		return GetChest() != null && progress.value != MarkerProgress.Complete;
	}

	/// <summary>
	/// Resolves the descriptor's chest to the game-data Chest with the same id; First throws if
	/// none matches.
	/// </summary>
	public Chest GetChest()
	{
		return info.chest != null
		 ? GameData.instance.chests.First(c => c.id == info.chest.id)
			: null;
	}

	/// <summary>
	/// Maps every enemy of every override pack to its monster data, then splits the flat list with
	/// Split(3).
	/// </summary>
	public List<List<MonsterInformation>> GetMonsters()
	{
		return info.packsOverride.SelectMany(val => val.enemies).Select(m => GameData.GetMonster(m.id)).ToList().Split(3);
	}

	/// <summary>
	/// After deserialization bonusDateTime can be null; it is restored to DateTime.MinValue, which
	/// Spread treats as no timer started.
	/// </summary>
	public override void WakeUp()
	{
		base.WakeUp();
		if(bonusDateTime == null)
		{
			bonusDateTime = new Cell<DateTime>(DateTime.MinValue);
		}
	}

	public override void Spread()
	{
		base.Spread();

		// Only markers after index bonusResourceTimerStartNode in the chapter with id Tutor, with
		// no timer yet, qualify; with start node 3, index 4 qualifies and index 3 does not. The
		// first time progress becomes Unlock, the deadline is set to now plus
		// bonusResourceTimerLength minutes.
		if (carrier.markers.IndexOf(this) > GameData.instance.battleDesign.bonusResourceTimerStartNode &&
			carrier.info.id == "Tutor" && bonusDateTime.value == DateTime.MinValue)
		{
			collect = progress.Where(val => val == MarkerProgress.Unlock).Once().Listen(val =>
			{
				bonusDateTime.value = root.GetNow() + TimeSpan.FromMinutes(GameData.instance.battleDesign.bonusResourceTimerLength);
			});
		}
	}

	/// <summary>
	/// Champion and boss levels add a gem reward only while not beaten. Each enemy then adds its
	/// own reward pack, or the drop pack matching its monster type and location type, with card
	/// rewards skipped. Null entries are dropped and the rest grouped by Name.
	/// </summary>
	public List<IGrouping<string, RewardInfo>> GetRewards()
	{
		List<RewardInfo> infos = new List<RewardInfo>();

		string chestId = info.chest != null ? info.chest.id : string.Empty;

		if (info.type == MarkerType.Champion || info.type == MarkerType.Boss)
		{
			if (!beaten)
			{
				RewardGems rewardGem = new RewardGems()
				{
					isRolled = true,
					count = info.type == MarkerType.Champion ? GameData.instance.battleDesign.miniBossReward : GameData.instance.battleDesign.bigBossReward
				};
				infos.AddRange(rewardGem.GetTrophies(root, ChestSource.Campaign, info.type == MarkerType.Champion ? MonsterType.Miniboss : MonsterType.Boss, info.perfectLevel, info.collor, chestId, true, root.level.value));
			}
		}

		foreach (var monsterReference in info.packsOverride.SelectMany(val => val.enemies))
		{
			MonsterInformation monster = GameData.GetMonster(monsterReference.id);
			RewardPack rewardPack = monsterReference.reward ?? GameData.instance.drops.FirstOrDefault(val => val.type == monster.monsterType && val.source == GetDesc().locationType);
			foreach (var rewardBase in rewardPack.items.Where(val => val.typeOfReward != ChestRewardType.Cards))
			{
				infos.AddRange(rewardBase.GetTrophies(root, ChestSource.Campaign, monster.monsterType, info.perfectLevel, info.collor, chestId, monsterReference.reward != null, root.level.value));
			}
		}
		return infos.Where(val => val != null).GroupBy(val => val.Name).ToList();
	}

	public ChestStored GenerateChestStored()
	{
		// Copies the descriptor chest with Clone(true) and stamps it with the cached monster level
		// and this level's perfectLevel; null when the level has no chest.
		ChestStored dropedChest = info.chest != null ? info.chest.Clone(true) : null;
		if (dropedChest != null)
		{
			dropedChest.monsterLevel = root.instanceController.cachedMonsterLevel;
			dropedChest.nodeLevel = info.perfectLevel;
		}
		return dropedChest;
	}

	public RewardGems GenerateRewardGems()
	{
		RewardGems rewardGem = new RewardGems()
		{
			isRolled = true,
			count = 0
		};
		if (info.type == MarkerType.Champion || info.type == MarkerType.Boss)
		{
			// Sums the counts of reward entries grouped under the name gem; a zero total returns
			// null, so levels other than champion or boss always yield null.
			List<IGrouping<string, RewardInfo>> list = GetRewards().Where(r =>
			{
				return r.Key == "gem";
			}).ToList();
			list.ForEach(val =>
			{
				val.ForEach(valrew =>
				{
					rewardGem.count += valrew.count;
				});
			});
		}

		return rewardGem.count != 0 ?  rewardGem : null;
	}

	public RewardConsumables GenerateRewardConsumables()
	{
		return null;
	}

	/// <summary>
	/// Active while the deadline lies in the future and the level is not beaten; DateTime.MinValue
	/// never counts as future.
	/// </summary>
	public bool HasBonusMultiplier()
	{
		return bonusDateTime.value > root.GetNow() && !beaten;
	}

	[JsonIgnore]
	public bool hasLostChest
	{
		get { return lostChest.value != null; }
	}

}
