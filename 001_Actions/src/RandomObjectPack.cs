using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pack of objects made by constructors picked at random, kept as an ordered list of active
/// ones and a store of recycled ones that are reused before anything new is made. With fixedCount
/// the pack keeps activeCount objects active: it fills up when constructors are given and after
/// each RecycleOnPredicate. A new or reused object goes to the end or the beginning of the active
/// list, as model says, and is then handed to onReuse with its index. uniquality keeps a pick off
/// the constructors picked last.
/// </summary>
public class RandomObjectPack<T>
{
	public enum Model
	{
		PushToEnd,
		PushToBegining
	}

	public Model model = Model.PushToEnd;
	public int activeCount;
	public bool fixedCount = true;
	public int uniquality;
	public Action<T> onCreated;
	public Action<T, int> onReuse;
	public Action<T> onRecycle;
	public Action<T> onDestroy;

	readonly List<Func<T>> constructors = new List<Func<T>>();
	readonly List<T> active = new List<T>();
	readonly List<KeyValuePair<int, T>> recycled = new List<KeyValuePair<int, T>>();
	readonly Dictionary<T, int> madeBy = new Dictionary<T, int>();
	readonly List<int> lastPicks = new List<int>();

	public int currentActiveCount
	{
		get { return active.Count; }
	}

	public T At(int index)
	{
		return active[index];
	}

	public void IterateActive(Action<T> action)
	{
		foreach (var obj in active.ToArray())
			action(obj);
	}

	/// <summary>
	/// Every object made so far is destroyed; the pack then fills up from the new prefabs.
	/// </summary>
	public void SetPrefabsAsConstructors(List<GameObject> prefabs)
	{
		foreach (var obj in active)
			Destroy(obj);
		foreach (var pair in recycled)
			Destroy(pair.Value);
		active.Clear();
		recycled.Clear();
		madeBy.Clear();
		lastPicks.Clear();
		constructors.Clear();
		foreach (var prefab in prefabs)
		{
			var original = prefab;
			constructors.Add(() => (T) (object) UnityEngine.Object.Instantiate(original));
		}
		Fill();
	}

	/// <summary>
	/// The default value when the pack has no constructors.
	/// </summary>
	public T Create()
	{
		if (constructors.Count == 0)
			return default(T);
		var pick = Pick();
		T obj;
		var stored = recycled.FindIndex(pair => pair.Key == pick);
		if (stored >= 0)
		{
			obj = recycled[stored].Value;
			recycled.RemoveAt(stored);
		}
		else
		{
			obj = constructors[pick]();
			madeBy[obj] = pick;
			if (onCreated != null)
				onCreated(obj);
		}
		var index = model == Model.PushToEnd ? active.Count : 0;
		active.Insert(index, obj);
		if (onReuse != null)
			onReuse(obj, index);
		return obj;
	}

	public void Recycle(T obj)
	{
		if (!active.Remove(obj))
			return;
		if (onRecycle != null)
			onRecycle(obj);
		recycled.Add(new KeyValuePair<int, T>(madeBy[obj], obj));
	}

	public void RecycleOnPredicate(Func<T, bool> predicate)
	{
		foreach (var obj in active.ToArray())
			if (predicate(obj))
				Recycle(obj);
		Fill();
	}

	void Fill()
	{
		if (!fixedCount || constructors.Count == 0)
			return;
		while (active.Count < activeCount)
			Create();
	}

	int Pick()
	{
		var allowed = new List<int>();
		for (var i = 0; i < constructors.Count; i++)
			if (!lastPicks.Contains(i))
				allowed.Add(i);
		var pick = allowed.Count > 0 ? allowed[UnityEngine.Random.Range(0, allowed.Count)] : UnityEngine.Random.Range(0, constructors.Count);
		lastPicks.Add(pick);
		while (lastPicks.Count > uniquality)
			lastPicks.RemoveAt(0);
		return pick;
	}

	void Destroy(T obj)
	{
		if (onDestroy != null)
			onDestroy(obj);
	}
}
