/*
 * Holds the game-design tables as one serializable object reached through the static instance
 * field, which every static helper reads. String-id lookups scan their list and return null when
 * nothing matches. The int-id lookups for abilities, passives and consumables build a numericId
 * dictionary on first use and index it from then on, throwing KeyNotFoundException for unknown
 * ids. The Add helpers only append to the lists, so an ability added after abilityHashed exists
 * can be found by string id but not by int id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptOut)]
public class GameData
{
	/// <summary>
	/// Null until assigned; until then every static helper throws NullReferenceException.
	/// </summary>
	public static GameData instance;

	public List<LocationDescriptor> locations;

	public List<BaseAbility> abilityPrototypes;

	public List<Passive> passivePrototype;
	public List<TournamentEffect> tournamentMods = new List<TournamentEffect>();
	public List<InstanceEffect> instaceEffectPrototypes;

	public List<RewardPack> drops;

	public List<AbilityCondition> abilityConditions;

	public List<EnemyAbility> enemyAbilities;
	public List<EnemyEffect> enemyEffects;

	public List<MonsterInformation> monsters;
	public List<CutsceneDescription> cutscenes;

	public List<SubQuest> quests;

	public List<Chest> chests;

	public StaticGD battleDesign;
	public ShopGameData shopGameData;

	public List<Consumable> consumables;

	public List<AbilityPreview.Preview> abilPreviews;

	//player level constants
	public List<long> expLvls;

	public List<int> chaptersLevelUnlock;

	public List<long> abilityUpgradeCost;

	public List<long> friendUpgradeCost;

	public List<long> weaponUpgradeCost;

	public List<int> monstersLevel;

	public List<float> NLevel;

	public List<int> FPlayerLevel;

	public List<int> FMonsterLevel;

	public List<float> monsterExp;

	public List<float> monsterDrop;

	public List<int> DuplicateLootMonsters;

	public List<int> DuplicateLootPlayer;

	public List<int> DuplicateAmount;

	public List<int> DuplicateAmountTotal;

	public List<int> softRate;

	public List<DailyRewardInfo> dailyRewardList;

	/// <summary>
	/// Lazy caches keyed by numericId, kept out of JSON.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public Dictionary<int, BaseAbility> abilityHashed;

	[Newtonsoft.Json.JsonIgnore]
	public Dictionary<int, Consumable> consumableHashed;

	[Newtonsoft.Json.JsonIgnore]
	public Dictionary<int, Passive> passivesHashed;

	public TournamentOrg tournamentOrg;

	static public StaticGD bd
	{
		get { return instance.battleDesign; }
	}

	/// <summary>
	/// Levels are 1-based: lvl 1 reads expLvls[0], any lvl below 1 also reads expLvls[0], and a
	/// level past the table returns Int64.MaxValue; with three entries, lvl 3 gives expLvls[2] and
	/// lvl 4 gives MaxValue.
	/// </summary>
	public System.Int64 NeedExpForLevel(int lvl)
	{
		if(lvl < 1) return expLvls[0];
		if(lvl > expLvls.Count) return System.Int64.MaxValue;
		return expLvls[lvl - 1];
	}

	public static MonsterInformation GetMonster(string id)
	{
		return instance.monsters.FirstOrDefault(m => m.id == id);
	}

	public static MonsterInformation GetMonster(MonsterReference r)
	{
		return instance.monsters.FirstOrDefault(m => m.id == r.id);
	}

	public static BaseAbility GetAbillity(string id)
	{
		return instance.abilityPrototypes.FirstOrDefault(a => a.id == id);
	}

	/// <summary>
	/// When two prototypes share a numericId, the later one in the list wins.
	/// </summary>
	public static BaseAbility GetAbillity(int id)
	{
		if(instance.abilityHashed == null)
		{
			instance.abilityHashed = new Dictionary<int, BaseAbility>();

			foreach(var item in instance.abilityPrototypes)
			{
				instance.abilityHashed[item.numericId] = item;
			}
		}

		return instance.abilityHashed[id];
	}

	public static Passive GetPassive(string id)
	{
		return instance.passivePrototype.FirstOrDefault(a => a.id == id);
	}

	public static Passive GetPassive(int id)
	{
		if(instance.passivesHashed == null)
		{
			instance.passivesHashed = new Dictionary<int, Passive>();

			foreach(var item in instance.passivePrototype)
			{
				instance.passivesHashed[item.numericId] = item;
			}
		}

		return instance.passivesHashed[id];
	}

	/// <summary>
	/// Consumables have only this int lookup; its cache is built from consumables on the first
	/// call.
	/// </summary>
	public static Consumable GetConsumable(int id)
	{
		if(instance.consumableHashed == null)
		{
			instance.consumableHashed = new Dictionary<int, Consumable>();

			foreach(var item in instance.consumables)
			{
				instance.consumableHashed[item.numericId] = item;
			}
		}

		return instance.consumableHashed[id];
	}

	public static EnemyAbility GetMonsterAbillity(string id)
	{
		return instance.enemyAbilities.FirstOrDefault(a => a.id == id);
	}

	public static EnemyEffect GetMonsterEffect(string id)
	{
		return instance.enemyEffects.FirstOrDefault(a => a.id == id);
	}

	public static CutsceneDescription GetCutscene(string id)
	{
		return instance.cutscenes.FirstOrDefault(a => a.name == id);
	}

	public static void AddAbillity(BaseAbility abil)
	{
		instance.abilityPrototypes.Add(abil);
	}

	public static void AddMonster(MonsterInformation m)
	{
		instance.monsters.Add(m);
	}

	public static void AddMonsterAbility(EnemyAbility a)
	{
		instance.enemyAbilities.Add(a);
	}

	public static void AddMonsterEffect(EnemyEffect e)
	{
		instance.enemyEffects.Add(e);
	}

	public static void AddCutscene(CutsceneDescription c)
	{
		instance.cutscenes.Add(c);
	}

	/// <summary>
	/// Returns the first marker with this id across all locations in list order, or null.
	/// </summary>
	public static LocalMarkerDescription FindMarkerInfo(string id)
	{
		foreach(LocationDescriptor l in instance.locations)
		{
			foreach(LocalMarkerDescription m in l.levels)
			{
				if(m.id == id)
				{
					return m;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Uses First, so an unknown id throws InvalidOperationException rather than returning null.
	/// </summary>
	public static AbilityPreview.Preview GetAbilityPreview(string id)
	{
		return instance.abilPreviews.First(v => v.id == id);
	}
}
