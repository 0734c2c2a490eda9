using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites by tag and name: the tag names the sprite sheet bundle ("content/&lt;tag&gt;.asset"), the
/// name the sprite in it. Sheets stay loaded once used (a level load does not unload them). With
/// local bundles a sprite is given at once; with remote ones its sheet is downloaded first, once
/// for all who wait on it.
/// </summary>
public static class SpriteProvider
{
	/// <summary>
	/// Share of the sprite sheet downloads asked for so far that are done; 1 when none is pending.
	/// </summary>
	public static Cell<float> downloadInProgress = new Cell<float>(1f);

	static int requested;
	static int done;
	static readonly Dictionary<string, List<Action>> waiting = new Dictionary<string, List<Action>>();

	static string BundlePath(string tag)
	{
		return "content/" + tag.ToLowerInvariant() + ".asset";
	}

	/// <summary>
	/// Loads the sprite now, opening its sheet if needed.
	/// </summary>
	public static Sprite RequestResource(string tag, string name)
	{
		return InstanceLoader.RequestResource<Sprite>(tag, name, true);
	}

	/// <summary>
	/// Calls back with the sprite (null when its sheet could not be downloaded). Disposing before
	/// a download ends drops the callback.
	/// </summary>
	public static IDisposable Get(string tag, string name, Action<Sprite> callback)
	{
		string path = BundlePath(tag);
		if (!ServerController.instance.useRemoteBundles || WwwLoader.GetBundle(path) != null)
		{
			callback(RequestResource(tag, name));
			return new DisposableAction(() => { });
		}

		bool cancelled = false;
		List<Action> list;
		if (!waiting.TryGetValue(path, out list))
		{
			list = new List<Action>();
			waiting[path] = list;
			GameController.instance.StartCoroutine(Download(path));
		}
		list.Add(() =>
		{
			if (!cancelled)
				callback(WwwLoader.GetBundle(path) != null ? RequestResource(tag, name) : null);
		});
		return new DisposableAction(() => cancelled = true);
	}

	static IEnumerator Download(string path)
	{
		requested++;
		Report();
		yield return WwwLoader.CheckWww(path);
		done++;
		Report();
		List<Action> list = waiting[path];
		waiting.Remove(path);
		foreach (Action deliver in list)
			deliver();
	}

	static void Report()
	{
		downloadInProgress.value = done == requested ? 1f : (float) done / requested;
	}
}
