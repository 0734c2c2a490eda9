using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of prefabs. Create puts in use a recycled instance of the prefab, or a new
/// one, shown and under the given parent; Recycle (mostly through the instance's own Recycle)
/// hides it and keeps it for the next Create of the same prefab. The pool's own prefab is a
/// Resources path or an object already loaded; Create(path) takes another prefab instead.
/// </summary>
public class InstantiationPool<T> : IInstantiationPoolBase where T : InstantiatableInPool
{
	public string path;
	public Action<T> onUse;
	public Action<T> onRecycle;
	public readonly List<T> usedObjects = new List<T>();
	public readonly List<T> recycledObjects = new List<T>();

	readonly T prefab;
	readonly Dictionary<string, T> loaded = new Dictionary<string, T>();

	public InstantiationPool()
	{
	}

	public InstantiationPool(string path)
	{
		this.path = path;
	}

	public InstantiationPool(GameObject prefab)
	{
		this.prefab = prefab.GetComponent<T>();
	}

	/// <summary>
	/// A null path means the pool's own prefab.
	/// </summary>
	public T Create(string prefabPath)
	{
		return Take(prefabPath ?? path, null, true, null);
	}

	/// <summary>
	/// With a collector given, the instance is recycled when the collector disconnects.
	/// </summary>
	public T Create(Transform parent = null, bool worldPositionStays = true, ConnectionCollector collector = null)
	{
		return Take(path, parent, worldPositionStays, collector);
	}

	T Take(string key, Transform parent, bool worldPositionStays, ConnectionCollector collector)
	{
		recycledObjects.RemoveAll(r => r == null);
		var obj = recycledObjects.Find(r => r.prefabName == key);
		if (obj != null)
		{
			recycledObjects.Remove(obj);
		}
		else
		{
			obj = UnityEngine.Object.Instantiate(Prefab(key));
			obj.pool = this;
			obj.prefabName = key;
		}
		if (parent != null)
			obj.transform.SetParent(parent, worldPositionStays);
		obj.gameObject.SetActive(true);
		usedObjects.Add(obj);
		if (onUse != null)
			onUse(obj);
		if (collector != null)
			collector.add = new DisposableAction(() =>
			{
				if (usedObjects.Contains(obj))
					obj.Recycle();
			});
		return obj;
	}

	T Prefab(string key)
	{
		if (key == path && prefab != null)
			return prefab;
		T found;
		if (!loaded.TryGetValue(key, out found))
			loaded[key] = found = Resources.Load<T>(key);
		return found;
	}

	/// <summary>
	/// An instance that is not in use here is left alone.
	/// </summary>
	public void Recycle(InstantiatableInPool inst)
	{
		var obj = inst as T;
		if (!usedObjects.Remove(obj))
			return;
		if (onRecycle != null)
			onRecycle(obj);
		obj.gameObject.SetActive(false);
		recycledObjects.Add(obj);
	}

	/// <summary>
	/// Recycles every instance in use.
	/// </summary>
	public void KillAll()
	{
		foreach (var obj in usedObjects.ToArray())
			obj.Recycle();
	}
}
