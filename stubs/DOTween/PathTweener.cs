// Stand-in for DOTween: the path tween of DOPath (linear or Catmull-Rom through the waypoints, at even speed).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum PathType { Linear, CatmullRom }

	sealed class PathTweener : Tween
	{
		/// <summary>
		/// Every segment, linear or Catmull-Rom, is cut into ten pieces; DOTween's DOPath takes
		/// this resolution as an argument and uses it for curved paths only.
		/// </summary>
		const int Subdivisions = 10;
		readonly Transform transform;
		readonly Vector3[] waypoints;
		readonly PathType pathType;
		readonly List<Vector3> samples = new List<Vector3>();
		readonly List<float> lengths = new List<float>();

		public PathTweener(Transform transform, Vector3[] waypoints, float duration, PathType pathType)
		{
			this.transform = transform;
			this.waypoints = waypoints;
			this.duration = duration;
			this.pathType = pathType;
		}

		// The path starts at the target's position, then runs through the waypoints; it is sampled for even speed.
		internal override void Startup()
		{
			var points = new List<Vector3> { transform.position };
			points.AddRange(waypoints);
			samples.Clear();
			lengths.Clear();
			for (var i = 0; i < points.Count - 1; i++)
			for (var k = 0; k < Subdivisions; k++)
				samples.Add(Segment(points, i, k / (float)Subdivisions));
			samples.Add(points[points.Count - 1]);
			var total = 0f;
			lengths.Add(0f);
			for (var i = 1; i < samples.Count; i++)
			{
				total += (samples[i] - samples[i - 1]).magnitude;
				lengths.Add(total);
			}
		}

		Vector3 Segment(List<Vector3> p, int i, float t)
		{
			if (pathType == PathType.Linear) return p[i] + (p[i + 1] - p[i]) * t;
			var p0 = p[Math.Max(i - 1, 0)];
			var p1 = p[i];
			var p2 = p[i + 1];
			var p3 = p[Math.Min(i + 2, p.Count - 1)];
			var t2 = t * t;
			var t3 = t2 * t;
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
		}

		internal Vector3 GetPoint(float percent)
		{
			var total = lengths[lengths.Count - 1];
			if (samples.Count == 1 || total <= 0f) return samples[0];
			var d = Mathf.Clamp01(percent) * total;
			var i = 1;
			while (i < lengths.Count - 1 && lengths[i] < d) i++;
			var span = lengths[i] - lengths[i - 1];
			var f = span <= 0f ? 0f : (d - lengths[i - 1]) / span;
			return samples[i - 1] + (samples[i] - samples[i - 1]) * f;
		}

		internal override void Apply(float percent) => transform.position = GetPoint(Easing.Evaluate(ease, percent, easeOvershootOrAmplitude));
	}
}
