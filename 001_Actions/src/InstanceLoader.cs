/*
 * Prepares and tears down the battle instance. It loads the "Instance" scene and wires it into the
 * game. Before each level it gathers every sound, enemy, actor and effect the level can use, loads
 * the matching asset bundles and prunes what the level no longer needs. Bundles live in a static
 * dictionary keyed by lowercase tag: CacheResource fetches remote bundles ahead of use, and
 * RequestResource opens a bundle on first use and loads one asset from it. Enemy models are built
 * once per model, skin and flags, kept inactive under cacheNode and handed out again from
 * cachedEnemyModels. LoadInstance must finish before Load runs, because Load uses the visuals
 * manager that LoadInstance's callback sets.
 */
#define ALLOW_DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InstanceLoader : MonoBehaviour
{
    /// <summary>
    /// Open bundles keyed by lowercase tag; static, so they outlive scene loads, and entries marked
    /// permanent are never pruned by Load.
    /// </summary>
    private static Dictionary<string, BundleContainer> bundles = new Dictionary<string, BundleContainer>();

    public BundleController controller;
    public UnityEngine.UI.Image fill;
    public UnityEngine.UI.Text caption;
    public UnityEngine.UI.Text version;
    public UnityEngine.UI.Text userid;

    public GameObject view;
    public GameObject firstTimeNode;

    public UnityEngine.UI.Button newGame;
    public UnityEngine.UI.Button existingSave;

    public CanvasGroup dim;

    /// <summary>
    /// Set in Awake when the device reports less than 1500 MB of system memory.
    /// </summary>
    public static bool oldHardware = false;
    public static bool Etc2Supported = false;
    public static bool AtcSupported = false;
    /// <summary>
    /// Either "normal" or "halfres", chosen once in Awake from texture support and memory.
    /// </summary>
    public static string bundleType = "normal";

    public static FpsSettings FpsSettings = new FpsSettings();

    /// <summary>
    /// Effect ids added to the load list on every Load, whatever the level uses.
    /// </summary>
    public static List<string> alwaysLoadEffects = new List<string>
    {
        "damage",
        "text",
        "player_death",

        "deathFX",
        "slash",
        "low_health",
        "player_damage",
        "CardHold",
        "shotgun",
        "resist"
    };

    /// <summary>
    /// Filled by Load from the enemy bundles and searched by GetEnemyDescriptor; null until the
    /// first Load.
    /// </summary>
    private static System.Collections.Generic.List<EnemyDescriptor> enemyDescriptors;

    /// <summary>
    /// Mirrors the loader's visibility as set through ShowLoader.
    /// </summary>
    public Cell<bool> isShow = new BoolCell();

    /// <summary>
    /// Battle background picked at the end of Load and returned by GetCurrentBack.
    /// </summary>
    static Sprite back;

    public bool loadedScene = false;
    /// <summary>
    /// Set in Awake; the static helpers GetMonster and LoadEffect reach the scene's cache through
    /// it.
    /// </summary>
    public static InstanceLoader instance;

    public Transform cacheNode;
    /// <summary>
    /// Built enemy nodes keyed as in MakeMonsterPrefab; cleared only by Unload, so a key built in
    /// an earlier Load is reused as is.
    /// </summary>
    public Dictionary<string, EnemyNode> cachedEnemyModels = new Dictionary<string, EnemyNode>();
    public List<string> cachedEnemyEffects = new List<string>();
    /// <summary>
    /// Destroyed and cleared at the start of Load and in Unload.
    /// </summary>
    public List<GameObject> cashedActor = new List<GameObject>();
    /// <summary>
    /// Assigned in LoadInstance's callback; Load calls its resSpawner, so Load needs that callback
    /// to have run.
    /// </summary>
    public VisualsManager visualManager;

    public void Awake()
    {
        instance = this;
        version.text = Localization.GetLocale("version", LocalizationDataType.ui) + ": " + Application.version;
        oldHardware = SystemInfo.systemMemorySize < 1500;

        FpsSettings.LoadSettings();
        FpsSettings.Init();

        Etc2Supported = SystemInfo.SupportsTextureFormat(TextureFormat.ETC2_RGBA8);
        Logger.Say("ETC2 " + (Etc2Supported ? "Supported" : "None"));

        AtcSupported = SystemInfo.SupportsTextureFormat(TextureFormat.ATC_RGBA8);
        Logger.Say("ATC " + (AtcSupported ? "Supported" : "None"));
        
        // With ETC2 support, or in the editor, a device with 4000 MB gets "normal" and one with
        // 1024 MB gets "halfres"; without ETC2 outside the editor the result is always "halfres".
        bundleType = Etc2Supported || Application.isEditor ? (oldHardware ? "halfres" : "normal") : "halfres";

        GameController.instance.reactiveBody.Bind(
            (body =>
            {
                // Null bodies are skipped, so the id text keeps its last value until a body
                // arrives.
                if (body != null)
                    userid.text = Localization.GetLocale("user", LocalizationDataType.ui) + ": " + body.id;
            }));
    }

    public void ShowLoader(bool isShow)
    {
        this.isShow.value = isShow;
        view.gameObject.SetActive(isShow);
    }

    public void Init()
    {
        Localization.Localize(caption, "loading", LocalizationDataType.ui);
    }

    /// <summary>
    /// Coroutine that downloads a bundle ahead of RequestResource. It does nothing when bundles are
    /// local, since RequestResource opens local files itself, and nothing when the tag is already
    /// held.
    /// </summary>
    public static IEnumerator CacheResource(string directoryPrefix, string tag, string extension, bool permanent = false)
    {
        // Keys are lowercase, so "Sounds/Battle" and "sounds/battle" share one entry.
        string tagInvariant = tag.ToLowerInvariant();

        ServerController server = ServerController.instance;
        if (!server.useRemoteBundles)
        {
            yield break;
        }

        if (bundles.ContainsKey(tagInvariant))
        {
            yield break;
        }

        // The URL keeps the tag's original case; only the dictionary key is lowercased.
        string url = directoryPrefix + tag + extension;
        yield return WwwLoader.CheckWww(url);

        var assetBundle = WwwLoader.GetBundle(url);

        // A failed download leaves assetBundle null; it is stored as before and fails where used.
        if (assetBundle != null)
            ShadersWakeUp(assetBundle.LoadAllAssets<Material>());

        // Dictionary.Add would throw on a duplicate key; the ContainsKey check above prevents it
        // unless two caching coroutines for the same tag overlap.
        bundles.Add(tagInvariant, new BundleContainer(assetBundle, permanent));
    }

    /// <summary>
    /// Returns one asset from a tagged bundle, opening the bundle first if it is not held yet.
    /// Locally it reads streamingAssets/content/&lt;tag&gt;.asset; remotely it asks WwwLoader for
    /// "content/&lt;tag&gt;.asset", the same URL CacheResource builds for that prefix and
    /// extension.
    /// </summary>
    public static T RequestResource<T>(string tag, string path, bool permanent = false) where T : UnityEngine.Object
    {
        string tagInvariant = tag.ToLowerInvariant();

        if (!bundles.ContainsKey(tagInvariant))
        {
            if (!ServerController.instance.useRemoteBundles)
            {
                AssetBundle assetBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/content/" + tagInvariant + ".asset");
                bundles.Add(tagInvariant, new BundleContainer(assetBundle, permanent));
            }
            else
            {
                AssetBundle bundle = WwwLoader.GetBundle("content/" + tagInvariant + ".asset");

                ShadersWakeUp(bundle.LoadAllAssets<Material>());

                bundles.Add(tagInvariant, new BundleContainer(bundle, permanent));
            }
        }

        Logger.Say("" + "tag " + tagInvariant + " " + path);

        // Returns null when the bundle holds no asset of type T at that path.
        return bundles[tagInvariant].bundle.LoadAsset<T>(path);
    }

    /// <summary>
    /// Rebinds each material to the shader of the same name found in the running player. Materials
    /// whose shader name Shader.Find cannot resolve keep their shader, and an error is logged.
    /// </summary>
    private static void ShadersWakeUp(Material[] materials)
    {
        foreach (Material material in materials)
        {
            var name = material.shader.name;
            var shader = Shader.Find(name);

            if (shader != null)
            {
                material.shader = shader;
            }
            else
            {
                Debug.LogError("unable to refresh shader: " + name + " in material " + material.name);
            }
        }
    }

    public static EnemyDescriptor GetEnemyDescriptor(string name)
    {
        // Case-insensitive match on descriptor name; returns null when no loaded descriptor
        // matches.
        return enemyDescriptors.FirstOrDefault(e => string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Lowercases the name before building, because Load builds its cache keys from lowercased
    /// models.
    /// </summary>
    public static EnemyNode GetMonster(string name, int skin, bool elite, bool summoned = false)
    {
        return instance.MakeMonsterPrefab(name.ToLower(), skin, elite, summoned);
    }

    /// <summary>
    /// Returns the cached node for this model, skin and flags, building it on first request. For
    /// "goblin", skin 2 and elite the key is "goblin2_champion"; a summoned elite becomes
    /// "goblin2_summon_champion". The returned node is the cached object itself, not a copy.
    /// </summary>
    public EnemyNode MakeMonsterPrefab(string model, int skin, bool elite, bool summoned = false)
    {
        string key = model + skin;

        if (summoned)
            key += "_summon";

        if (elite)
            key += "_champion";

        if (instance.cachedEnemyModels.ContainsKey(key))
        {
            Logger.Say("!!Spawned cached EnemyNode: " + key);
            var node = instance.cachedEnemyModels[key];
            // A cached node is handed back at the origin each time; its active state is left
            // unchanged.
            node.transform.position = Vector3.zero;
            return node;
        }

        // Needs enemyDescriptors filled for this model, which Load does before it builds prefabs.
        EnemyDescriptor descriptor = GetEnemyDescriptor(model);
        EnemySkin skinInstance = new EnemySkinGenerator(descriptor).GetEnemySkin(skin);

        EnemyNode node_ = skinInstance.descriptor.basePrefab.MakeInstance<EnemyNode>();

        if (node_.customNodes.Count != skinInstance.descriptor.customizations.Count)
        {
            Debug.LogWarning("customization count mismatch for monster: " + skinInstance.descriptor.name);
        }

        if (node_.customNodes.Count > 0)
        {
            // Each custom node receives the option selected by the skin set's index for that slot.
            for (int i = 0; i < node_.customNodes.Count; i++)
            {
                CustomizationInfo customization = skinInstance.descriptor.customizations[i];
                int index = skinInstance.set.indexes[i];
                // An index past the option list falls back to option 0: with 3 options, index 5
                // picks options[0].
                GameObject instance = customization.options[index >= customization.options.Count ? 0 : index].MakeInstance();
                instance.transform.SetParent(node_.customNodes[i], false);
                instance.ResetTransform();
            }
        }

        instance.cachedEnemyModels[key] = node_;
        // Sort and assign the node's materials, passing the elite flag.
        node_.SortAndAssignMaterials(elite);
        // New nodes are stored inactive under cacheNode, out of the way until a caller uses them.
        node_.gameObject.SetActive(false);

        node_.transform.SetParent(cacheNode);

        return node_;
    }

    public static Sprite GetCurrentBack()
    {
        return back;
    }

    public void LoadInstance()
    {
        // Repeated calls do nothing once the scene's callback has run; loadedScene is set only
        // inside that callback.
        if (loadedScene) return;
        ShowLoader(true);
        UnloadAllMenuScenes();
        SceneJoiner.LoadPortion("Instance", () =>
        {
            // FindObjectsOfTypeAll also finds inactive objects, so the scene root is found even
            // while hidden; First throws if none exists.
            InstanceScene scene = Resources.FindObjectsOfTypeAll<InstanceScene>().First();
            scene.Show(false);
            scene.Init();

            GameController.instance.instanceScene = scene;
            GameController.instance.primalBody.instanceController.hud = scene.mainHud;

            GameController.instance.primalBody.instanceController.view = scene.visuals;

            scene.mainHud.touchRestrictor = MainMenu.inst.restrictor;

            // The scene's visuals are shared with the main menu's fade panel, dialogues, bubbles
            // and top-most node, since those live outside the instance scene.
            VisualsManager visualsManager = scene.visuals as VisualsManager;
            visualsManager.fadePanel = MainMenu.inst.fadePanel;
            visualsManager.dialogues = DialogueController.inst;
            visualsManager.mainHud.bubbleController = DialogueController.inst.bubbles;
            visualsManager.mainHud.topMostNode = MainMenu.inst.topMostNode;
            visualManager = visualsManager;

            // The HUD's popups must be registered with PopupController; Unload unregisters the
            // Retry and EventFightComplete ones.
            foreach (PopupWindowBase popup in visualsManager.mainHud.popups)
            {
                PopupController.RegisterWindow(popup);
            }

            loadedScene = true;
            Logger.Say("loaded instance", true);
        });
    }

    /// <summary>
    /// Looks up the (id, prefab path) pair whose first item matches the id and loads through the
    /// overload below.
    /// </summary>
    public static InstantiationPool<VisualEffectView> LoadEffect(string effectName)
    {
        return LoadEffect(EffectController.effectNames.FirstOrDefault(eff => eff.Item1 == effectName));
    }

    /// <summary>
    /// Item1 is the effect id, Item2 the prefab path inside the effect's bundle. An id that already
    /// has a pool is returned at once; otherwise the prefab is loaded, wrapped in a new pool,
    /// registered in EffectController.effects and warmed up under cacheNode.
    /// </summary>
    public static InstantiationPool<VisualEffectView> LoadEffect(UniRx.Tuple<string, string> effectName)
    {
        if (EffectController.effects.ContainsKey(effectName.Item1))
            return EffectController.effects[effectName.Item1];

        GameObject obj = RequestResource<GameObject>(EffectController.EffectIdToBundle(effectName.Item1), effectName.Item2 + ".prefab");

        if (obj != null)
        {
            InstantiationPool<VisualEffectView> pool = new InstantiationPool<VisualEffectView>(obj) { path = effectName.Item2 };

            // Covers every renderer, inactive ones included, and both its material array and its
            // single material, skipping nulls.
            ShadersWakeUp(obj.GetComponentsInChildren<Renderer>(true).SelectMany(r => r.materials.Concat(r.material.Lift())).Where(material => material != null).ToArray());

            EffectController.effects.Add(effectName.Item1, pool);
            EffectController.WarmupEffect(effectName.Item1, instance.cacheNode);
        }
        else
        {
            Logger.Say(effectName.Item1 + " loaded;");
        }

        return null;
    }

    /// <summary>
    /// Coroutine run before a level. It gathers everything the level and the player's abilities,
    /// pets and boosters can need, loads sounds, enemy descriptors, enemy models and effects in
    /// that order while advancing the fill bar, then drops effects and bundles outside the request
    /// list.
    /// </summary>
    public IEnumerator Load(LevelSteps level, List<AbilityContainer> abilities, List<PassiveContainer> pets, List<ConsumableContainer> boosters)
    {
        ShowLoader(true);
        // The loader is shown for a second before the pause for unloading unused assets.
        yield return new WaitForSeconds(1f);
        List<string> requestedResources = new List<string>();
        List<string> effectsToLoad = new List<string>();

        List<string> actors = new List<string>();

        cashedActor.ForEach(UnityEngine.Object.Destroy);
        cashedActor.Clear();

        AsyncOperation unloadUnusedAssets = Resources.UnloadUnusedAssets();
        yield return new WaitWhile(() => !unloadUnusedAssets.isDone);

        // Every cutscene attached to a step contributes its characters as actors and the effects
        // its custom actions need; tutorial triggers add their effects too.
        foreach (StageAction stageAction in level.steps)
        {
            if (stageAction.afterAppearCutscene != null)
            {
                actors.AddRange(stageAction.afterAppearCutscene.steps.Select(cutsceneStep => cutsceneStep.character));
                CacheCusceneSteps(stageAction.afterAppearCutscene, effectsToLoad);
            }

            if (stageAction.cutscene != null)
            {
                actors.AddRange(stageAction.cutscene.steps.Select(cutsceneStep => cutsceneStep.character));
                CacheCusceneSteps(stageAction.cutscene, effectsToLoad);
            }

            if (stageAction.postPackCutscene != null)
            {
                actors.AddRange(stageAction.postPackCutscene.steps.Select(cutsceneStep => cutsceneStep.character));
                CacheCusceneSteps(stageAction.postPackCutscene, effectsToLoad);
            }

            foreach (TutorialUtils.CombatTrigger trigger in stageAction.triggers)
            {
                effectsToLoad.AddRange(trigger.RequireEffects());
            }
        }

        // Each distinct character is created once and hidden right away.
        foreach (string actor in actors.Distinct())
        {
            GameObject cachedActor = DialogueController.CreateActor(actor);
            if (cachedActor != null)
                cachedActor.SetActive(false);
        }

        visualManager.resSpawner.Warmup();
        SpriteProvider.RequestResource("ability_card", "GreenAxe");
        SpriteProvider.RequestResource("battle_ui", "HP_dd_bar");
        SpriteProvider.RequestResource("enemy_abilities", "ability_icon_weak_attack");
        SpriteProvider.RequestResource("resource", "XP");

        // Concatenates every enemy step's pool into the first pool's list; Aggregate without a
        // seed needs at least one Enemy step.
        List<MonsterInformation> enemyList = level.steps.Where(val => val.type == StageActionType.Enemy).Select(action
                => Utils.Clone(action.packDescription.GetPool()))
            .Aggregate((list, next) =>
            {
                list.AddRange(next);
                return list;
            }).ToList();

        enemyList.AddRange(level.source.addPreloadEnemies);

        // Distinct drops repeated (model, skin, miniboss) triples, so two packs using the same
        // skin build one prefab.
        List<UniRx.Tuple<string, int, bool>> skinList = enemyList.Select(mi => new UniRx.Tuple<string, int, bool>(mi.forceModel.ToLower(), mi.forceSkin, mi.monsterType == MonsterType.Miniboss)).Distinct().ToList();

        List<string> enemyPaths = skinList.Select(val => "Monsters/" + val.Item1).Distinct().ToList();

        // Summon abilities bring in monsters that appear in no pack; their models and bundles are
        // added here so summoning never hits an unloaded asset.
        foreach (MonsterInformation monster in enemyList)
        {
            foreach (EnemyAbility ability in monster.activeAbilities)
            {
                if (ability is EnemyAbilities.Summon)
                {
                    foreach (string summonId in ((EnemyAbilities.Summon) ability).summonIds)
                    {
                        MonsterInformation monsterSummon = GameData.instance.monsters.FirstOrDefault(information => information.id == summonId);
                        if (monsterSummon != null)
                        {
                            skinList.AddIfNotContains(new UniRx.Tuple<string, int, bool>(monsterSummon.forceModel.ToLower(), monsterSummon.forceSkin,
                                monsterSummon.monsterType == MonsterType.Miniboss));

                            enemyPaths.AddIfNotContains("monsters/" + monsterSummon.forceModel.ToLower());
                        }
                    }
                }
            }
        }

        // requestedResources lists every bundle tag this level needs; it decides which bundles
        // survive the pruning below and is the divisor for each progress step.
        requestedResources.AddRange(level.source.requestedResources);
        requestedResources.AddRange(enemyPaths);

        List<UniRx.Tuple<string, string>> soundsToLoad = new List<UniRx.Tuple<string, string>>
        {
            new UniRx.Tuple<string, string>("music", "Music/battle"),
            new UniRx.Tuple<string, string>("battle", "Battle/Ignite"),
            new UniRx.Tuple<string, string>("battle", "Battle/Freeze"),
            new UniRx.Tuple<string, string>("battle", "Battle/Fire_dot"),
            new UniRx.Tuple<string, string>("battle", "Battle/DotHit1"),
            new UniRx.Tuple<string, string>("battle", "Battle/DotHit2"),
            new UniRx.Tuple<string, string>("battle", "Battle/DotHit3"),
            new UniRx.Tuple<string, string>("battle", "Battle/Death1"),
            new UniRx.Tuple<string, string>("battle", "Battle/Death2"),
            new UniRx.Tuple<string, string>("battle", "Battle/Death3"),
            new UniRx.Tuple<string, string>("battle", "Battle/new_wave_jump_in"),
        };

        soundsToLoad.AddRange(abilities.SelectMany(a => a.implementation.usedSounds.Select(sound => new UniRx.Tuple<string, string>("battle", "Battle/" + sound))));
        soundsToLoad.AddRange(enemyList.SelectMany(a => a.activeAbilities).SelectMany(a => a.usedSounds.Select(sound => new UniRx.Tuple<string, string>("battle", "Battle/" + sound))));
        soundsToLoad.AddRange(boosters.SelectMany(b => b.implementation.usedSounds.Select(sound => new UniRx.Tuple<string, string>("battle", "Battle/" + sound))));

        // The three sound bundles are always kept, whichever clips are used.
        requestedResources.Add("sounds/music");
        requestedResources.Add("sounds/battle");
        requestedResources.Add("sounds/ui");

        // Descriptors from the previous level are dropped; the enemy bundle loop refills the list.
        if (enemyDescriptors == null)
        {
            enemyDescriptors = new List<EnemyDescriptor>();
        }
        else
        {
            enemyDescriptors.Clear();
        }

        effectsToLoad.AddRange(abilities.SelectMany(c => c.implementation.usedEffects));
        effectsToLoad.AddRange(pets.SelectMany(c => c.implementation.usedEffects));
        effectsToLoad.AddRange(boosters.SelectMany(c => c.implementation.usedEffects));
        effectsToLoad.AddRange(enemyList.SelectMany(e => e.activeAbilities).SelectMany(a => a.usedEffects));
        effectsToLoad.AddRange(enemyList.SelectMany(e => e.passiveAbilities).SelectMany(a => a.usedEffects));
        effectsToLoad.AddRange(enemyList.SelectMany(e => e.effects).SelectMany(a => a.usedEffects));

        foreach (var effectId in alwaysLoadEffects)
        {
            effectsToLoad.Add(effectId);
        }

        // Adds effects for champion fights and for boosters and tutorials the player has not
        // finished.
        CheckNeedsEffect(level, ref effectsToLoad);

        effectsToLoad = effectsToLoad.Distinct().ToList();

        requestedResources.AddRange(effectsToLoad.Select(EffectController.EffectIdToBundle));

        fill.fillAmount = 0.0f;
        yield return null;

        // A clip is dropped unless it is tagged ui or music, or is a battle clip in this level's
        // sound list. A battle clip for "Battle/Freeze" stays, and an unlisted battle clip is
        // removed.
        var unusedSounds = SoundManager.Instance.preloadedClips.Where(c => c.Value.tag != "ui" && c.Value.tag != "music" && (c.Value.tag != "battle" || soundsToLoad.All(s => s.Item2 != c.Key)));

        // ToList fixes the selection first, since removing keys while enumerating the same
        // dictionary would throw.
        unusedSounds.ToList().ForEach(c =>
        {
            SoundManager.Instance.preloadedClips.Remove(c.Key);
        });

        foreach (UniRx.Tuple<string, string> s in soundsToLoad)
        {
            // All clips of one category share a bundle, so only the first clip of each category
            // downloads it; later calls return early.
            yield return CacheResource("content/", "sounds/" + s.Item1, ".asset");
            SoundManager.AddCachedSound(RequestResource<AudioClip>("sounds/" + s.Item1, "Assets/Sounds/" + s.Item2 + ".ogg"), s.Item2, s.Item1);

            // Each sound, enemy bundle and effect adds one share of 1 / requestedResources.Count
            // to the bar.
            fill.fillAmount += 1f / requestedResources.Count;
            yield return null;
        }

        foreach (string e in enemyPaths)
        {
            yield return CacheResource("content/", e, ".asset");
            enemyDescriptors.Add(RequestResource<EnemyDescriptor>(e, "Assets/" + e + ".asset"));

            fill.fillAmount += 1f / requestedResources.Count;
            yield return null;
        }

        // Descriptors are loaded before this point, because MakeMonsterPrefab looks its model up
        // in enemyDescriptors.
        foreach (var enidd in skinList)
        {
            MakeMonsterPrefab(enidd.Item1, enidd.Item2, enidd.Item3);
        }

        foreach (string eff in effectsToLoad)
        {
            fill.fillAmount += 1f / requestedResources.Count;
            yield return CacheEffect(eff);
            LoadEffect(eff);
        }

        List<VisualEffectView> listPrefabs = cacheNode.GetComponentsInChildren<VisualEffectView>(true).ToList();
        // Pools for effects this level does not need are removed case-insensitively, and any of
        // their instances under cacheNode are destroyed.
        EffectController.effects.Where(eff => !effectsToLoad.Contains(eff.Key, new Utils.CaseInsensitiveComparer())).ToList().ForEach(unused =>
        {
            EffectController.effects.Remove(unused.Key);

            List<VisualEffectView> test = listPrefabs.Where(val => unused.Key == val.id).ToList();

            foreach (var visualEffectView in test)
            {
                if (visualEffectView != null && visualEffectView.gameObject != null)
                    UnityEngine.Object.Destroy(visualEffectView.gameObject);
            }
        });

        // Bundles outside the request list are unloaded with Unload(true), which also frees
        // objects loaded from them; permanent bundles are kept. ToList takes the keys first so
        // entries can be removed while looping.
        bundles.Where(b => !requestedResources.Contains(b.Key, new Utils.CaseInsensitiveComparer()))
            .Select(v => v.Key).ToList()
            .ForEach(unused =>
            {
                unused = unused.ToLower();
                if (!bundles.ContainsKey(unused) || bundles[unused].permanent)
                    return;

                bundles[unused].bundle.Unload(true);
                bundles.Remove(unused);

                if (ServerController.instance.useRemoteBundles)
                    WwwLoader.UnloadBundle(unused);
            });

        // Random.Range with int bounds excludes 4, so the sprite is BG_battle_<id>_01, _02 or _03
        // from the bundle "location_" plus the lowercased id.
        GameController.instance.primalBody.instanceController.inGameCollector.add = SpriteProvider.Get("location_" + level.source.locationId.ToLower(), "BG_battle_" + level.source.locationId + "_0" + UnityEngine.Random.Range(1, 4), (sprite =>
        {
            if (sprite != null)
                back = sprite;
        }));
        yield return null;
    }

    /// <summary>
    /// Appends conditional effects. "elite" is added for champion markers or arenas. Outside the
    /// three tutorial nodes, the booster effects are added while the booster tutorial is unfinished
    /// or the first chapter is incomplete, and "dispel" is added while any of four tutorial flags
    /// is false.
    /// </summary>
    static void CheckNeedsEffect(LevelSteps level, ref List<string> effectsToLoad)
    {
        PrimalBody primalBody = GameController.instance.primalBody;
        SerializableDictionary<string, bool> tutorials = primalBody.tutorialCustomTrigger.tutorials;
        string[] firstLevels = { "TutorNode1", "TutorNode2", "TutorNode3" };

        if (level.source.type == MarkerType.Champion || level.source.locationType == LocationType.ChampionArena)
        {
            effectsToLoad.Add("elite");
        }

        if (!firstLevels.Contains(level.source.id))
        {
            if (!primalBody.tutorialCustomTrigger.boosterTutorial.value || !primalBody.chapters[0].completed.value)
            {
                effectsToLoad.Add("Medkit_booster_apply");
                effectsToLoad.Add("Medkit_booster");
                effectsToLoad.Add("Booster_bomb");
            }
        }

        if (!firstLevels.Contains(level.source.id))
        {
            if (!tutorials["PlantEvolve"] || !tutorials["InvulnerabilityExplain"] || !tutorials["InvulnerabilityExplain2"] || !tutorials["SiegeDlg"])
            {
                effectsToLoad.Add("dispel");
            }
        }
    }

    /// <summary>
    /// ToArray snapshots the screens, inactive ones included, before they are destroyed. Screens
    /// with category None are kept; every other one has its scene, named after the category,
    /// unloaded and its window type removed. The menu then switches to None.
    /// </summary>
    public void UnloadAllMenuScenes()
    {
        foreach (MenuScreen scene in MainMenu.inst.parent.GetComponentsInChildren<MenuScreen>(true).ToArray())
        {
            Debug.Log("Unload Scene: " + scene.category);
            if (scene.category == MenuCategory.None) continue;

            SceneManager.UnloadSceneAsync(scene.category.ToString());
            MainMenu.windowTypes.Remove(scene.category);
            Destroy(scene.gameObject);
        }

        Resources.UnloadUnusedAssets();

        MainMenu.SwitchTo(new MenuState(MenuCategory.None));
    }

    /// <summary>
    /// Reverses LoadInstance and the level load: effect pools outlive the scene, so all their
    /// objects, used or recycled, go back under cacheNode and are deactivated. Cached enemies and
    /// actors are destroyed, two popups are unregistered, the scene is unloaded and subscriptions
    /// are disconnected.
    /// </summary>
    public void Unload()
    {
        foreach (var effectPools in EffectController.effects.Values)
        {
            List<VisualEffectView> listUsed = effectPools.usedObjects.Where(t => t != null).ToList();
            List<VisualEffectView> listFree = effectPools.recycledObjects.Where(t => t != null).ToList();

            foreach (var used in listUsed)
            {
                if (used != null)
                {
                    used.transform.SetParent(cacheNode);
                    used.SetActiveSafe(false);
                }
            }

            foreach (var used in listFree)
            {
                if (used != null)
                {
                    used.transform.SetParent(cacheNode);
                    used.SetActiveSafe(false);
                }
            }
        }

        foreach (var enemyNode in cachedEnemyModels)
        {
            if (enemyNode.Value != null)
                UnityEngine.Object.Destroy(enemyNode.Value.gameObject);
        }

        cachedEnemyModels.Clear();

        cashedActor.ForEach(UnityEngine.Object.Destroy);
        cashedActor.Clear();
        PopupController.UnRegisterWindow(PopupController.inst.windows.FirstOrDefault(val => val.type == PopupType.Retry), true);
        PopupController.UnRegisterWindow(PopupController.inst.windows.FirstOrDefault(val => val.type == PopupType.EventFightComplete), true);

        SceneManager.UnloadSceneAsync("Instance");
        MainHud.instance.instanceConnectionClollector.DisconnectAll();
        MainHud.instance.primalBody.instanceController.inGameCollector.DisconnectAll();
        // Clearing the flag lets the next LoadInstance load the scene again.
        loadedScene = false;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Adds the effects that each custom action of each cutscene step needs; duplicates are left
    /// for Load to remove.
    /// </summary>
    public static void CacheCusceneSteps(CutsceneDescription cutscene, List<string> effectsToLoad)
    {
        foreach (CutsceneStep step in cutscene.steps)
        {
            foreach (TutorialUtils.AnimationCustomAction customAction in step.customActions)
            {
                effectsToLoad.AddRange(customAction.RequireEffects(GameController.instance.ic));
            }
        }
    }

    /// <summary>
    /// Caches the bundle that holds the given effect, using the same prefix and extension that
    /// RequestResource expects.
    /// </summary>
    public static IEnumerator CacheEffect(string eff)
    {
        return CacheResource("content/", EffectController.EffectIdToBundle(eff), ".asset");
    }
}
