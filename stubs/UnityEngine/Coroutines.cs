// Stand-in for the Unity engine: coroutines, yield instructions, AsyncOperation and Invoke, stepped by EngineHost.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal bool waiting, done;
		internal int waitFrame, eofFrame = -1;
		internal float until;
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// No fixed-update step exists in this stub, so a yielded WaitForFixedUpdate falls to the
	/// default case in Ready and resumes on the next frame; in Unity it resumes after the next
	/// FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		bool finished;
		public bool isDone => finished;
		/// <summary>
		/// Progress jumps from 0 to 1 in a single frame when the load finishes; Unity also reports
		/// values between the two while loading.
		/// </summary>
		public float progress => finished ? 1f : 0f;

		internal void Finish() => finished = true;
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		internal static readonly List<Pending> invokes = new List<Pending>();

		internal sealed class Pending
		{
			public MonoBehaviour owner;
			public string method;
			public float at, repeat;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			running.Add(c);
			Step(c, false);
			return c;
		}

		internal static void Stop(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running)
				if (match(c)) c.done = true;
			running.RemoveAll(c => c.done);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (!c.waiting) return true;
			object w = c.wait;
			if (w is WaitForEndOfFrame) return endOfFrame && c.eofFrame != Time.frameCount;
			if (endOfFrame) return false;
			switch (w)
			{
				case WaitForSeconds _: return Time.time >= c.until && Time.frameCount > c.waitFrame;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				default: return Time.frameCount > c.waitFrame;
			}
		}

		// Runs the coroutine until it yields something that is not ready yet, or ends.
		static void Step(Coroutine c, bool endOfFrame)
		{
			while (!c.done)
			{
				if (!Ready(c, endOfFrame)) return;
				c.waiting = false;
				c.wait = null;
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, c.owner);
					Finish(c);
					return;
				}
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					c.stack.Push(nested);
					continue;
				}
				c.waiting = true;
				c.wait = y;
				c.waitFrame = Time.frameCount;
				if (y is WaitForSeconds ws) c.until = Time.time + ws.seconds;
				c.eofFrame = endOfFrame ? Time.frameCount : -1;
				return;
			}
		}

		internal static void Tick(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				if (endOfFrame && !(c.wait is WaitForEndOfFrame)) continue;
				Step(c, endOfFrame);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Pending { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void TickInvokes()
		{
			foreach (Pending p in invokes.ToArray())
			{
				if (!invokes.Contains(p) || Time.time < p.at) continue;
				if (p.owner == null) { invokes.Remove(p); continue; }
				if (p.repeat > 0f) p.at += p.repeat; else invokes.Remove(p);
				MethodInfo m = EngineHost.FindMethod(p.owner.GetType(), p.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
				else EngineHost.Call(p.owner, m, null);
			}
		}
	}
}
