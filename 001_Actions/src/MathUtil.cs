using System;

public static class MathUtil
{
	public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
	{
		if (value.CompareTo(min) < 0)
			return min;
		if (value.CompareTo(max) > 0)
			return max;
		return value;
	}

	public static float Lerp(float from, float to, float t)
	{
		return from + (to - from) * Clamp(t, 0f, 1f);
	}

	/// <summary>
	/// Goes from 0 up to length and back down as t grows: 0.25, 0.75, 1.25 with length 1 give
	/// 0.25, 0.75, 0.75.
	/// </summary>
	public static float PingPong(float t, float length)
	{
		var period = length * 2f;
		var x = t - (float) Math.Floor(t / period) * period;
		return length - Math.Abs(x - length);
	}

	public static int RoundToInt(float value)
	{
		return (int) Math.Round(value, MidpointRounding.ToEven);
	}
}
