/*
 * Builds LevelSteps run descriptions as lists of enemy-wave steps. Dungeon, champion arena and
 * random deck runs use a fixed location built from a color; random levels can also be rebuilt from
 * a stored enemy list; Generate turns an authored marker's pack overrides into hardcoded waves and
 * cutscene steps. Each builder first fills a LocalMarkerDescription keyed by location type, color
 * and difficulty, then appends one StageAction per wave. Rolled waves come from
 * RandomLevelPackProvider.Create, which draws from body.random, so building a level advances the
 * shared RNG. Wave levels are derived from body.level and the offsets and counts in
 * gameData.battleDesign.
 */
using System.Collections.Generic;
using System.Linq;

public static class LevelGenerator
{

    /// <summary>
    /// Rolls DungeonMaxWaves normal packs whose level starts at the player level minus
    /// DungeonStartLevelDecrease and rises by one every DungeonLevelIncreaseInterval waves.
    /// </summary>
    public static LevelSteps GenerateDungeon(PrimalBody body, GameMode mode, CollorType collor)
    {
        var battleDesign = body.gameData.battleDesign;
        // id and instanceId get the same string, and numericId takes one sample from body.random.
        var desc = new LevelSteps()
        {
            source = new LocalMarkerDescription()
            {
                id = LocationType.Dungeon + collor.ToString() + Difficulty.Normal,
                numericId = body.random.InternalSample(),
               
                instanceId = LocationType.Dungeon + collor.ToString() + Difficulty.Normal,
                locationId = collor.ConvertCollorToLocation().ToString(),
                collor = collor,
                locationType = LocationType.Dungeon,
                packDifficulty = Difficulty.Normal,
            }
        };
        desc.source.battleEffects.Add(new LocationEffect()
        {
            id = "HealAfterPackDungeon"
        });
        desc.gameMode = mode;
        // perfectLevel and the first wave's level share the same value.
        desc.source.perfectLevel = body.level.value - battleDesign.DungeonStartLevelDecrease;
        var packLevel = body.level.value - battleDesign.DungeonStartLevelDecrease;
        for (var i = 0; i < battleDesign.DungeonMaxWaves; i++)
        {
            // The i != 0 test stops a bump on the first wave, since 0 % n is 0. For example,
            // player level 12, decrease 2 and interval 3 give waves 0 to 2 at level 10, waves 3 to
            // 5 at 11 and wave 6 at 12.
            if (i != 0 && i % battleDesign.DungeonLevelIncreaseInterval == 0)
                packLevel++;

            var monsters = RandomLevelPackProvider.Create(body, Difficulty.Normal, packLevel);

            var step = new StageAction()
            {
                packDescription = monsters,
                type = StageActionType.Enemy
            };
            desc.steps.Add(step);
        }

        return desc;
    }

    /// <summary>
    /// Every wave is rolled at the same level, with no per-wave increase. Where possible, one
    /// monster in each wave is swapped for an unlocked champion from set T0.
    /// </summary>
    public static LevelSteps GenerateChampionArena(PrimalBody body, GameMode mode, CollorType collor)
    {
        var battleDesign = body.gameData.battleDesign;
        var desc = new LevelSteps()
        {
            source = new LocalMarkerDescription()
            {
                id = LocationType.ChampionArena.ToString() + collor + Difficulty.Normal,
                 
                instanceId = LocationType.ChampionArena.ToString() + collor + Difficulty.Normal,
                numericId = body.random.InternalSample(),
                locationId = collor.ConvertCollorToLocation().ToString(),
                collor = collor,
                locationType = LocationType.ChampionArena,
                packDifficulty = Difficulty.Normal,
            }
        };
        desc.source.battleEffects.Add(new LocationEffect()
        {
            id = "HealAfterPackChampionArena"
        });
        desc.gameMode = mode;
        desc.source.perfectLevel = body.level.value - battleDesign.ChampionArenaStartLevelDecrease;
        var availableTanks = body.gameData.monsters.Where(val => val.set == "T0" && val.role == Role.Champion && body.unlockedMonsters.Contains(val.id)).ToList();
        for (var i = 0; i < battleDesign.ChampionArenaMaxWaves; i++)
        {
            var packLevel = body.level.value - battleDesign.ChampionArenaStartLevelDecrease;
            var pack = RandomLevelPackProvider.Create(body, Difficulty.Normal, packLevel);

            // The Tank slot is preferred; if the pack has no tank, the first monster is swapped.
            // The result is null only for an empty pack.
            var tanker = pack.sorted.FirstOrDefault(val => val.role == Role.Tank) ?? pack.sorted.FirstOrDefault();

            // A champion is skipped if its forceModel already appears in the pack, so a wave never
            // shows the same model twice through the swap.
            var replace = availableTanks
                 .Where(val => pack.sorted.All(e => e.forceModel != val.forceModel)).RandomElement(body.random);
            // If no candidate is left or the pack is empty, the wave keeps its rolled monsters.
            if (replace != null && tanker != null)
            {
                var clone = replace.Copy();
                // The champion takes the replaced monster's level and difficulty, so the wave
                // keeps its rolled strength.
                clone.level = tanker.level;
                clone.difficulty = tanker.difficulty;
                pack.sorted[pack.sorted.IndexOf(tanker)] = clone;
                // Create already copied sorted into cached before the swap. The copy is refreshed
                // here so GetPool lists the champion and not the replaced monster.
                pack.cached = pack.sorted.ToList();
                availableTanks.Remove(replace);
            }
            var step = new StageAction()
            {
                packDescription = pack,
                type = StageActionType.Enemy
            };
            desc.steps.Add(step);
        }

        return desc;
    }

    /// <summary>
    /// Same wave scheme as the dungeon, using the RandomDeck level decrease, wave count and
    /// increase interval.
    /// </summary>
    public static LevelSteps GenerateRandomDeck(PrimalBody body, GameMode mode, CollorType collor)
    {
        var battleDesign = body.gameData.battleDesign;
        var desc = new LevelSteps()
        {
            source = new LocalMarkerDescription()
            {
                id = LocationType.RandomDeck.ToString() + collor + Difficulty.Normal,
                numericId = body.random.InternalSample(),
                instanceId = LocationType.RandomDeck.ToString() + collor + Difficulty.Normal,
                locationId = collor.ConvertCollorToLocation().ToString(),
                collor = collor,
                locationType = LocationType.RandomDeck,
                packDifficulty = Difficulty.Normal,
            }
        };
        desc.source.battleEffects.Add(new LocationEffect()
        {
            id = "HealAfterPackRandomDeck"
        });
        desc.gameMode = mode;
        desc.source.perfectLevel = body.level.value - battleDesign.RandomDeckCardLevelDecrease;
        var packLevel = body.level.value - battleDesign.RandomDeckCardLevelDecrease;
        for (var i = 0; i < battleDesign.RandomDeckMaxWaves; i++)
        {
            if (i != 0 && i % battleDesign.RandomDeckLevelIncreaseInterval == 0)
                packLevel++;

            var monsters = RandomLevelPackProvider.Create(body, Difficulty.Normal, packLevel);

            var step = new StageAction()
            {
                packDescription = monsters,
                type = StageActionType.Enemy
            };
            desc.steps.Add(step);
        }

        return desc;
    }

    /// <summary>
    /// overrideDifficultLevel uses int.MinValue to mean no override, in which case pack levels come
    /// from body.GetMonsterLevel. A type other than RandomLevel changes only locationType.
    /// </summary>
    public static LevelSteps GenerateRandomLevel(PrimalBody body, GameMode mode, Difficulty difficulty, CollorType collor, LocationType type = LocationType.RandomLevel, string id = null, int overrideDifficultLevel = int.MinValue)
    {

        // A null or empty id never matches a save, so such calls always roll fresh packs.
        var save = body.randomLevels.FirstOrDefault(data => data.id == id && !string.IsNullOrEmpty(id));
        var desc = new LevelSteps()
        {
            source = new LocalMarkerDescription()
            {
                id = id,
                localizationID = "map." + collor.ConvertCollorToLocation().ToString().ToLower(),
                numericId = body.random.InternalSample(),
                instanceId = LocationType.RandomLevel.ToString() + collor + difficulty,
                locationId = collor.ConvertCollorToLocation().ToString(),
                collor = collor,
                locationType = type,
                packDifficulty = difficulty,
                regionName = collor.ConvertCollorToLocation(),
               
            },
            gameMode = mode
        };
        // Indexed by the difficulty's ordinal, so the array needs an entry for every Difficulty
        // value used.
        var packCount = body.gameData.battleDesign.RandomLevelPackCount[(int)difficulty];
        var validSave = save != null && CheckSave(save);
        // A save is reused only when it exists, holds exactly packCount enemy lists and passes
        // CheckSave. Otherwise every entry with this id is removed and all packs are rolled again.
        if (save == null || save.enemies.Count != packCount || !validSave)
        {
            if (save != null)
            {
                body.randomLevels.RemoveAll(data => data.id == id && !string.IsNullOrEmpty(id));
            }
            for (var i = 0; i < packCount; i++)
            {
                var monsters = RandomLevelPackProvider.Create(body, difficulty, overrideDifficultLevel);
                var step = new StageAction()
                {
                    packDescription = monsters,
                    type = StageActionType.Enemy,
                    manaOverride = body.gameData.battleDesign.battleStartMana
                };
                desc.steps.Add(step);
            }
        }
        else
        {
            foreach (var monsters in save.enemies)
            {
                // Create skips any saved id that is missing from the player's current pool, so a
                // rebuilt wave can have fewer than three monsters.
                desc.steps.Add(new StageAction() { packDescription = RandomLevelPackProvider.Create(body, difficulty, saved: monsters), type = StageActionType.Enemy, manaOverride = body.gameData.battleDesign.battleStartMana });
            }
        }

        // The marker icon comes from a random monster of the first wave. This needs at least one
        // step with a non-empty pack.
        desc.source.Icon = desc.steps[0].packDescription.Get().RandomElement(body.random).icon;
        return desc;
    }

    /// <summary>
    /// Returns false as soon as any stored id has no match in the T1 set of GameData.instance. An
    /// empty save returns true. It checks the whole T1 set, not only unlocked monsters.
    /// </summary>
    static bool CheckSave(GeneratedLevelSave save)
    {
        var monsters = GameData.instance.monsters.Where(val => val.set == "T1").ToList();
        foreach (var monster in save.enemies)
        {
            foreach (var mi in monster)
            {
                var info = monsters.FirstOrDefault(val => val.id == mi);
                if (info == null)
                    return false;
            }
        }
        return true;
    }

    public static LevelSteps Generate(LocalMarkerDescription i, PrimalBody root)
    {
        bool completed = false;
        bool isAttempt = false;
        // The chapter is found by instanceId and the marker state by id. If either is missing,
        // both flags stay false and every pack takes the full path with cutscenes and triggers.
        var chapter = root.GetChapter(i.instanceId);
        
        if (chapter != null)
        {
            var marker = chapter.GetMarkerState(i.id);
            if (marker != null)
            {
                completed = marker.beaten;
                // Only boss markers with at least one earlier attempt count as a retry.
                isAttempt = marker.attemptCount > 0 && i.type == MarkerType.Boss;
            }
        }

        // source is the caller's marker object itself, so later writes to desc.source change that
        // object.
        var desc = new LevelSteps()
        {
            source = i
        };
        desc.source.packDifficulty = i.packDifficulty;
        foreach (var override_ in i.packsOverride)
        {
            var monsterInformations = override_.enemies.Select(m =>
            {
                // Each monster reference is resolved and cloned, then given that reference's
                // reward as its drop.
                var clone = GameData.GetMonster(m).Clone();
                clone.drop = m.reward;
                return clone;
            }).ToList();
            // HardcodedPackProvider reads packDifficulty, hardLevel and perfectLevel from
            // desc.source, which is why desc is built with its source before this loop.
            var pack = new HardcodedPackProvider(monsterInformations, desc) { backRowSwapped = override_.swapBackRow };

            // A beaten marker replays as plain enemy steps with no cutscenes, triggers or mana
            // override. completed is tested before isAttempt, so it wins when both hold.
            // dontSkipTutorial sends the pack down the full path.
            if (completed && !override_.dontSkipTutorial)
            {
                desc.steps.Add(new StageAction()
                {
                    packDescription = pack,
                    type = StageActionType.Enemy,
                    
                });
                continue;
            }
            var packCutscene = override_.packCutscene;
            // A boss retry keeps the mana override and the pack cutscenes but drops the pre-pack
            // animation and the combat triggers.
            if (isAttempt && !override_.dontSkipTutorial)
            {
                desc.steps.Add(new StageAction()
                {
                    packDescription = pack,
                    manaOverride = override_.manaOverride,
                    type = StageActionType.Enemy,
                    postPackCutscene = override_.postPackCutscene != null && override_.postPackCutscene.steps.Count > 0 ? override_.postPackCutscene : null,
                    afterAppearCutscene = packCutscene != null && packCutscene.steps.Count > 0 ? packCutscene : null,
                });
                continue;
            }


            // A cutscene with no steps is treated as absent, here and in the ternaries below.
            if (override_.prePackCutscene != null && override_.prePackCutscene.steps.Count > 0)
            {
                desc.steps.Add(new StageAction()
                {
                    type = StageActionType.Animation,
                    cutscene = override_.prePackCutscene
                });
            }
            desc.steps.Add(new StageAction()
            {
                    packDescription = pack,
                    manaOverride = override_.manaOverride,
                    triggers = override_.triggers.Clone(),
                    type = StageActionType.Enemy,
                    postPackCutscene = override_.postPackCutscene != null && override_.postPackCutscene.steps.Count > 0 ? override_.postPackCutscene : null,
                    afterAppearCutscene = packCutscene != null && packCutscene.steps.Count > 0 ? packCutscene : null,
            });

        }

        return desc;
    }
}
