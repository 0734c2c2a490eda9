using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Joins a portion of the game (a scene by name: "Instance", "Campaign", "Shop"...) to the scenes
/// already loaded, and calls back once its objects are there. The loading runs on the
/// GameController's coroutines.
/// </summary>
public static class SceneJoiner
{
	/// <summary>
	/// Loads the scene after delay seconds; onProgress (may be null) hears the load's progress
	/// each frame until it is done.
	/// </summary>
	public static void LoadPortion(string name, Action onLoaded, Action<float> onProgress = null, float delay = 0f)
	{
		GameController.instance.StartCoroutine(Join(name, onLoaded, onProgress, delay));
	}

	/// <summary>
	/// Loads the scene with no delay.
	/// </summary>
	public static void LoadPortionInstant(string name, Action onLoaded)
	{
		LoadPortion(name, onLoaded);
	}

	static IEnumerator Join(string name, Action onLoaded, Action<float> onProgress, float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		AsyncOperation load = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
		while (!load.isDone)
		{
			if (onProgress != null)
				onProgress(load.progress);
			yield return null;
		}

		Logger.Say("Joined " + name);
		if (onLoaded != null)
			onLoaded();
	}
}
