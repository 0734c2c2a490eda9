// Stand-in for the Unity engine: the player loop the host drives (frames, messages by reflection, destroys, scenes, placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly HashSet<Object> all = new HashSet<Object>(ReferenceEqualityComparer.Instance);
		internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<KeyValuePair<string, AsyncOperation>> sceneLoads = new List<KeyValuePair<string, AsyncOperation>>();
		internal const string MainScene = "Main";
		internal static string buildingScene = MainScene;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<Action> nextFrame = new List<Action>();

		// For the SDK stand-ins: runs an answer on the next frame, as an SDK's callback object does after its own page.
		internal static void NextFrame(Action answer) => nextFrame.Add(answer);

		// ---- the frame ----
		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Action[] answers = nextFrame.ToArray();
			nextFrame.Clear();
			foreach (Action answer in answers) answer();
			foreach (KeyValuePair<string, AsyncOperation> load in sceneLoads.ToArray())
			{
				sceneLoads.Remove(load);
				BuildScene(load.Key);
				load.Value.Finish();
			}
			foreach (MonoBehaviour mb in pendingStart.ToArray())
			{
				if (mb.destroyed) { pendingStart.RemoveAll(x => ReferenceEquals(x, mb)); continue; }
				if (!mb.isActiveAndEnabled) continue;
				pendingStart.Remove(mb);
				mb.started = true;
				if (Send(mb, "Start") is IEnumerator routine && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
			}
			foreach (MonoBehaviour mb in live.ToArray())
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "Update");
			// No FixedUpdate or physics step is run in a frame, unlike Unity's player loop, so
			// FixedUpdate methods on game scripts are never called.
			Coroutines.TickInvokes();
			Coroutines.Tick(false);
			foreach (MonoBehaviour mb in live.ToArray())
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
			Coroutines.Tick(true);
			for (int guard = 0; guard < 100; guard++)
			{
				var due = destroyQueue.Where(p => p.Value <= Time.time).ToList();
				if (due.Count == 0) break;
				destroyQueue.RemoveAll(p => p.Value <= Time.time);
				foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
			}
			live.RemoveAll(mb => mb.destroyed);
		}

		// ---- host-created objects ----
		public static T Create<T>(string name, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.selfActive = false;
			if (parent != null) go.rt.SetParent(parent, false);
			T c = go.AddComponent<T>();
			Fill(c);
			go.SetActive(true);
			return c;
		}

		public static void Fill(Component c) => FillFields(c, c.transform);

		// As Unity's serializer leaves them: strings empty, arrays and lists empty, engine-typed fields a blank
		// placeholder (a child named after the field, or for an asset a placeholder asset); game-typed fields stay null.
		internal static void FillFields(Object target, Transform parent)
		{
			foreach (FieldInfo f in Cloner.Fields(target.GetType()))
			{
				if (IsEngine(f.DeclaringType) || f.GetValue(target) != null) continue;
				object blank = Blank(f.FieldType, f.Name, parent);
				if (blank != null) f.SetValue(target, blank);
			}
		}

		static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

		static object Blank(Type t, string name, Transform parent)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) t = typeof(UI.Image);
			if (!IsEngine(t) || t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) return null;
			if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
			if (parent == null) return Assets.Blank(t, name);
			if (t == typeof(GameObject)) return Child(name, parent);
			if (typeof(Component).IsAssignableFrom(t))
			{
				GameObject child = Child(name, parent);
				if (typeof(Transform).IsAssignableFrom(t)) return child.transform;
				if (typeof(UI.Selectable).IsAssignableFrom(t)) child.AddComponent<UI.Image>();
				return child.AddComponent(t);
			}
			return Assets.Blank(t, name);
		}

		static GameObject Child(string name, Transform parent)
		{
			var go = new GameObject(name);
			go.rt.SetParent(parent, false);
			return go;
		}

		// ---- scenes ----
		public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

		internal static void BuildScene(string name)
		{
			Action builder = scenes[name];
			string before = buildingScene;
			buildingScene = name;
			try { builder(); }
			finally { buildingScene = before; }
		}

		internal static IEnumerable<GameObject> Roots(string scene) =>
			Live(typeof(GameObject)).Cast<GameObject>().Where(g => g.rt.parentT == null && !g.isAsset && g.scene == scene);

		// ---- application messages ----
		public static void SendApplicationQuit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
		public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", new object[] { paused });
		public static void SendApplicationFocus(bool focus) => Broadcast("OnApplicationFocus", new object[] { focus });

		static void Broadcast(string message, object[] args)
		{
			foreach (MonoBehaviour mb in live.ToArray())
			{
				if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
				MethodInfo m = FindMethod(mb.GetType(), message, args == null ? 0 : 1);
				if (m != null) Call(mb, m, args);
			}
		}

		public static string PathOf(Transform t) => t.parentT == null ? t.name : PathOf(t.parentT) + "/" + t.name;

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		internal static object Send(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMethod(mb.GetType(), message, 0);
			return m == null ? null : Call(mb, m, null);
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target as Object);
				return null;
			}
		}

		// ---- life cycle ----
		internal static IEnumerable<Object> Live(Type type) => all.Where(o => !o.destroyed && type.IsInstanceOfType(o)).OrderBy(o => o.id).ToList();

		internal static void Wake(Component c)
		{
			if (c.destroyed) return;
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour mb)
				{
					live.Add(mb);
					Send(mb, "Awake");
				}
			}
			if (c is Behaviour b && b.enabled && !c.destroyed && c.go.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (!(b is MonoBehaviour mb)) return;
			Send(mb, "OnEnable");
			if (!mb.started && !mb.startQueued)
			{
				mb.startQueued = true;
				pendingStart.Add(mb);
			}
		}

		internal static void Disable(Behaviour b)
		{
			if (b is MonoBehaviour mb) Send(mb, "OnDisable");
		}

		internal static void ChangeActivity(GameObject root, Action change)
		{
			var before = root.Subtree(true).Select(g => new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy)).ToList();
			change();
			foreach (KeyValuePair<GameObject, bool> p in before)
			{
				GameObject g = p.Key;
				if (g.destroyed) continue;
				bool now = g.activeInHierarchy;
				if (now && !p.Value) Activated(g);
				else if (!now && p.Value) Deactivated(g);
			}
		}

		static void Activated(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (g.activeInHierarchy) Wake(c);
		}

		static void Deactivated(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (c is Behaviour b && c.awoken && b.enabled) Disable(b);
				if (c is MonoBehaviour mb) Coroutines.Stop(co => co.owner == mb);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject g)
			{
				List<GameObject> tree = g.Subtree(true).ToList();
				if (g.activeInHierarchy)
					foreach (GameObject node in tree)
						if (node.activeInHierarchy) Deactivated(node);
				foreach (GameObject node in tree)
					foreach (Component c in node.components.ToArray())
						Destroyed(c);
				foreach (GameObject node in tree)
				{
					node.destroyed = true;
					all.Remove(node);
				}
				g.rt.parentT?.children.RemoveAll(t => ReferenceEquals(t, g.rt));
			}
			else if (o is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component c)
			{
				if (c is Behaviour b && c.awoken && b.enabled && c.go.activeInHierarchy) Disable(b);
				Destroyed(c);
				c.go.components.RemoveAll(x => ReferenceEquals(x, c));
			}
			else
			{
				o.destroyed = true;
				all.Remove(o);
			}
		}

		static void Destroyed(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.awoken) Send(mb, "OnDestroy");
				Coroutines.Stop(co => co.owner == mb);
				Coroutines.invokes.RemoveAll(i => i.owner == mb);
			}
			c.destroyed = true;
			all.Remove(c);
		}
	}
}
