/*
 * Pack providers supply the monsters of one enemy wave, and Get returns at most the first three.
 * HardcodedPackProvider wraps a fixed list and assigns each monster a difficulty and level from
 * the level description. RandomLevelPackProvider builds a pool of the player's unlocked T1
 * monsters plus weight-adjusted TBase monsters. It then either rolls a front, middle and back slot
 * by role, using chancesDebuff to stop roles repeating, or rebuilds the pack from saved ids. Its
 * sorted list is the pack, and cached is a snapshot of it returned by GetPool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public static class Monsters
{
    /// <summary>
    /// Returns the first monster with a matching id, or null when none matches.
    /// </summary>
    public static MonsterInformation GetMonster(string id)
    {
        return GameData.instance.monsters.FirstOrDefault(val => val.id.Equals(id));
    }
}

/// <summary>
/// The base Count returns 0, so a plain PackProvider's Get yields an empty list until a subclass
/// overrides Count.
/// </summary>
[JsonObject]
[TypeRequired]
public class PackProvider : Organism<EnemyController, InstanceController>
{
    public List<MonsterInformation> monsters;
    public bool backRowSwapped = false;

    public PackProvider()
    {
        monsters = new List<MonsterInformation>();
    }

    protected virtual int Count()
    {
        return 0;
    }
    public virtual MonsterInformation RandomForSummon()
    {
        return null;
    }

    public virtual List<MonsterInformation> GetPool()
    {
        return monsters;
    }

    public virtual List<MonsterInformation> Get()
    {
        var ret = new List<MonsterInformation>();
        for (var i = 0; i < 3 && i < Count(); i++)
        {
            ret.Add(monsters[i]);
        }
        return ret;
    }
}

[JsonObject]
public class HardcodedPackProvider : PackProvider
{
    public HardcodedPackProvider() : base()
    {
        monsters = new List<MonsterInformation>();
    }

    /// <summary>
    /// The given list becomes the monsters list itself, and its entries are changed in place.
    /// </summary>
    public HardcodedPackProvider(List<MonsterInformation> enemies, LevelSteps level)
    {
        PrepareMonsters(enemies, level);
    }
    void PrepareMonsters(List<MonsterInformation> enemies, LevelSteps level)
    {
        monsters = enemies;
        foreach (var info in monsters)
        {
            info.difficulty = level.source.packDifficulty;
            // Non-hard levels are player level plus a difficulty offset plus a victory-to-defeat
            // ratio. For example, level 10 on Hard with 6 victories and 3 defeats gives 10 + 3 + 2
            // = 15.
            if (level.source.hardLevel)
            {
                info.level = level.source.perfectLevel;
            }
            else
            {
                var diff = 0F;

                // The ratio falls back to 1 when either count is zero, which avoids dividing by
                // zero defeats.
                var difficultCount = root.root.victoryCount.value != 0 && root.root.defeatCount.value != 0 ? (root.root.victoryCount.value / root.root.defeatCount.value) : 1F;
                // Easy uses -3 and Hard uses +3; any other difficulty value throws.
                switch (info.difficulty)
                {
                    case Difficulty.Easy:
                        diff = -3F;
                        break;
                    case Difficulty.Normal:
                        diff = 0F;
                        break;
                    case Difficulty.Hard:
                        diff = 3F;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();

                }
                info.level = root.root.level.value + diff + difficultCount;
            }
        }
    }
    protected override int Count()
    {
        return monsters.Count;
    }
    public override MonsterInformation RandomForSummon()
    {
        return null;
    }
}


[JsonObject]
public class RandomLevelPackProvider : PackProvider
{
    /// <summary>
    /// Holds the pack in front, middle, back order. The list itself is readonly, but its items can
    /// be replaced, as the champion arena does.
    /// </summary>
    public readonly List<MonsterInformation> sorted = new List<MonsterInformation>();
    public List<MonsterInformation> cached = new List<MonsterInformation>();

    /// <summary>
    /// Per-role amounts subtracted from role weights during one GenerateByRole roll. They start at
    /// zero for each new provider.
    /// </summary>
    private readonly Dictionary<Role, float> chancesDebuff = new Dictionary<Role, float>()
    {
         {Role.Tank, 0},
         {Role.Damage, 0},
         {Role.Support, 0},
    };
    public RandomLevelPackProvider() : base()
    {
        monsters = new List<MonsterInformation>();

    }

    /// <summary>
    /// Pool entries are clones, so later writes to difficulty and level act on the clones rather
    /// than the game-data entries.
    /// </summary>
    RandomLevelPackProvider(PrimalBody body) : base()
    {
        monsters = body.gameData.monsters.Where(val => val.set == "T1" && body.unlockedMonsters.Contains(val.id)).ToList().Clone();
        var backline = body.gameData.monsters.Where(val => val.set == "TBase").ToList().Clone();

        var overrides = monsters.Select(val => val.forceModel).Distinct();
        // Takes one representative monster for each distinct forceModel in the unlocked pool.
        var top = overrides.Select(model => monsters.FirstOrDefault(val => val.forceModel == model)).ToList();

        foreach (MonsterInformation backlineMonster in backline)
        {
            // Each backline monster loses baseMonsterWeightDecrease for every representative of
            // its role, clamped to 0.1 to 1. For example, a decrease of 0.2 and two tank models
            // turn a weight of 1 into 0.6.
            backlineMonster.generationWeight = backlineMonster.generationWeight - GameData.instance.battleDesign.baseMonsterWeightDecrease * top.Count(val => val.role == backlineMonster.role);
            backlineMonster.generationWeight = Utils.Clamp(backlineMonster.generationWeight, 0.1F, 1);
        }
        monsters.AddRange(backline);
    }
    public static RandomLevelPackProvider Create(PrimalBody body, Difficulty difficulty, int overrideDifficult = int.MinValue, List<string> saved = null)
    {
        var ret = new RandomLevelPackProvider(body);
        // cached is always empty on a fresh provider, so whether saved is given decides the
        // branch.
        if (ret.cached.Count == 0 && saved == null)
            ret.GenerateByRole(body, difficulty, overrideDifficult);
        else if (saved != null)
        {
            foreach (var saveMonster in saved)
            {
                // Saved ids missing from the pool are skipped. A repeated id adds the same pool
                // object twice.
                var copy = ret.monsters.FirstOrDefault(val => val.id == saveMonster);
                if (copy == null)
                    continue;

                copy.difficulty = difficulty;
                copy.level = body.instanceController.cachedMonsterLevel;
                ret.sorted.Add(copy);
            }
        }

        // Both branches end with cached as a separate list holding sorted's current entries.
        ret.cached = ret.sorted.ToList();

        return ret;
    }

    /// <summary>
    /// Rolls one role each for the front, middle and back slots from their own weight tables, then
    /// picks a monster of that role.
    /// </summary>
    void GenerateByRole(PrimalBody body, Difficulty difficulty, int overrideDifficult)
    {
        var roleChanceReduction = GameData.instance.battleDesign.roleChanceReduction;
        for (int i = 0; i < 3; i++)
        {
            Role role;

            switch (i)
            {
                case 0:
                    {
                        // A non-tank front raises only its own role's debuff. A tank front sets
                        // the Damage and Support debuffs to 1, which pushes any weight up to 1 for
                        // those roles down to 0 in later slots.
                        role = GetRole(GameData.instance.battleDesign.packFrontWeights, body);
                        if (role != Role.Tank)
                        {
                            chancesDebuff[role]++;
                        }
                        else
                        {
                            foreach (var key in chancesDebuff.Keys.ToList())
                            {
                                if (key != Role.Tank)
                                {
                                    chancesDebuff[key] = 1F; 
                                }
                            }
                        }
                        break;
                    }
                case 1:
                    role = GetRole(GameData.instance.battleDesign.packMiddleWeights, body);
                    // After a Damage front, a middle Damage weight of 0.8 becomes 0.8 - 1, clamped
                    // to 0, so the middle slot cannot roll Damage again.
                    chancesDebuff[role]++;
                    break;
                case 2:
                    role = GetRole(GameData.instance.battleDesign.packBackWeights, body);
                    chancesDebuff[role]++;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Passing sorted excludes any model already placed in this pack.
            var randomMonster = GetWithRole(role, body, sorted);
            var clone = randomMonster.Clone();
            clone.difficulty = difficulty;
            // int.MinValue means no override was given.
            clone.level = overrideDifficult != int.MinValue ? overrideDifficult : body.GetMonsterLevel(difficulty, GameMode.Random);

            sorted.Add(clone);
        }
    }

    public override List<MonsterInformation> GetPool()
    {
        return cached;
    }

    protected virtual MonsterInformation GetWithRole(Role role, PrimalBody body, List<MonsterInformation> exclude)
    {
        var validMonsters = monsters.Where(val => val.role == role && !exclude.ContainsAny(information => information.forceModel == val.forceModel)).ToArray();
        if (!validMonsters.Any())
            return monsters.FirstOrDefault(val => val.role == role);
        return validMonsters.WeightedRandomElement(c => c.generationWeight, body.random);
    }
    protected virtual Role GetRole(SerializableDictionary<Role, float> weights, PrimalBody body)
    {
        // Each weight is reduced by its role's debuff and clamped to 0 to 1 before the weighted
        // draw.
        var filter = weights.ToDictionary(k => k.Key, v => (v.Value - chancesDebuff[v.Key]).Clamp(0,1));
        return filter.WeightedRandomElement(val => val.Value, body.random).Key;
    }

    /// <summary>
    /// Returns up to the first three monsters of sorted.
    /// </summary>
    public override List<MonsterInformation> Get()
    {
        var ret = new List<MonsterInformation>();
        for (var i = 0; i < 3 && i < Count(); i++)
        {
            ret.Add(sorted[i]);
        }
        return ret;
    }
    protected override int Count()
    {
        return sorted.Count;
    }

    public override MonsterInformation RandomForSummon()
    {
        return null;
    }
}
