/*
 * Loads a level and its enemies either from downloaded asset bundles or from Resources. SetLevel
 * chooses the mode from whether a non-empty bundles_link text asset exists; without bundles the
 * level counts as loaded at once. In bundle mode Loaded receives the level bundle, downloads the
 * enemy bundles and hands them to AllLoaded, which rebinds material shaders and raises LoadedFlag,
 * while a failure raises ErrorFlag and unloads bundles. The getters return instantiated copies of
 * descriptors from whichever source is active.
 */
using System.Collections;
using System.Linq;
using AssetBundles;
using UniRx;
using UnityEngine;

public class LevelLoader : MonoBehaviour
{
    public Cell<bool> ErrorFlag = new BoolCell();
    public Cell<bool> LoadedFlag = new BoolCell();
    private readonly string basePath = "https://bundles.example/content";
    private string _level;
    private AssetBundle _levelBundle;
    private AssetBundle[] _monsterBundles;
    private bool _useBundles;
    
    public void SetLevel(string level)
    {
        _level = level;
        var bundleLink = Resources.Load<TextAsset>("bundles_link");
        if (bundleLink != null && !string.IsNullOrEmpty(bundleLink.text))
        {
            _useBundles = true;
        }
        else
        {
            _useBundles = false;
            LoadedFlag.value = true;
        }
    }

    private void LoadError(System.Exception exception)
    {
        Debug.Log("file exception " + exception);
        ErrorFlag.value = true;
        UnloadBundles();
    }

    /// <summary>
    /// Downloads every monster and boss bundle the level descriptor names. The level bundle is
    /// stored at once, so LoadError can unload it; the monster bundles are stored only after all
    /// downloads succeed, and any single failure goes to LoadError.
    /// </summary>
    public void Loaded(AssetBundle levelBundle)
    {
        _levelBundle = levelBundle;
        var descriptor = (LevelDescriptor) levelBundle.mainAsset;

        var bundleLoaders = descriptor.monsterNames.Concat(descriptor.bossNames)
            .Select(s => ObservableWWW.LoadFromCacheOrDownload(basePath + "/Enemy/" + s + ".bundle", 2));

        Observable.WhenAll(bundleLoaders)
            .Subscribe(wwws =>
                {
                    AllLoaded(levelBundle, wwws);
                }, LoadError);
    }

    private void AllLoaded(AssetBundle levelBundle, AssetBundle[] monsterBundles)
    {
        _levelBundle = levelBundle;
        _monsterBundles = monsterBundles;

        // The level bundle is appended so its materials get the same shader refresh as the
        // enemies'.
        foreach (var bundle in _monsterBundles.Concat(new[] {_levelBundle}))
        {
            var materials = bundle.LoadAllAssets(typeof (Material));

            foreach (Material material in materials)
            {
                var name = material.shader.name;
                // Shader.Find looks the shader up by name in the running player so the material
                // uses that copy; when none is found the material keeps its current shader.
                var newShader = Shader.Find(name);
                if (newShader != null)
                    material.shader = newShader;
                else
                {
                    Debug.LogWarning("unable to refresh shader: " + name + " in material " + material.name);
                }
            }
        }


        LoadedFlag.value = true;
    }

    private IEnumerator LoadBundle(string assetBundleName, string assetName, Material m)
    {
        var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof (Texture));
        if (request == null)
            yield break;
        yield return StartCoroutine(request);
    }

    public LevelDescriptor GetLevelDescriptor()
    {
        // In bundle mode this needs the level bundle stored by Loaded first; the as cast yields
        // null if the instance is not a LevelDescriptor.
        return (_useBundles
            ? Instantiate(_levelBundle.mainAsset)
            : Instantiate(Resources.Load("Prefabs/Levels/" + _level))) as LevelDescriptor;
    }

    public EnemyDescriptor GetEnemyDescriptor(string monsterName)
    {
        if (!_useBundles)
            return Instantiate(Resources.Load("Prefabs/Monsters/" + monsterName)) as EnemyDescriptor;

        var monsterBunle =
            _monsterBundles.FirstOrDefault(bundle => bundle.mainAsset.name.ToLower().Trim() == monsterName.ToLower().Trim());

        if (monsterBunle == null)
        {
            return null;
        }

        var descriptor = (EnemyDescriptor)Instantiate(monsterBunle.mainAsset);
        return descriptor;
    }

    public void UnloadBundles()
    {
        // Unload(false) releases the bundle data but keeps assets already loaded from it.
        if (_levelBundle != null) _levelBundle.Unload(false);
        if (_monsterBundles != null)
            foreach (var bundle in _monsterBundles)
            {
                if (bundle != null) bundle.Unload(false);
            }
    }
}
