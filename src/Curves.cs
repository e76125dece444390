using UnityEngine;
using System.Collections.Generic;

public static class Curves
{
	// Every builder gives 'subdivisions' points per segment (t = k/subdivisions, k = 0..subdivisions-1),
	// starting exactly on the first control point, and appends the last control point once at the end.
	// No points gives an empty list, one point a list holding just that point; subdivisions below 1
	// count as 1.

	public static List<Vector3> GetQuadraticCurve(int subdivisions, List<Vector3> points)
	{
		return GetQuadraticCurve(subdivisions, points.ToArray());
	}

	public static List<Vector3> GetQuadraticCurve(int subdivisions, Vector3[] points)
	{
		List<Vector3> curve = new List<Vector3>();
		int last = points.Length-1;
		if(points.Length == 2)
			AddBezier(curve, subdivisions, points[0], points[1]);
		// Each inner point shapes one segment, which runs between the midpoints of its two
		// neighbouring legs; the first and last segments start and end on the end points
		// themselves, so three points give one plain quadratic.
		for(int i = 1; i < last; i++)
		{
			Vector3 start = i == 1 ? points[0] : (points[i-1] + points[i]) * 0.5f;
			Vector3 end = i == last-1 ? points[last] : (points[i] + points[i+1]) * 0.5f;
			AddBezier(curve, subdivisions, start, points[i], end);
		}
		return End(curve, points);
	}

	public static List<Vector3> GetCubicCurve(int subdivisions, Vector3[] points)
	{
		List<Vector3> curve = new List<Vector3>();
		// Groups of anchor, handle, handle, anchor: points 0..3, then 3..6, and so on. One or two
		// points left after the last full group make a line or a quadratic from the last anchor,
		// so the curve still ends on the last point.
		for(int anchor = 0; anchor < points.Length-1; anchor += 3)
		{
			int count = Mathf.Min(4, points.Length-anchor);
			AddBezier(curve, subdivisions, new List<Vector3>(points).GetRange(anchor, count).ToArray());
		}
		return End(curve, points);
	}

	public static List<Vector3> GetCatmullCurve(int subdivisions, Vector3[] points)
	{
		List<Vector3> curve = new List<Vector3>();
		int last = points.Length-1;
		subdivisions = Mathf.Max(1, subdivisions);
		// One segment between each consecutive pair; the missing outer neighbours at the ends
		// are taken as the end points themselves.
		for(int i = 0; i < last; i++)
		{
			Vector3 p0 = points[i > 0 ? i-1 : 0];
			Vector3 p1 = points[i];
			Vector3 p2 = points[i+1];
			Vector3 p3 = points[i+2 <= last ? i+2 : last];
			for(int k = 0; k < subdivisions; k++)
			{
				float t = (float)k/subdivisions;
				curve.Add((p1 * 2 + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (t*t) + (p1 * 3 - p0 - p2 * 3 + p3) * (t*t*t)) * 0.5f);
			}
		}
		return End(curve, points);
	}

	public static void DrawCurve(LineRenderer lineRenderer, List<Vector3> points)
	{
		if(lineRenderer == null)
			return;
		lineRenderer.positionCount = points.Count;
		for(int i = 0; i < points.Count; i++)
		{
			lineRenderer.SetPosition(i, points[i]);
		}
	}

	static List<Vector3> End(List<Vector3> curve, Vector3[] points)
	{
		if(points.Length > 0)
			curve.Add(points[points.Length-1]);
		return curve;
	}

	// A Bézier segment of any degree (a line, quadratic or cubic), by repeated interpolation.
	static void AddBezier(List<Vector3> curve, int subdivisions, params Vector3[] controls)
	{
		subdivisions = Mathf.Max(1, subdivisions);
		for(int k = 0; k < subdivisions; k++)
		{
			Vector3[] p = (Vector3[])controls.Clone();
			for(int n = p.Length-1; n > 0; n--)
				for(int i = 0; i < n; i++)
					p[i] = Vector3.Lerp(p[i], p[i+1], (float)k/subdivisions);
			curve.Add(p[0]);
		}
	}
}
