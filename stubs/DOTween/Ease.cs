// Stand-in for DOTween: Ease and the easing curves the game uses.
using System;

namespace DG.Tweening
{
	/// <summary>
	/// Only five of DOTween's ease types exist here.
	/// </summary>
	public enum Ease { Linear, OutQuad, InExpo, OutElastic, InOutElastic }

	static class Easing
	{
		const float TwoPi = (float)(Math.PI * 2);

		public static float Evaluate(Ease ease, float t, float amplitude)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InExpo:
					return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
				case Ease.OutElastic:
				{
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					// The period is fixed here, whereas DOTween takes it from SetEase's period
					// argument.
					const float period = 0.3f;
					float s = Shift(ref amplitude, period);
					return amplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / period) + 1f;
				}
				case Ease.InOutElastic:
				{
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					const float period = 0.45f;
					float s = Shift(ref amplitude, period);
					t = t * 2f - 1f;
					if (t < 0f) return -0.5f * amplitude * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - s) * TwoPi / period);
					return amplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / period) * 0.5f + 1f;
				}
				default:
					return -t * (t - 2f);
			}
		}

		static float Shift(ref float amplitude, float period)
		{
			if (amplitude < 1f)
			{
				amplitude = 1f;
				return period / 4f;
			}
			return period / TwoPi * (float)Math.Asin(1f / amplitude);
		}
	}
}
