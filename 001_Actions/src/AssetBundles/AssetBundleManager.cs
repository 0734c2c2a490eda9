using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// Opens the bundles under the streaming assets' content folder, counts who uses each, and
	/// steps the load operations it hands out each frame. The manifest is the bundle named after
	/// that folder ("content/content"), as the bundle build writes it, and lists every bundle.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		const string folder = "content";

		public static AssetBundleManifest AssetBundleManifestObject;

		static readonly Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		static readonly Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
		static readonly List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();

		static string PathOf(string bundleName)
		{
			return Path.Combine(Path.Combine(Application.streamingAssetsPath, folder), bundleName);
		}

		/// <summary>
		/// Starts loading the manifest; the operation is done when BundleController knows the bundle
		/// names.
		/// </summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			LoadAssetBundle(folder);
			var operation = new AssetBundleLoadManifestOperation(folder, "AssetBundleManifest", typeof(AssetBundleManifest));
			m_InProgressOperations.Add(operation);
			return operation;
		}

		/// <summary>
		/// The bundle once it is open; a bundle that failed gives null and its error.
		/// </summary>
		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
				return null;
			LoadedAssetBundle bundle;
			m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
			return bundle;
		}

		/// <summary>
		/// Opens the bundle (or counts one more user of it) and hands out the operation loading the
		/// asset.
		/// </summary>
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			LoadAssetBundle(assetBundleName);
			var operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
			m_InProgressOperations.Add(operation);
			return operation;
		}

		static void LoadAssetBundle(string assetBundleName)
		{
			LoadedAssetBundle loaded;
			if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out loaded))
			{
				loaded.m_ReferencedCount++;
				return;
			}

			AssetBundle bundle = AssetBundle.LoadFromFile(PathOf(assetBundleName));
			if (bundle == null)
				m_DownloadingErrors[assetBundleName] = "Failed to load bundle " + assetBundleName;
			else
				m_LoadedAssetBundles.Add(assetBundleName, new LoadedAssetBundle(bundle));
		}

		void Update()
		{
			for (int i = 0; i < m_InProgressOperations.Count;)
			{
				if (!m_InProgressOperations[i].Update())
					m_InProgressOperations.RemoveAt(i);
				else
					i++;
			}
		}
	}
}
