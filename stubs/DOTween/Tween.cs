// Stand-in for DOTween: Tween and Tweener, values moved over the host's frames (delay, ease, loops, callbacks, kill/complete).
using System;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);

	public enum LoopType { Restart, Yoyo }

	public abstract class Tween
	{
		public float timeScale = 1f;
		internal object target;
		internal float duration;
		internal float delay;
		internal float delayLeft;
		internal float position;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		public float easeOvershootOrAmplitude = 1.70158f;
		internal bool active = true;
		internal bool playing = true;
		internal bool started;
		internal bool complete;
		internal Sequence parent;
		internal TweenCallback onComplete;
		internal TweenCallback onUpdate;

		// Captures the start values (done when the tween begins, after its delay).
		internal abstract void Startup();
		// Sets the value for the given place in one loop: 0 is the start, 1 the end.
		internal abstract void Apply(float percent);

		internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

		internal void Update(float dt)
		{
			if (!active || !playing || complete) return;
			dt *= timeScale;
			if (delayLeft > 0f)
			{
				delayLeft -= dt;
				if (delayLeft > 0f) return;
				dt = -delayLeft;
				delayLeft = 0f;
			}
			Goto(position + dt);
		}

		// Moves to the given time since the start (delay excluded, all loops counted).
		internal void Goto(float time)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			var finished = time >= FullDuration;
			position = finished ? FullDuration : time;
			int loop;
			float percent;
			if (duration <= 0f)
			{
				loop = 0;
				percent = 1f;
			}
			else if (finished)
			{
				loop = loops - 1;
				percent = 1f;
			}
			else
			{
				loop = (int)(position / duration);
				percent = (position - loop * duration) / duration;
			}
			if (loopType == LoopType.Yoyo && loop % 2 == 1) percent = 1f - percent;
			Apply(percent);
			if (onUpdate != null) onUpdate();
			if (finished) Finish();
		}

		void Finish()
		{
			complete = true;
			playing = false;
			if (onComplete != null) onComplete();
			if (parent == null) Kill();
		}

		public void Kill(bool complete = false)
		{
			if (!active) return;
			if (complete && !this.complete && loops >= 0) Goto(FullDuration);
			active = false;
			DOTween.Remove(this);
			Killed();
		}

		internal virtual void Killed() { }

		public void Complete()
		{
			if (!active || complete || loops < 0) return;
			delayLeft = 0f;
			Goto(FullDuration);
		}

		public bool IsPlaying() => active && playing && !complete;
		public float Delay() => delay;
	}

	public abstract class Tweener : Tween
	{
		public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
		public abstract Tweener ChangeEndValue(object newEndValue, bool snapStartValue = false);
	}

	// A tweener of one value of type T, read and written through the getter and setter of its target.
	sealed class Tweener<T> : Tweener
	{
		readonly Func<T> getter;
		readonly Action<T> setter;
		readonly Func<T, T, float, float, T> evaluate;
		readonly bool endIsStart;
		T start;
		T end;
		bool startSet;
		bool endSet;

		// evaluate(start, end, eased, raw) gives the value; endIsStart makes the end the captured start (punch, shake).
		public Tweener(Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, float, T> evaluate, bool endIsStart = false)
		{
			this.getter = getter;
			this.setter = setter;
			this.end = end;
			this.duration = duration;
			this.evaluate = evaluate;
			this.endIsStart = endIsStart;
			endSet = !endIsStart;
		}

		internal override void Startup()
		{
			if (!startSet) start = getter();
			if (!endSet) end = start;
		}

		internal override void Apply(float percent) => setter(evaluate(start, end, Easing.Evaluate(ease, percent, easeOvershootOrAmplitude), percent));

		public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
		{
			start = Convert(newStartValue);
			startSet = true;
			if (newDuration > 0f) duration = newDuration;
			position = 0f;
			return this;
		}

		public override Tweener ChangeEndValue(object newEndValue, bool snapStartValue = false)
		{
			end = Convert(newEndValue);
			endSet = true;
			if (snapStartValue && started) start = getter();
			return this;
		}

		// Accepts a value of T, or a number for a float or an even vector, or the other vector size.
		static T Convert(object value)
		{
			if (value is T t) return t;
			object result = value;
			if (typeof(T) == typeof(float)) result = System.Convert.ToSingle(value);
			else if (typeof(T) == typeof(Vector3))
			{
				if (value is Vector2 v2) result = (Vector3)v2;
				else { var f = System.Convert.ToSingle(value); result = new Vector3(f, f, f); }
			}
			else if (typeof(T) == typeof(Vector2))
			{
				if (value is Vector3 v3) result = (Vector2)v3;
				else { var f = System.Convert.ToSingle(value); result = new Vector2(f, f); }
			}
			return (T)result;
		}
	}
}
