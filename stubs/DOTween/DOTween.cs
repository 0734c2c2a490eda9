// Stand-in for DOTween: DOTween (the running tweens, Sequence, Kill) and DOVirtual, driven by a hidden MonoBehaviour's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> running = new List<Tween>();
		static DOTweenComponent component;

		internal static T Add<T>(T t, object target) where T : Tween
		{
			if (component == null)
			{
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				component = go.AddComponent<DOTweenComponent>();
			}
			t.target = target;
			t.delayLeft = t.delay;
			running.Add(t);
			return t;
		}

		internal static void Remove(Tween t) => running.Remove(t);

		internal static void Update(float dt)
		{
			foreach (var t in running.ToArray())
			{
				if (!t.active) continue;
				// A tween whose target object was destroyed is killed, as DOTween's safe mode does.
				if (t.target is UnityEngine.Object o && o == null)
				{
					t.Kill();
					continue;
				}
				try
				{
					t.Update(dt);
				}
				catch (Exception e)
				{
					Debug.LogWarning("DOTween: tween killed after an error in its update or callback: " + e);
					t.Kill();
				}
			}
		}

		public static Sequence Sequence() => Add(new Sequence(), null);

		// Kills every tween of the given target; returns how many were killed.
		public static int Kill(object targetOrId, bool complete = false)
		{
			var count = 0;
			foreach (var t in running.ToArray())
			{
				if (!Equals(t.target, targetOrId)) continue;
				t.Kill(complete);
				count++;
			}
			return count;
		}
	}

	public static class DOVirtual
	{
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			var value = from;
			var tweener = new Tweener<float>(() => value, v => value = v, to, duration, (s, e, eased, raw) => s + (e - s) * eased);
			tweener.onUpdate = () => onVirtualUpdate(value);
			return DOTween.Add(tweener, null);
		}
	}

	sealed class DOTweenComponent : MonoBehaviour
	{
		void Update() => DOTween.Update(Time.deltaTime);
	}
}
