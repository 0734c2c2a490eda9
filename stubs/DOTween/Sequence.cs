// Stand-in for DOTween: Sequence, a timeline of tweens and callbacks played as one tween.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();
		readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
		readonly List<bool> fired = new List<bool>();
		float lastAppendStart;

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		public Sequence Append(Tween t)
		{
			lastAppendStart = duration;
			return Insert(duration, t);
		}

		/// <summary>
		/// Joins at the start of the last Append only; DOTween joins at the position of the last
		/// tween, callback or interval added, Insert included.
		/// </summary>
		public Sequence Join(Tween t) => Insert(lastAppendStart, t);

		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.Remove(t);
			t.parent = this;
			children.Add(new KeyValuePair<float, Tween>(atPosition, t));
			duration = Math.Max(duration, atPosition + t.delay + t.FullDuration);
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			callbacks.Add(new KeyValuePair<float, TweenCallback>(duration, callback));
			fired.Add(false);
			return this;
		}

		internal override void Startup() { }

		internal override void Apply(float percent)
		{
			var time = percent * duration;
			foreach (var child in children)
			{
				var local = time - child.Key - child.Value.delay;
				if (local >= 0f && child.Value.active && !child.Value.complete)
					child.Value.Goto(Math.Min(local, child.Value.FullDuration));
			}
			for (var i = 0; i < callbacks.Count; i++)
			{
				if (fired[i] || callbacks[i].Key > time) continue;
				fired[i] = true;
				callbacks[i].Value();
			}
		}

		internal override void Killed()
		{
			foreach (var child in children) child.Value.active = false;
		}
	}
}
