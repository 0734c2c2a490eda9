// Stand-in for DOTween: the DO* shortcuts the game calls on engine objects, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static readonly System.Random shakeRandom = new System.Random();

		static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration) =>
			DOTween.Add(new Tweener<float>(get, set, end, duration, (s, e, eased, raw) => s + (e - s) * eased), target);

		static Tweener V2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration) =>
			DOTween.Add(new Tweener<Vector2>(get, set, end, duration, (s, e, eased, raw) => s + (e - s) * eased), target);

		static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
			DOTween.Add(new Tweener<Vector3>(get, set, end, duration, (s, e, eased, raw) => s + (e - s) * eased), target);

		static Tweener Col(object target, Func<Color> get, Action<Color> set, Color end, float duration) =>
			DOTween.Add(new Tweener<Color>(get, set, end, duration, (s, e, eased, raw) => s + (e - s) * eased), target);

		// A wobble around the start that dies out by the end: each half swing goes the other way, the backward ones scaled by elasticity.
		static Func<float, float> Punch(int vibrato, float elasticity) => raw =>
		{
			var swing = (float)Math.Sin(raw * Math.PI * Math.Max(vibrato, 1));
			if (swing < 0f) swing *= Mathf.Clamp01(elasticity);
			return swing * (1f - raw);
		};

		// Random offsets within the strength, a new one vibrato times a second, fading out to the end value.
		static Func<float, Vector3> Shake(float duration, Vector3 strength, int vibrato)
		{
			var steps = Math.Max(1, (int)(vibrato * duration));
			var offsets = new Vector3[steps];
			for (var i = 0; i < steps; i++)
				offsets[i] = new Vector3(strength.x * (float)(shakeRandom.NextDouble() * 2 - 1), strength.y * (float)(shakeRandom.NextDouble() * 2 - 1), strength.z * (float)(shakeRandom.NextDouble() * 2 - 1));
			return raw => raw >= 1f ? Vector3.zero : offsets[Math.Min((int)(raw * steps), steps - 1)] * (1f - raw);
		}

		static Tweener Wobble(object target, Func<Vector3> get, Action<Vector3> set, float duration, Func<float, Vector3> offset) =>
			DOTween.Add(new Tweener<Vector3>(get, set, default(Vector3), duration, (s, e, eased, raw) => s + (e - s) * raw + offset(raw), true), target);

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
			Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);

		public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
			Float(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration);

		public static Tweener DOFade(this Material target, float endValue, float duration) =>
			Float(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration);

		public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
			Col(target, () => target.color, v => target.color = v, endValue, duration);

		/// <summary>
		/// Here and in the other shortcuts, snapping is ignored; in DOTween it rounds the tweened
		/// values to whole numbers.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			V3(target, () => target.position, v => target.position = v, endValue, duration);

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
			Float(target, () => target.localPosition.x, v => { var p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration);

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
			Float(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
			V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

		public static Tweener DOScale(this Transform target, float endValue, float duration) =>
			target.DOScale(new Vector3(endValue, endValue, endValue), duration);

		public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
			Float(target, () => target.localScale.y, v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration);

		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			var wave = Punch(vibrato, elasticity);
			return Wobble(target, () => target.localScale, v => target.localScale = v, duration, raw => punch * wave(raw));
		}

		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
		{
			var wave = Punch(vibrato, elasticity);
			return Wobble(target, () => target.localPosition, v => target.localPosition = v, duration, raw => punch * wave(raw));
		}

		/// <summary>
		/// randomness is ignored: each step draws its own offset on every axis, while in DOTween
		/// randomness limits how far the shake direction may turn from one step to the next.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false) =>
			target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping);

		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false) =>
			Wobble(target, () => target.localPosition, v => target.localPosition = v, duration, Shake(duration, strength, vibrato));

		/// <summary>
		/// Takes only the path type; DOTween's DOPath also takes a path mode, a resolution and a
		/// gizmo color.
		/// </summary>
		public static Tween DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear) =>
			DOTween.Add(new PathTweener(target, path, duration, pathType), target);

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
			V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

		public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false) =>
			V3(target, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration);

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
			Float(target, () => target.anchoredPosition.x, v => { var p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; }, endValue, duration);

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
			V2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);

		/// <summary>
		/// randomness is ignored here too.
		/// </summary>
		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f, bool snapping = false)
		{
			var offset = Shake(duration, strength, vibrato);
			return Wobble(target, () => target.anchoredPosition, v => target.anchoredPosition = v, duration, offset);
		}

		public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

		public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);
	}
}
