/*
 * Serializable data for map markers. A LocalMarkerDescription describes one playable marker: its
 * identity, level settings, UI and tutorial hooks, location effects, and a list of PackOverride
 * entries. Each PackOverride describes one authored enemy wave as monster references with rewards,
 * plus optional cutscenes, mana and triggers. LevelGenerator reads these to build steps, and the
 * pack providers read packDifficulty, hardLevel and perfectLevel to set monster levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class MonsterReference
{
    public string id;
    public RewardPack reward;
}

/// <summary>
/// One authored wave. LevelGenerator.Generate resolves its enemies into a HardcodedPackProvider,
/// and its cutscenes are used only when they contain steps.
/// </summary>
[Serializable]
public class PackOverride
{
    public string prefixEnemiesGeneration;
    public CutsceneDescription prePackCutscene;
    public CutsceneDescription packCutscene;
    public CutsceneDescription postPackCutscene;
    public List<MonsterReference> enemies = new List<MonsterReference>();
    public int packLength = 3;
    /// <summary>
    /// Copied unchanged into the StageAction's manaOverride.
    /// </summary>
    public int manaOverride = -1;
    public bool dummyWeapon = false;
    public bool isBoss = false;

    public bool isManaReset = true;
    /// <summary>
    /// Copied into the pack provider's backRowSwapped.
    /// </summary>
    public bool swapBackRow = false;

    public List<TutorialUtils.CombatTrigger> triggers = new List<TutorialUtils.CombatTrigger>();
    public string tutorialText = string.Empty;

    /// <summary>
    /// When true, the wave keeps its full cutscenes and triggers even on a replay or a boss retry.
    /// </summary>
    public bool dontSkipTutorial;
}

/// <summary>
/// The builders in LevelGenerator fill new instances of this, and Generate uses the given instance
/// directly as the source of its steps.
/// </summary>
[Serializable]
public class LocalMarkerDescription
{
    public string id;
    public string Icon;
    public string IconBeaten;
    public string locationId;
    /// <summary>
    /// Used as the chapter key in Generate and as the input to instanceNumericId.
    /// </summary>
    public string instanceId;

    public bool haveCage;
    /// <summary>
    /// The random builders fill this with one sample from body.random.
    /// </summary>
    public int numericId;

    /// <summary>
    /// Recomputed from instanceId on every read rather than stored.
    /// </summary>
    public int instanceNumericId
    {
        get
        {
            return Utils.SimpleHash(instanceId);
        }
    }
    public string localiticName;

    /// <summary>
    /// When set, hardcoded packs use perfectLevel as-is instead of deriving a level from player
    /// level and difficulty.
    /// </summary>
    public bool hardLevel;

    /// <summary>
    /// The generators set this to the player level minus a mode-specific decrease.
    /// </summary>
    public int perfectLevel = 1;
    public float levelBonus = 1F;

    /// <summary>
    /// Copied onto every monster of a hardcoded pack.
    /// </summary>
    public Difficulty packDifficulty = Difficulty.Normal;

    public bool isStarting;

    public int cardCount = 3;
    public float startingMana = 4;

    public UIVisibilityState uiState = UIVisibilityState.all;

    public List<string> deckOverride;
    public bool emptyHand;

    public ChestStored chest;

    public LocationType locationType;
    public CollorType collor = CollorType.Green;
    public List<PackOverride> packsOverride = new List<PackOverride>();

    public List<MonsterInformation> addPreloadEnemies = new List<MonsterInformation>();

    public List<string> previous = new List<string>();
    public List<string> unlockedMonsters = new List<string>();
    public List<string> cardsRewardIcon = new List<string>();

    public RegionName regionName;
    public MarkerType type;

    public List<LocationEffect> battleEffects = new List<LocationEffect>();

    public bool hidden = false;
    public int miniBossRequirement;

    public CutsceneDescription postLevelCutscene;
    public CutsceneDescription postLevelCutscene2;

    public TutorialUtils.AnimationCustomAction postLevelAction;

    public TutorialUtils.MenuTrigger menuTrigger;

    public List<string> requestedResources = new List<string>();
    public List<string> unlockedCards = new List<string>();

    public int islandIndex;

    public string islandArt;

    public string localizationID;

    public BaseLocalization localization
    {
        get
        {
            // Falls back to BaseLocalization.empty when no node matches localizationID, so name
            // never dereferences null here.
            return LocalizationManager.instance.nodes.Find(val => val.ID == localizationID)??BaseLocalization.empty;
           
        }
    }
    public string name
    {
        get
        {
            return localization.GetValue("Title");

        }
    }

    public string ToString()
    {
        return "Marker_" + type;
    }


    /// <summary>
    /// Flattens the enemy references of all pack overrides in order and resolves each one through
    /// GameData.GetMonster into a materialized list.
    /// </summary>
    public IEnumerable<MonsterInformation> GetAllMonsters()
    {
        return packsOverride.SelectMany(m => m.enemies).Select(GameData.GetMonster).ToList();
    }
}

[Serializable]
public class LocationEffect : IId
{
    public string id { get; set; }
    public string icon;

    public bool isIslandEffect;
}
