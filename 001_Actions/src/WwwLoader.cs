using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Downloads the asset bundles from the CDN (ServerController.GetBundleUrl) when the game uses
/// remote bundles, and keeps them by their path ("gd.asset", "content/sounds/ui.asset"). With local
/// bundles nothing is downloaded: the files are read from the streaming assets where they are used,
/// so there is nothing to wait for.
/// </summary>
public static class WwwLoader
{
	/// <summary>
	/// What the boot reads right after the wait: the design data and the UI sounds.
	/// </summary>
	static readonly string[] required = { "gd.asset", "content/sounds/ui.asset" };

	/// <summary>
	/// Fetched in the background after the required ones: the other sounds and the sprite sheet of
	/// every TagEnum tag.
	/// </summary>
	static IEnumerable<string> background
	{
		get
		{
			return new[] { "content/sounds/music.asset", "content/sounds/battle.asset" }
				.Concat(Enum.GetNames(typeof(TagEnum)).Select(tag => "content/" + tag.ToLowerInvariant() + ".asset"));
		}
	}

	/// <summary>
	/// Share of LoadAllWww's bundles that are in, from 0 to 1.
	/// </summary>
	public static float loaddAllWwwProgress;

	/// <summary>
	/// True until the required bundles are in.
	/// </summary>
	public static bool needWait = true;

	/// <summary>
	/// Set when a screen waits for every download: the background downloads stop pausing between
	/// bundles.
	/// </summary>
	public static bool speedUpDownload;

	static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();
	static readonly HashSet<string> loading = new HashSet<string>();

	static string Key(string path)
	{
		return path.ToLowerInvariant();
	}

	public static IEnumerator LoadAllWww()
	{
		if (!ServerController.instance.useRemoteBundles)
		{
			loaddAllWwwProgress = 1f;
			needWait = false;
			yield break;
		}

		List<string> all = required.Concat(background).ToList();
		for (int i = 0; i < all.Count; i++)
		{
			yield return CheckWww(all[i]);
			loaddAllWwwProgress = (float) (i + 1) / all.Count;
			if (i + 1 < required.Length)
				continue;
			needWait = false;
			// Between background bundles the network is left to the game for a second.
			if (!speedUpDownload && i + 1 < all.Count)
				yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Finishes when the bundle at path is in memory, downloading it unless it is there or being
	/// downloaded already. A failed download is logged and leaves it out.
	/// </summary>
	public static IEnumerator CheckWww(string path)
	{
		string key = Key(path);
		while (loading.Contains(key))
			yield return null;
		if (loaded.ContainsKey(key))
			yield break;

		loading.Add(key);
		WWW www = new WWW(ServerController.GetBundleUrl(path));
		while (!www.isDone)
			yield return null;
		if (string.IsNullOrEmpty(www.error))
			loaded[key] = www.assetBundle;
		else
			Logger.Say("Bundle " + path + " failed: " + www.error, true);
		loading.Remove(key);
	}

	/// <summary>
	/// The downloaded bundle at path, or null when it is not in.
	/// </summary>
	public static AssetBundle GetBundle(string path)
	{
		AssetBundle bundle;
		loaded.TryGetValue(Key(path), out bundle);
		return bundle;
	}

	/// <summary>
	/// Forgets the content bundle of tag (already unloaded by the caller), so the next use
	/// downloads it again.
	/// </summary>
	public static void UnloadBundle(string tag)
	{
		loaded.Remove(Key("content/" + tag + ".asset"));
	}
}
