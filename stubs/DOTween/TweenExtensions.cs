// Stand-in for DOTween: the chained settings (SetEase, SetLoops, SetDelay, OnComplete, OnUpdate, Play, ForceInit) and PathGetPoint.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease, float overshootOrAmplitude) where T : Tween
		{
			t.ease = ease;
			t.easeOvershootOrAmplitude = overshootOrAmplitude;
			return t;
		}

		// -1 loops forever; 0 counts as 1.
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (t.started) return t;
			t.loops = loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loopType = loopType;
			return t.SetLoops(loops);
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t.started) return t;
			t.delay = delay;
			t.delayLeft = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			t.playing = true;
			return t;
		}

		// Starts the tween now (captures its start values) without moving it.
		public static T ForceInit<T>(this T t) where T : Tween
		{
			if (!t.started)
			{
				t.started = true;
				t.Startup();
			}
			return t;
		}

		public static Vector3 PathGetPoint(this Tween t, float pathPercentage)
		{
			var path = t as PathTweener;
			if (path == null) return Vector3.zero;
			// Initializes the path here if needed; DOTween instead gives Vector3.zero for a path
			// not yet started unless ForceInit was called.
			t.ForceInit();
			return path.GetPoint(pathPercentage);
		}
	}
}
