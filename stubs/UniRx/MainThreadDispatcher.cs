// Stand-in for UniRx: MainThreadDispatcher, a hidden MonoBehaviour that runs UniRx's timed work and coroutines on the host's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;
		readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();

		static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDispatcher>();
				}
				return instance;
			}
		}

		public static Coroutine StartUpdateMicroCoroutine(IEnumerator routine) => Instance.StartCoroutine(routine);

		// Runs the action once the host's scaled time has advanced by the given delay.
		public static void Schedule(TimeSpan delay, Action action) => Instance.timers.Add(new KeyValuePair<float, Action>(Time.time + (float)delay.TotalSeconds, action));

		void Update()
		{
			var due = timers.FindAll(t => t.Key <= Time.time);
			timers.RemoveAll(t => t.Key <= Time.time);
			foreach (var t in due) t.Value();
		}
	}
}
