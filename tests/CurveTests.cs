using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using CT = CurveObject.CURVETYPE;

public class CurveTests
{
	/// <summary>
	/// xUnit makes a new instance for every test, so this reset runs before each one.
	/// </summary>
	public CurveTests() { Host.Reset(); }

	static Vector3 V(float x, float y = 0, float z = 0) => new Vector3(x, y, z);
	static void Near(Vector3 e, Vector3 a) => Assert.True((e - a).magnitude < 1e-3f, $"expected {e}, got {a}");
	static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

	// Quadratic on x: curve points 0, 1.5, 4, so index and length sampling differ.
	static CurveObject Line()
	{
		var c = CurveObject.CreateCurve(V(0), V(1), V(4));
		c.subdivisions = 2;
		c.UpdateCurve();
		return c;
	}

	[Fact]
	public void CurveTypesBuildRibbonOrLine()
	{
		var c = CurveObject.CreateCurve(V(0), V(0, 3), V(3, 3), V(3));
		c.subdivisions = 2;
		c.UpdateCurve();
		// Default type, two subdivisions: the 5 points fit two quadratic spans, the first from
		// (0,0) with control (0,3) to (1.5,3), midpoint of the middle pair; at t 0.5, x = 0.25·1.5
		// = 0.375 and y = 0.5·3 + 0.25·3 = 2.25.
		Assert.Equal(5, c.CurvePoints.Count);
		Near(V(0.375f, 2.25f), c.CurvePoints[1]);
		c.curveType = CT.CUBIC; c.UpdateCurve();
		Assert.Equal(3, c.CurvePoints.Count);
		// One cubic over all four points, sampled at t 0, 0.5 and 1: at 0.5, x = 0.375·3 + 0.125·3
		// = 1.5 and y = 0.375·3 + 0.375·3 = 2.25.
		Near(V(1.5f, 2.25f), c.CurvePoints[1]);
		c.curveType = CT.CATMULLROM; c.UpdateCurve();
		Assert.Equal(7, c.CurvePoints.Count);
		// Three Catmull-Rom spans of two steps give 7 points; point 3 is the middle of span
		// (0,3)–(3,3), where (−P0 + 9P1 + 9P2 − P3)/16 gives x = 24/16 = 1.5 and y = 54/16 =
		// 3.375.
		Near(V(1.5f, 3.375f), c.CurvePoints[3]);
		var v = c.curveMesh.vertices;
		Assert.Equal(28, v.Length);
		// 28 vertices are rings of 4 around the 7 points, each 0.5 from its point; k / 4 picks the
		// ring.
		for (int k = 0; k < v.Length; k++) Assert.Equal(0.5f, (v[k] - c.CurvePoints[k / 4]).magnitude, 3);
		c.meshDisplay = false; c.UpdateCurve();
		Assert.True(c.curveMesh == null);
		Near(V(1.5f, 3.375f), c.GetComponent<LineRenderer>().GetPosition(3));
	}

	[Fact]
	public void TaperTwistTubeAndSpiralShapeTheMesh()
	{
		var c = CurveObject.CreateCurve(V(0), V(1), V(2)); // 6 curve points along x, rings of 4
		c.taper = 1; c.twist = 60;
		c.UpdateCurve();
		var v = c.curveMesh.vertices;
		// Taper 1: the last ring, vertex 20 around V(2), is expected at 0.5 plus 0.25 for each of
		// five steps, 1.75.
		Assert.Equal(0.5f + 5 * 0.25f, (v[20] - V(2)).magnitude, 3);
		// The expected 50 degrees of twist is 60 × 5/6.
		Assert.Equal(50, Vector3.Angle(v[0], v[20] - V(2)), 1);
		c.tube = true; c.taper = 0; c.UpdateCurve();
		Assert.Equal(48, c.curveMesh.vertices.Length);
		Assert.Equal(0.25f, c.curveMesh.vertices[24].magnitude, 3);
		c.spiral = true; c.UpdateCurve();
		Assert.Equal(0.25f, c.GetCurveLerp(0, 1, 0).magnitude, 3);
	}

	[Fact]
	public void CapsCloseTheRibbonEnds()
	{
		var c = CurveObject.CreateCurve(V(0), V(1), V(2));
		c.createCollider = true;
		c.UpdateCurve();
		var ray = new Ray(V(-1), Vector3.right);
		// The ray starts 1 before the curve and runs along its axis, so its one hit at distance 1
		// is the cap at x 0; with cap off nothing is hit.
		Assert.Equal(1, Physics.RaycastAll(ray, 10).Single().distance, 3);
		c.cap = false; c.UpdateCurve();
		Assert.Empty(Physics.RaycastAll(ray, 10));
	}

	[Fact]
	public void SamplingAlongTheCurve()
	{
		var c = Line();
		// By index, t 0.25 is halfway through the first of two spans, 0 to 1.5, so 0.75; by length
		// it is a quarter of length 4, so 1.
		Near(V(0.75f), c.GetCurveLerp(0, 1, 0.25f));
		Near(V(1), c.GetCurveLengthDistributedLerp(0, 1, 0.25f));
		// Both step 0.25 forward from t 0.5: by length 3 − 2 = 1; by index the points at 0.75 and
		// 0.5 are 2.75 and 1.5, so 1.25.
		Near(V(1), c.GetDirection(0.5f, 0.25f));
		Near(V(1.25f), c.GetUnWeightedDirection(0.5f, 0.25f));
		// V(2,1) lies over x 2: by length 2/4 = 0.5; by index it is 0.2 into span 1.5–4, so (1 +
		// 0.2)/2 = 0.6.
		Assert.Equal(0.5f, c.PlaceOnCurve(V(2, 1), false), 2);
		Assert.Equal(0.6f, c.PlaceOnCurveStraightForward(V(2, 1)), 2);
		Assert.Equal(0, c.GetInsertIndexOnCurve(V(1, 1)));
		c.taper = 1;
		Assert.Equal(1f, c.GetSurfaceDistance(0.5f), 3);
	}

	[Fact]
	public void SamplingAtTheEnds()
	{
		var c = Line();
		Near(V(4), c.GetCurveLerp(0, 1, 1));
		// Just past t 1 index sampling gives zero, while length sampling clamps t 2 to the end and
		// t −1 to the start.
		Assert.Equal(Vector3.zero, c.GetCurveLerp(0, 1, 1.01f));
		Near(V(4), c.GetCurveLengthDistributedLerp(0, 1, 2));
		Near(V(0), c.GetCurveLengthDistributedLerp(0, 1, -1));
		// At t 0 the step is P(0.25) − P(0) = 0.75; at t 1 it reaches back, P(1) − P(0.75) = 4 −
		// 2.75 = 1.25; true measures by length, 3 − 2 = 1.
		Near(V(0.75f), c.GetUnWeightedDirection(0, 0.25f));
		Near(V(1.25f), c.GetUnWeightedDirection(1, 0.25f));
		Near(V(1), c.GetUnWeightedDirection(0.5f, 0.25f, true));
		Assert.Equal(2, c.GetInsertIndexOnCurve(V(5)));
		Assert.Equal(Vector3.zero, CurveObject.CreateCurve().GetCurveLerp(0, 1, 0.5f));
	}

	[Fact]
	public void ControlPointsAddInsertHideAndClear()
	{
		var c = CurveObject.CreateCurve();
		c.transform.position = V(1);
		var a = c.AddControlPoint(true);
		var b = c.AddControlPoint();
		Near(V(1), a.transform.position);
		Near(V(3), b.transform.position);
		var m = c.InsertControlPoint(0);
		Assert.Equal(new[] { a, m, b }, c.curveControlPoints);
		Assert.Equal("CurvePoint1", m.name);
		Assert.Equal("CurvePoint2", b.name);
		Near(V(1), m.transform.position);
		c.ToggleControlPointVisibility(false);
		Assert.False(a.renderer.enabled || m.renderer.enabled);
		c.Clear(false);
		Assert.Empty(c.curveControlPoints);
		// Clear(false) empties the list but leaves a alive; Clear() is expected to destroy the
		// point, so it equals null.
		Assert.True(a != null);
		c.CreatePoints(V(0), V(5));
		var kept = c.curveControlPoints[0];
		c.Clear();
		Assert.True(kept == null);
	}

	[Fact]
	public void InsertAtTheEndAppendsUnlessForced()
	{
		var c = CurveObject.CreateCurve(V(0), V(2), V(4));
		var added = c.InsertControlPoint(2);
		Assert.Same(added, c.curveControlPoints[3]);
		// Inserting at the last index appends instead, at x 6; the forced insert takes index 3 and
		// pushes the appended point to index 4, renamed.
		Near(V(6), added.transform.position);
		Assert.NotNull(added.collider);
		var forced = c.InsertControlPoint(3, true);
		Assert.Same(forced, c.curveControlPoints[3]);
		Near(V(4), forced.transform.position);
		Assert.Same(added, c.curveControlPoints[4]);
		Assert.Equal("CurvePoint4", added.name);
	}

	[Fact]
	public void SaveToFileAndLoadBack()
	{
		string dir = TempDir(), file = Path.Combine(dir, "c.txt");
		// Without truncation the trailing spaces and x would stay after the saved text and be read
		// back below.
		File.WriteAllText(file, new string(' ', 5000) + "x"); // a longer old file must be cut
		var c = CurveObject.CreateCurve(V(0), V(1, 2), V(3), V(4, 1));
		c.transform.position = V(0, 0, 5);
		c.curveType = CT.CUBIC; c.subdivisions = 3; c.radius = 0.7f; c.tube = true;
		c.UpdateCurve();
		c.SaveToFile(file);
		var json = JSONObject.Create(File.ReadAllText(file));
		Directory.Delete(dir, true);
		var d = CurveObject.CreateCurve(V(9));
		d.LoadCurve(json);
		Assert.Equal(4, d.curveControlPoints.Count);
		Near(V(1, 2), d.curveControlPoints[1].transform.position);
		Assert.Equal((CT.CUBIC, 3, 0.7f, true), (d.curveType, d.subdivisions, d.radius, d.tube));
		d.UpdateCurve();
		// Cubic at t 1/3 weights the points 8, 12, 6, 1 over 27: x = (12·1 + 6·3 + 4)/27 = 34/27,
		// y = (12·2 + 1)/27 = 25/27.
		Near(V(34f / 27, 25f / 27), d.CurvePoints[1]);
		Assert.Equal(d.CurvePoints, CurveObject.GetDataCurve(json));
	}

	[Fact]
	public void CatmullRomWithCapOffRoundTripsAndOptionsKeepPoints()
	{
		var c = CurveObject.CreateCurve(V(0), V(1, 2), V(3));
		c.curveType = CT.CATMULLROM; c.radius = 2; c.cap = false;
		c.UpdateCurve();
		var json = c.SaveCurve();
		var d = CurveObject.CreateCurve(V(7));
		d.curveType = CT.CUBIC; d.tube = d.spiral = true;
		d.LoadCurveOptions(json);
		// Only the options are taken, so d keeps its own single control point.
		Assert.Equal((CT.CATMULLROM, false, 2f, 1), (d.curveType, d.cap, d.radius, d.curveControlPoints.Count));
		Assert.False(d.tube || d.spiral);
		Assert.Equal(c.CurvePoints, CurveObject.GetDataCurve(json));
		Assert.Equal(c.CurvePoints, CurveObject.GetDataCurve(CT.CATMULLROM, 5, V(0), V(1, 2), V(3)));
	}

	[Fact]
	public void LoopedCurveSurvivesSaveAndLoad()
	{
		var c = CurveObject.CreateCurve(V(0), V(1, 2), V(3));
		c.loop = true; c.UpdateCurve();
		var d = CurveObject.CreateCurve();
		d.LoadCurve(c.SaveCurve());
		Assert.Equal(3, d.curveControlPoints.Count);
	}

	[Fact]
	public void CollectionManagesItsCurves()
	{
		var coll = new GameObject().AddComponent<CurveCollection>();
		var a = coll.CreateCurve();
		a.CreatePoints(V(0), V(1, 1), V(2));
		var cube = a.AddControlPoint(V(3), true);
		var b = coll.CreatePhysicsCurve();
		b.CreatePoints(V(0), V(0, 2));
		Assert.Equal(("Curve2", coll.transform), (b.name, b.transform.parent));
		for (int n = 5; n <= 7; n++) coll.CreateCurve().CreatePoints(Enumerable.Range(0, n).Select(k => V(k)).ToArray());
		coll.SetCurveSubdivision(2);
		coll.SetCollectionMeshDisplay(false);
		coll.SetCollectionUpdate(true);
		var bJson = b.SaveCurve();
		Assert.Equal(3, b.GetComponent<LineRenderer>().positionCount);
		coll.SetCPVis(false);
		coll.SetCPCVis(true);
		Assert.False(cube.renderer.enabled);
		Assert.True(b.DisplayControlPointConnections && b.updateCurve);
		string dir = TempDir();
		coll.SaveAllCurves(dir);
		File.WriteAllText(Path.Combine(dir, "x.meta"), "{}"); // not a curve file
		// The x.meta file is not loaded as a curve; loading replaces the old curves, so a is
		// destroyed.
		coll.LoadFromDirectory(dir);
		Directory.Delete(dir, true);
		Assert.True(a == null);
		Assert.Equal(new[] { "Curve1 4", "Curve2 2", "Curve3 5", "Curve4 6", "Curve5 7" }, coll.curveList.Select(c => c.name + " " + c.curveControlPoints.Count));
		coll.curveList.RemoveAt(0);
		coll.RenameToGeneric();
		Assert.Equal("Curve1", coll.curveList[0].name);
		coll.ClearCurves();
		Assert.Empty(coll.curveList);
		coll.LoadCurveCollection(JSONObject.Create("[" + bJson.Print() + "]"));
		Assert.Equal(2, coll.curveList.Single().curveControlPoints.Count);
	}

	[Fact]
	public void CollectionFollowerRunsAlongTheCurves()
	{
		var coll = new GameObject().AddComponent<CurveCollection>();
		coll.CreateCurve().CreatePoints(V(0), V(10));
		coll.CreateCurve().CreatePoints(V(0, 5), V(10, 5));
		coll.SetCollectionUpdate(true);
		// If each frame is 0.02 s, as the gravity sum below takes it, 250 frames reach 5 s and x
		// 5, 650 reach 13 s and x 3 on the second curve, and 1050 pass the 20 s end.
		Host.RunFrames(250); // 0 to 20 s over two curves: the first takes 0 to 10
		Near(V(Time.time), coll.follower.transform.position);
		Host.RunFrames(400);
		Near(V(Time.time - 10, 5), coll.follower.transform.position);
		Host.RunFrames(400);
		Assert.Equal(Vector3.zero, coll.follower.transform.position);
	}

	[Fact]
	public void PhysicsCurvePointsFallAndTheCurveFollows()
	{
		var p = PhysicsCurve.CreateCurve();
		p.CreatePoints(V(0), V(1), V(2));
		p.InsertControlPoint(0).transform.localPosition = V(0.5f, 1);
		p.InsertControlPoint(3);
		Host.RunFrames(10);
		// 55 = 1 + 2 + … + 10: velocity gains g·dt each step before moving the point, so ten steps
		// drop g·dt²·55 ≈ 0.216.
		float fall = -9.81f * 0.02f * 0.02f * 55; // ten frames of gravity
		Near(V(0.5f, 1 + fall), p.curveControlPoints[1].transform.position);
		Near(V(4, fall), p.curveControlPoints[4].transform.position);
		Near(V(4, fall), p.CurvePoints[^1]);
	}

	[Fact]
	public void PopulatorSpacesObjectsEvenly()
	{
		var c = Line();
		var pop = c.gameObject.AddComponent<CurvePopulator>();
		var o = new Transform[3];
		for (int i = 0; i < 3; i++) pop.AddObject(o[i] = new GameObject().transform);
		pop.objectPlacementOffset[0] = V(0, 1);
		c.UpdateCurve();
		Near(V(0, 1), o[0].position);
		Near(V(2), o[1].position);
		Near(V(4), o[2].position);
		pop.RemoveObject(o[1]);
		c.UpdateCurve();
		Near(V(2), o[1].position);
		Near(V(0, 1), o[0].position);
		pop.RemoveObject(o[2]);
		c.UpdateCurve();
		Near(V(0, 1), o[0].position); // a single object stands at the start
		pop.objectPlacement[0] = 0.5f;
		pop.SetObjectPlacementAsEven();
		Assert.Equal(0, pop.objectPlacement[0]);
	}

	[Fact]
	public void PopulatorPlacementOptions()
	{
		var c = Line();
		var pop = c.gameObject.AddComponent<CurvePopulator>();
		Transform a = new GameObject().transform, b = new GameObject().transform;
		pop.AddObject(a); pop.AddObject(b);
		pop.placeOnEnds = false; pop.lengthPlacement = false;
		c.UpdateCurve();
		// Without ends and by index, the two objects sit at t 1/3 and 2/3: 2/3 of 0–1.5 is 1, and
		// 1/3 of 1.5–4 is 1.5 + 2.5/3 = 7/3.
		Near(V(1), a.position);
		Near(V(7f / 3), b.position);
		pop.placeEvenly = false; pop.lengthPlacement = true; pop.objectPlacement[0] = 0.25f; pop.objectPlacement[1] = 0.5f;
		pop.aroundCurve = pop.onSurface = pop.orientObjects = true;
		pop.angleAroundCurve[1] = Mathf.PI / 2; pop.distanceFromCurve[1] = 1;
		c.UpdateCurve();
		Near(V(1.5f), a.position);
		// b at half the length is x 2, turned π/2 to z; 1.5 is the 0.5 ring radius plus
		// distanceFromCurve 1.
		Near(V(2, 0, 1.5f), b.position);
		Near(Vector3.right, a.forward);
		pop.updatePlacement = false; pop.objectPlacement[0] = 1;
		c.UpdateCurve();
		// With updatePlacement off the new share is ignored; back on, a moves by 3, from a quarter
		// to all of length 4.
		Near(V(1.5f), a.position);
		pop.updatePlacement = true;
		c.UpdateCurve();
		Near(V(4.5f), a.position);
	}
}
