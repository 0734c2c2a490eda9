// Stand-in for the Unity engine: Instantiate's copying (object tree, serialized fields, references inside the tree remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Type[] roots = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (original is GameObject g) return CloneTree(g, parent, worldPositionStays, map);
			if (original is Component c)
			{
				CloneTree(c.gameObject, parent, worldPositionStays, map);
				return map[c];
			}
			Object copy = (Object)Create(original.GetType());
			map[original] = copy;
			CopyFields(original, copy, map, 0);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CloneTree(GameObject src, Transform parent, bool worldPositionStays, Dictionary<Object, Object> map)
		{
			GameObject root = CopyNode(src, null, map);
			foreach (KeyValuePair<Object, Object> p in map.ToList())
				if (p.Key is Component from && !(from is Transform))
				{
					CopyFields(from, p.Value, map, 0);
					if (from is Behaviour fb) ((Behaviour)p.Value).isEnabled = fb.isEnabled;
				}
			root.name = src.name + "(Clone)";
			root.selfActive = false;
			if (parent != null) root.rt.SetParent(parent, worldPositionStays);
			root.SetActive(src.selfActive);
			return root;
		}

		static GameObject CopyNode(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
			go.selfActive = src.selfActive;
			map[src] = go;
			map[src.rt] = go.rt;
			go.rt.CopyFrom(src.rt);
			if (parent != null)
			{
				go.rt.parentT = parent;
				parent.children.Add(go.rt);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Create(c.GetType());
				copy.go = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.rt.children)
				CopyNode(child.go, go.rt, map);
			return go;
		}

		internal static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

		// The fields Unity would serialize: for the game's types the public or [SerializeField] ones;
		// for the engine's own types every field of a copyable type.
		internal static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !roots.Contains(t) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !Copyable(f.FieldType)) continue;
					if (IsEngine(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			return fieldCache[type] = list.ToArray();
		}

		static bool Copyable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return !t.IsGenericType;
			if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Copyable(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the copy, where Unity's Instantiate gives a null array,
			// list or serializable class field a new empty one.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (t.IsArray)
			{
				var src = (Array)v;
				Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map, depth), i);
				return arr;
			}
			if (v is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			// Nesting deeper than seven plain classes becomes null here, where Unity's serializer
			// goes to a depth of ten.
			if (depth >= 7) return null;
			object inst = Create(t);
			CopyFields(v, inst, map, depth + 1);
			return inst;
		}
	}
}
