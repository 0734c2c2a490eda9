using UnityEngine;

public static class UnityUtils
{
	public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
	{
		var component = obj.GetComponent<T>();
		return component != null ? component : obj.AddComponent<T>();
	}

	public static T GetOrAddComponent<T>(this Component component) where T : Component
	{
		return component.gameObject.GetOrAddComponent<T>();
	}

	/// <summary>
	/// Removes the component if the object has one, at once or at the end of the frame.
	/// </summary>
	public static void RemoveComponent<T>(this GameObject obj, bool immediate) where T : Component
	{
		var component = obj.GetComponent<T>();
		if (component == null)
			return;
		if (immediate)
			Object.DestroyImmediate(component);
		else
			Object.Destroy(component);
	}

	/// <summary>
	/// A new instance of the prefab.
	/// </summary>
	public static GameObject MakeInstance(this GameObject prefab)
	{
		return Object.Instantiate(prefab);
	}

	public static T MakeInstance<T>(this GameObject prefab) where T : Component
	{
		return prefab.MakeInstance().GetComponent<T>();
	}

	public static void SetLayerRecursively(this GameObject obj, int layer)
	{
		obj.layer = layer;
		foreach (Transform child in obj.transform)
			child.gameObject.SetLayerRecursively(layer);
	}
}
