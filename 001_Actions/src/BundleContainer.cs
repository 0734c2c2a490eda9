/*
 * Holds an AssetBundle together with a boolean named permanent; the constructor sets both.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BundleContainer
{
	public AssetBundle bundle;
	public bool permanent;

	public BundleContainer(AssetBundle _bundle, bool _permanent)
	{
		this.bundle = _bundle;
		this.permanent = _permanent;
	}
}
