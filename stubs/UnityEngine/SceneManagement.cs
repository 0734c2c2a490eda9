// Stand-in for the Unity engine: SceneManager; loading a scene by name runs the builder the host registered (EngineHost.RegisterScene) at the start of the next frame.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!EngineHost.scenes.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject g in EngineHost.Live(typeof(GameObject)).Cast<GameObject>().Where(g => g.rt.parentT == null && !g.isAsset && g.scene != null).ToList())
					Object.Destroy(g);
			}
			var op = new AsyncOperation();
			EngineHost.sceneLoads.Add(new System.Collections.Generic.KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			foreach (GameObject g in EngineHost.Roots(sceneName).ToList()) Object.Destroy(g);
			var op = new AsyncOperation();
			// The operation is marked done before it is returned; in Unity an unload finishes over
			// later frames.
			op.Finish();
			return op;
		}
	}
}
