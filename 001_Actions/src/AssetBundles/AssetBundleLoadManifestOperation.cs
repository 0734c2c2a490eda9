/*
 * Finishes loading the bundle manifest: after the base operation updates and its request
 * completes, it publishes the manifest to AssetBundleManager, fills BundleController.bundleNames
 * only if it is still null, and logs each name.
 */
using System;
namespace AssetBundles
{
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, Type type)
			: base (bundleName, assetName, type)
		{
		}

		public override bool Update ()
		{
			base.Update ();
			
			if (m_Request != null && m_Request.isDone)
			{
				AssetBundleManager.AssetBundleManifestObject =  GetAsset<UnityEngine.AssetBundleManifest>();
				if(BundleController.bundleNames == null){
					BundleController.bundleNames = new string[GetAsset<UnityEngine.AssetBundleManifest>().GetAllAssetBundles().Length];
					BundleController.bundleNames = GetAsset<UnityEngine.AssetBundleManifest>().GetAllAssetBundles();
				}
				foreach(string bundleName in BundleController.bundleNames){
					Logger.Say("Got bundle " + bundleName);
				}
				// False reports completion; true is returned while the request is still pending.
				return false;
			}

			return true;
		}
	}
}
