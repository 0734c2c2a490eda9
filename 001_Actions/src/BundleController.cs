/*
 * Adds an AssetBundleManager to this object at start and waits for its manifest request.
 * LoadAssets then looks up each asset name in every known bundle, falling back to Resources only
 * when no bundle returned a T, and passes all hits to the callback in request order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using UnityEngine;

public class BundleController : MonoBehaviour
{
	public static string[] bundleNames;
	public Cell<float> loadProgress = new Cell<float> (1f);

	private IEnumerator Start ()
	{
		yield return base.StartCoroutine (this.InitializeAssetBundleManager ());
	}

	protected IEnumerator InitializeAssetBundleManager ()
	{
		base.gameObject.AddComponent<AssetBundleManager> ();
		AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize ();
		if (request != null) {
			yield return base.StartCoroutine (request);
		}
	}

	public IEnumerator LoadAssets<T>(IEnumerable<string> assetNames, Action<List<T>> callback, string rootDir = "Assets/Resources/") where T : UnityEngine.Object
	{
		List<T> list = new List<T> ();
		int counter = 0;
		foreach (var assetName in assetNames){
			// Records the list size before this name, so an unchanged size afterwards means no
			// bundle supplied it.
			counter = list.Count;
			if (bundleNames != null) {
				// A name found in several bundles is added once for each of them.
				foreach (var bundle in bundleNames) {
					AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync (bundle, rootDir + assetName, typeof(UnityEngine.Object));
					if (request == null){
						continue;
					}
					yield return base.StartCoroutine (request);
					if (request.GetAsset<T>() != null){
						list.Add (request.GetAsset<T>());
					}
				}
			}
			if(counter == list.Count){
				string assetNameWithoutExt = assetName;
				// Resources.Load takes paths without extensions, e.g. "Hero.prefab" becomes "Hero"
				// and "Icon.png" becomes "Icon".
				if(assetName.EndsWith(".prefab")){
					assetNameWithoutExt = assetName.Substring(0, assetName.Length - 7);
				}
				if(assetName.EndsWith(".png")){
					assetNameWithoutExt = assetName.Substring(0, assetName.Length - 4);
				}
				if(Resources.Load(assetNameWithoutExt) != null){
					list.Add(Resources.Load(assetNameWithoutExt) as T);
				}
			}
		}

		callback (list);
	}
}
