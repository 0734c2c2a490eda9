using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives drag preview icons: one instance per prefab name, made from the prefab of that name on
/// first use and reused after.
/// </summary>
public class PreviewIconProvider : MonoBehaviour
{
	public List<GameObject> prefabs = new List<GameObject>();

	readonly Dictionary<string, GameObject> instances = new Dictionary<string, GameObject>();

	public T Get<T>(string prefabName) where T : Component
	{
		GameObject icon;
		if (!instances.TryGetValue(prefabName, out icon) || icon == null)
		{
			icon = Instantiate(prefabs.Find(p => p.name == prefabName), transform);
			instances[prefabName] = icon;
		}
		return icon.GetComponent<T>();
	}
}
