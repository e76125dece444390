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
		if(points.Length == 0)
			return curve;
		if(subdivisions < 1)
			subdivisions = 1;

		int last = points.Length-1;
		if(points.Length == 2)
		{
			AddLine(curve, subdivisions, points[0], points[1]);
		}
		else if(points.Length > 2)
		{
			// Each inner point shapes one segment, which runs between the midpoints of its two
			// neighbouring legs; the first and last segments start and end on the end points
			// themselves, so three points give one plain quadratic.
			for(int i = 1; i < last; i++)
			{
				Vector3 start = i == 1 ? points[0] : Mid(points[i-1], points[i]);
				Vector3 end = i == last-1 ? points[last] : Mid(points[i], points[i+1]);
				AddQuadratic(curve, subdivisions, start, points[i], end);
			}
		}
		curve.Add(points[last]);
		return curve;
	}

	public static List<Vector3> GetCubicCurve(int subdivisions, Vector3[] points)
	{
		List<Vector3> curve = new List<Vector3>();
		if(points.Length == 0)
			return curve;
		if(subdivisions < 1)
			subdivisions = 1;

		int last = points.Length-1;
		// Groups of anchor, handle, handle, anchor: points 0..3, then 3..6, and so on.
		int anchor = 0;
		for(; anchor+3 <= last; anchor += 3)
		{
			AddCubic(curve, subdivisions, points[anchor], points[anchor+1], points[anchor+2], points[anchor+3]);
		}
		// One or two points left after the last full group make a line or a quadratic from the
		// last anchor, so the curve still ends on the last point.
		int leftover = last - anchor;
		if(leftover == 1)
			AddLine(curve, subdivisions, points[anchor], points[anchor+1]);
		else if(leftover == 2)
			AddQuadratic(curve, subdivisions, points[anchor], points[anchor+1], points[anchor+2]);

		curve.Add(points[last]);
		return curve;
	}

	public static List<Vector3> GetCatmullCurve(int subdivisions, Vector3[] points)
	{
		List<Vector3> curve = new List<Vector3>();
		if(points.Length == 0)
			return curve;
		if(subdivisions < 1)
			subdivisions = 1;

		int last = points.Length-1;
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
				curve.Add(CatmullPoint(p0, p1, p2, p3, (float)k/subdivisions));
			}
		}
		curve.Add(points[last]);
		return curve;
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

	static Vector3 Mid(Vector3 a, Vector3 b)
	{
		return (a + b) * 0.5f;
	}

	static void AddLine(List<Vector3> curve, int subdivisions, Vector3 a, Vector3 b)
	{
		for(int k = 0; k < subdivisions; k++)
		{
			float t = (float)k/subdivisions;
			curve.Add(a * (1-t) + b * t);
		}
	}

	static void AddQuadratic(List<Vector3> curve, int subdivisions, Vector3 a, Vector3 control, Vector3 b)
	{
		for(int k = 0; k < subdivisions; k++)
		{
			float t = (float)k/subdivisions;
			float u = 1-t;
			curve.Add(a * (u*u) + control * (2*u*t) + b * (t*t));
		}
	}

	static void AddCubic(List<Vector3> curve, int subdivisions, Vector3 a, Vector3 handleA, Vector3 handleB, Vector3 b)
	{
		for(int k = 0; k < subdivisions; k++)
		{
			float t = (float)k/subdivisions;
			float u = 1-t;
			curve.Add(a * (u*u*u) + handleA * (3*u*u*t) + handleB * (3*u*t*t) + b * (t*t*t));
		}
	}

	static Vector3 CatmullPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t*t;
		float t3 = t2*t;
		return (p1 * 2 + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * t2 + (p1 * 3 - p0 - p2 * 3 + p3) * t3) * 0.5f;
	}
}
