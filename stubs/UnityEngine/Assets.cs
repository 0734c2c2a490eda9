// Stand-in for the Unity engine: assets (Resources, AssetBundle as a folder of named files, TextAsset, Sprite, Material, ...); missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
		public byte[] bytes => data;
		public string text => Encoding.UTF8.GetString(data);
		public override string ToString() => text;
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Cloner.Create(type);
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}

	public class Texture : Object
	{
		public int width { get; set; } = 2;
		public int height { get; set; } = 2;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
		/// <summary>
		/// pixelsPerUnit is ignored here, where Unity uses it to size the sprite in world units.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a shader here, unlike Unity, which returns null when no shader has that
		/// name.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			foreach (KeyValuePair<string, object> p in source.properties) properties[p.Key] = p.Value;
			name = source.name;
		}
		internal Material() { shader = Shader.Find("Standard"); }

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public void SetColor(string name, Color value) { if (name == "_Color") color = value; else properties[name] = value; }
		public void SetFloat(string name, float value) => properties[name] = value;
		public void SetVector(string name, Vector4 value) => properties[name] = value;
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// Untyped, as Unity: whatever asset is at the path (one the host put there, e.g. a material), else a prefab.
		public static Object Load(string path) => loaded.FirstOrDefault(p => p.Key.EndsWith(":" + path) && p.Value != null).Value ?? Load(path, typeof(GameObject));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(Object)) systemTypeInstance = typeof(GameObject);
			if (typeof(Component).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
			{
				// As Unity: a component type is the component on the prefab at that path (one asset a path).
				var prefab = (GameObject)Load(path, typeof(GameObject));
				Component c = prefab.GetComponent(systemTypeInstance);
				// A missing component is added to the prefab here, where Unity returns null for a
				// prefab without one.
				if (c == null)
				{
					c = prefab.AddComponent(systemTypeInstance);
					EngineHost.Fill(c);
				}
				return c;
			}
			string key = systemTypeInstance.FullName + ":" + path;
			// A path with no asset gets a blank placeholder, kept for later loads, where Unity's
			// Resources.Load returns null.
			if (!loaded.TryGetValue(key, out Object asset) || asset == null)
				loaded[key] = asset = Assets.Blank(systemTypeInstance, Path.GetFileName(path));
			return asset;
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(GameObject));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// Finished at once here, where Unity loads over later frames.
			var request = new ResourceRequest { asset = Load(path, type) };
			request.Finish();
			return request;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineHost.Live(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfTypeAll(Type type) => EngineHost.Live(type).ToArray();

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Unloads nothing here; Unity frees the assets no longer referenced.
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		public Object[] allAssets { get; internal set; }
	}

	public class AssetBundleManifest : Object
	{
		internal string[] bundles = new string[0];
		public string[] GetAllAssetBundles() => bundles;
	}

	// A bundle is a folder: each file in it is one asset, named by its file name without extension.
	public class AssetBundle : Object
	{
		string folder;
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		// The blank placeholder of an asset the folder has no file for stands for that file: as Resources keeps one a path, one is
		// kept a bundle path and asset name (bundle asset names are case-insensitive), and a later load of the bundle gets it again,
		// so what the host gave it (what the editor's asset held) stays.
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static AssetBundle LoadFromFile(string path)
		{
			// A missing folder still gives a bundle here, unlike Unity, which returns null.
			if (!Directory.Exists(path)) Debug.LogWarning("AssetBundle.LoadFromFile: no bundle at " + path + ", its assets are placeholders");
			return new AssetBundle { folder = path, name = Path.GetFileNameWithoutExtension(path) };
		}

		Dictionary<string, byte[]> downloaded;

		internal static AssetBundle FromDownload(string url, byte[] body)
		{
			string file = System.IO.Path.GetFileName(new Uri(url).AbsolutePath);
			string name = Path.GetFileNameWithoutExtension(file);
			return new AssetBundle { name = name, downloaded = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase) { [name] = body } };
		}

		string FileOf(string assetName)
		{
			if (!Directory.Exists(folder)) return null;
			string leaf = Path.GetFileName(assetName);
			return Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => string.Equals(Path.GetFileName(f), leaf, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileNameWithoutExtension(leaf), StringComparison.OrdinalIgnoreCase));
		}

		public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
		public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
		public Object LoadAsset(string name, Type type)
		{
			string key = type.FullName + ":" + name;
			if (loaded.TryGetValue(key, out Object found) && found != null) return found;
			string file = FileOf(name);
			byte[] body = null;
			downloaded?.TryGetValue(Path.GetFileNameWithoutExtension(name), out body);
			Object asset;
			if (type == typeof(TextAsset) || (type == typeof(Object) && (body != null || file != null && !file.EndsWith(".prefab"))))
				asset = new TextAsset(body ?? (file != null ? File.ReadAllBytes(file) : new byte[0]));
			else
			{
				string place = (folder != null ? Path.GetFullPath(folder) : this.name) + ":" + type.FullName + ":" + Path.GetFileNameWithoutExtension(name);
				// An asset the bundle lacks is a placeholder here, where Unity's LoadAsset returns
				// null.
				if (!placeholders.TryGetValue(place, out asset) || asset == null)
					placeholders[place] = asset = Assets.Blank(type == typeof(Object) ? typeof(GameObject) : type, Path.GetFileName(name));
			}
			asset.name = Path.GetFileNameWithoutExtension(name);
			return loaded[key] = asset;
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
			request.allAssets = new[] { request.asset };
			request.Finish();
			return request;
		}
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));

		string[] AssetNames => Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];

		public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
		public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
		/// <summary>
		/// Types other than Object and TextAsset give an empty array here, where Unity returns the
		/// bundle's assets of that type.
		/// </summary>
		public Object[] LoadAllAssets(Type type) =>
			type == typeof(Object) || type == typeof(TextAsset) ? AssetNames.Select(n => LoadAsset(n, type)).ToArray() : (Object[])Array.CreateInstance(type, 0);

		public Object mainAsset => AssetNames.Length > 0 ? LoadAsset(AssetNames[0], typeof(GameObject)) : LoadAsset(name, typeof(GameObject));

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in loaded.Values)
					if (!placeholders.ContainsValue(o)) EngineHost.DestroyNow(o);
			loaded.Clear();
			EngineHost.DestroyNow(this);
		}
	}

	internal static class Assets
	{
		// A blank asset of the type asked for; for a component type, a prefab (a GameObject kept out of the scene) holding a fresh one.
		internal static Object Blank(Type t, string name)
		{
			if (t == typeof(GameObject)) return new GameObject(name) { isAsset = true };
			if (typeof(Component).IsAssignableFrom(t))
			{
				var go = new GameObject(name) { isAsset = true };
				Component c = go.AddComponent(t);
				EngineHost.Fill(c);
				return c;
			}
			if (t == typeof(TextAsset)) return new TextAsset(new byte[0]) { name = name };
			if (t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) return null;
			var asset = (Object)Cloner.Create(t);
			asset.name = name;
			if (asset is ScriptableObject) EngineHost.FillFields(asset, null);
			return asset;
		}
	}
}
