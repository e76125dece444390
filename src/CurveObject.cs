/*
 * Builds a path from child GameObjects used as control points and renders it as a swept mesh or as
 * a line. UpdateCurve, called from Update while updateCurve is set, copies the points' world
 * positions and has Curves sample them into curvePoints. It then totals the length, optionally
 * offsets the samples into a spiral, and builds either a single-walled mesh (DrawMesh) or a
 * double-walled tube (DrawTube) around them; with mesh display off, the samples go to a
 * LineRenderer instead. The lerp, direction and placement helpers read curvePoints, spiralPoints
 * and totalDistance as the last UpdateCurve left them, so they describe the curve only after an
 * update. SaveCurve and LoadCurve round-trip the settings and points as JSON.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ExecuteInEditMode lets Update, and so UpdateCurve, run in the editor as well, which is why
/// components here are removed with DestroyImmediate.
/// </summary>
[ExecuteInEditMode]
public class CurveObject : MonoBehaviour 
{
	[HideInInspector]
	public int subdivisions = 5;

	public enum CURVETYPE {QUADRATIC, CUBIC, CATMULLROM};
	public CURVETYPE curveType;
	/// <summary>
	/// While set, every Update call rebuilds the samples and the mesh or line; clearing it freezes
	/// the last built result.
	/// </summary>
	public bool updateCurve;
	public bool loop;
	/// <summary>
	/// Order in this list is curve order, and UpdateCurve reads each entry's world position, so
	/// every entry must be a live GameObject.
	/// </summary>
	public List<GameObject> curveControlPoints = new List<GameObject>();

	private LineRenderer lineRenderer;
	/// <summary>
	/// World positions gathered by the last UpdateCurve, with the first point repeated at the end
	/// when loop is on; SaveCurve and OnDrawGizmos read this list rather than the GameObjects.
	/// </summary>
	protected List<Vector3> controlPointPositions = new List<Vector3>();
	/// <summary>
	/// Sampled curve from the last UpdateCurve, in world space; each update replaces it with a new
	/// list rather than refilling it.
	/// </summary>
	private List<Vector3> curvePoints = new List<Vector3>();
	/// <summary>
	/// The mesh last built, taken from the MeshFilter; UpdateCurve destroys it when meshDisplay is
	/// turned off.
	/// </summary>
	public Mesh curveMesh;
	public Material curveMat;
	public bool meshDisplay = true;
	public float edgeOffset;
	public float uOffset;
	public float vOffset;
	public float taper;
	public AnimationCurve taperCurve;
	public float twist;
	public bool reverseNormals;
	public bool spiral;
	public bool reverseSpiral;
	public float spiralOffset;
	public float spiralTaper;
	public float spiralTwist;

	public bool cap = true;
	public bool tube;
	/// <summary>
	/// Count of distinct vertices around each ring; rings store one more, repeating the first at
	/// 360 degrees, and ring angles and u steps are divided by this value.
	/// </summary>
	public int widthDivisions = 3;
	public float uSquish = 1;
	public float vSquish = 1;
	public float uRepeat = 0.5f;
	public float vRepeat = 0.5f;
	public float radius = 0.5f;
	public float spiralRadius = 0.25f;
	/// <summary>
	/// Read only by DrawTube, as the radius of the inner wall.
	/// </summary>
	public float innerRadius = 0.25f;
	/// <summary>
	/// Summed length of the last sampled path, measured over spiralPoints instead of curvePoints
	/// when spiral is on; GetCurveLengthDistributedLerp scales every request by it.
	/// </summary>
	private float totalDistance = 0;

	public delegate void CurveUpdateAdditions();
	/// <summary>
	/// Invoked at the end of each UpdateCurve, after the mesh or line has been rebuilt, so
	/// subscribers see the new curve data.
	/// </summary>
	public CurveUtilityDuplicates.EmptyVoid UpdateAdditions;

	/// <summary>
	/// Inspector fold-out and display flags; in this class only displayControlPointConnections is
	/// read, by OnDrawGizmos through its property.
	/// </summary>
	private bool showCurveOptions = false;
	private bool displayControlPoints = true;
	private bool displayControlPointConnections = false;
	private bool showMeshOptions = true;
	private bool showUVOptions = false;
	private bool showControlPointOptions = true;

	public bool createCollider = false;
	/// <summary>
	/// Mesh buffers kept between updates and reallocated only when the needed length changes, so
	/// repeated updates with the same settings reuse them.
	/// </summary>
	Vector3[] verts = new Vector3[0];
	Vector2[] uvs = new Vector2[0];
	int[] tris = new int[0];
	public bool smoothMeshAngles = true;
	/// <summary>
	/// Per-point frame vectors: only the first curvePoints.Count entries are used, as each ring's
	/// normal and tangent, though the arrays are sized to the vertex count.
	/// </summary>
	Vector3[] normals = new Vector3[0];
	Vector3[] tangents = new Vector3[0];
	Vector3[] spiralPoints = new Vector3[0];
	/// <summary>
	/// Carry the previous ring's normal into the next step of the frame transport in DrawMesh and
	/// DrawTube.
	/// </summary>
	Vector3 normal,lastNormal;
	public MeshFilter mf;
	MeshRenderer mr;
	public MeshCollider mCollider;
	public bool vertNMade;
	/// <summary>
	/// Scratch storage for the direction-sampling methods; each call overwrites them.
	/// </summary>
	Vector3 firstPoint, secondPoint, thirdPoint;

	public static CurveObject CreateCurve()
	{
		// The new object sits at the world origin and has no control points yet.
		return new GameObject().AddComponent<CurveObject>();
	}

	public static CurveObject CreateCurve(params Vector3[] points)
	{
		// Points become local offsets from the new object via AddControlPoint; nothing is sampled
		// until UpdateCurve runs.
		CurveObject newCurve = CreateCurve();
		newCurve.CreatePoints(points);
		return newCurve;
	}

	public List<Vector3> CurvePoints
		{
			get{
				// Returns the live list, not a copy; because UpdateCurve swaps in a new list each
				// time, a reference kept across updates stops tracking the curve.
				return curvePoints;
			}
		}
	
	public float TotalDistance
		{
			get{
				return totalDistance;
			}
		}

	public bool ShowCurveOptions
		{
			get{
				return showCurveOptions;
			}
			set{
				showCurveOptions = value;
			}
		}
		
	public bool DisplayControlPointConnections
		{
			get{
				return displayControlPointConnections;
			}
			set{
				displayControlPointConnections = value;
			}
		}

	public bool DisplayControlPoints
		{
			get{
				return displayControlPoints;
			}
			set{
				displayControlPoints = value;
			}
		}
	
	public bool ShowMeshOptions
		{
			get{
				return showMeshOptions;
			}
			set{
				showMeshOptions = value;
			}
		}

	public bool ShowUVOptions
		{
			get{
				return showUVOptions;
			}
			set{
				showUVOptions = value;
			}
		}

	public bool ShowControlPointOptions
		{
			get{
				return showControlPointOptions;
			}
			set{
				showControlPointOptions = value;
			}
		}

	public virtual void Update()
	{
		if(updateCurve)
			UpdateCurve();
	}

	public virtual void UpdateCurve()
	{
		// With no control points the list is left as it was, so the previous positions are sampled
		// again.
		if(curveControlPoints.Count > 0)
		{
			controlPointPositions.Clear();
			foreach(GameObject g in curveControlPoints)
			{
				controlPointPositions.Add(g.transform.position);
			}
		}

		// Repeating the first position at the end makes the sampled path return to its start.
		if(loop && curveControlPoints.Count >= 1)
		{
			controlPointPositions.Add(curveControlPoints[0].transform.position);
		}

		// The LineRenderer is found or added only while meshDisplay is off, and is destroyed once
		// mesh display is back on, so toggling meshDisplay swaps one output for the other.
		if(!meshDisplay)
		{
			if(lineRenderer == null)
			{
				lineRenderer = gameObject.GetComponent<LineRenderer>();
				if(lineRenderer == null)
					lineRenderer = gameObject.AddComponent<LineRenderer>();
			}
		} 
		else if(lineRenderer != null)
		{
			DestroyImmediate(lineRenderer);
			lineRenderer = null;
		}

		// Each case samples controlPointPositions into a fresh curvePoints list and passes it to
		// Curves.DrawCurve together with lineRenderer, which is null while the mesh is shown.
		switch(curveType)
		{
			case CURVETYPE.CUBIC:
				Curves.DrawCurve(lineRenderer, curvePoints = Curves.GetCubicCurve(subdivisions,controlPointPositions.ToArray()));
			break;
			case CURVETYPE.QUADRATIC:
				Curves.DrawCurve(lineRenderer, curvePoints = Curves.GetQuadraticCurve(subdivisions,controlPointPositions.ToArray()));
			break;
			case CURVETYPE.CATMULLROM:
				Curves.DrawCurve(lineRenderer, curvePoints = Curves.GetCatmullCurve(subdivisions,controlPointPositions.ToArray()));
			break;
		}

		// Straight-line sum of segment lengths, e.g. points (0,0,0), (3,4,0), (3,4,2) give 5 + 2 =
		// 7.
		totalDistance = 0;
		for( int i = 0; i < curvePoints.Count-1; i++)
		{
			totalDistance += Vector3.Distance(curvePoints[i],curvePoints[i+1]);
		}

		// The spiral offsets every sample, so the total is measured again over spiralPoints, and
		// the mesh is swept along them instead of the curve itself.
		if(spiral)
		{
			DrawSpiralMesh();
			totalDistance = 0;
			for( int i = 0; i < curvePoints.Count-1; i++)
			{
				totalDistance += Vector3.Distance(spiral?spiralPoints[i]:curvePoints[i],spiral?spiralPoints[i+1]:curvePoints[i+1]);
			}
		}

		if(meshDisplay)
		{
			if(taperCurve != null && taperCurve.keys.Length == 0)
				taperCurve = AnimationCurve.Linear(0,1,1,1); // give default value if no values are in curve
			// The builders get a list copy of spiralPoints, or curvePoints itself; they only read
			// from it.
			if(!tube)
				DrawMesh(spiral?new List<Vector3>(spiralPoints):curvePoints,twist,taper);
			else
				DrawTube(spiral?new List<Vector3>(spiralPoints):curvePoints,twist,taper);
		} else
		{
			// Only the mesh is destroyed here; the MeshFilter and MeshRenderer components stay on
			// the object.
			if(curveMesh != null)
				DestroyImmediate(curveMesh);
		}

		if(UpdateAdditions != null)
			UpdateAdditions();
	}
	
	/// <summary>
	/// Sweeps a ring of widthDivisions+1 vertices around each point of the given path and stitches
	/// consecutive rings into a closed surface, with optional end caps. The extra vertex in each
	/// ring repeats the first at 360 degrees, so u runs from uOffset to uOffset+uRepeat without
	/// wrapping. The path needs at least two points, since index Count-2 is used. Vertices are
	/// stored relative to transform.position only, so rotation or scale on this object is not
	/// removed from them.
	/// </summary>
	public void DrawMesh(List<Vector3> curvePoints, float twist, float taper)
	{
		// Example: 10 points with widthDivisions 3 give 40 vertices in rings of 4, ring i starting
		// at vertex 4i.
		int newVertsN = curvePoints.Count * (widthDivisions+1) * 1; 
		// Reserves six indices per vertex: the stitching loop writes six for every vertex except
		// those of the last ring, and the two caps add widthDivisions triangles each.
		int newTrisN = curvePoints.Count * (widthDivisions+1) * 2 * 3; // base mesh is 2
		if(cap)
			newTrisN += widthDivisions * 6; // add tris for front & back cap
		int k = 0, t = 0;
		if(verts.Length != newVertsN)
			verts = new Vector3[newVertsN];
		if(uvs.Length != newVertsN)
			uvs = new Vector2[newVertsN];
		if(normals.Length != newVertsN)
			normals = new Vector3[newVertsN];
		if(tangents.Length != newVertsN)
			tangents = new Vector3[newVertsN];
		if(tris.Length != newTrisN)
			tris = new int[newTrisN];
		
		// Angle step between ring vertices, e.g. 120 degrees for widthDivisions 3, so slots j =
		// 0..3 land at 0, 120, 240 and 360.
		float w = 360.0f/widthDivisions;
		// Each ring is twisted a bit more than the one before: twist 90 over 10 points gives 9
		// degrees per ring, reaching 81 at the last ring. taperAdd grows the radius linearly with
		// ring index.
		float twistAdd = twist/curvePoints.Count;
		float taperAdd = taper/(curvePoints.Count-2);
		// The seed normal is perpendicular to both world up and the first tangent, so it lies
		// along the axis of the first pass's rotation from up toward the tangent and is barely
		// turned by it.
		Vector3 lastTangent = Vector3.up;

		Vector3 tangent = GetDirection(curvePoints,0,1.0f/curvePoints.Count,smoothMeshAngles);
		normal = Vector3.Cross (tangent, Vector3.up);
		lastNormal = normals[0] = normal;
		tangents[0] = tangent;
		normals[curvePoints.Count-1] = normals[curvePoints.Count-2];
		tangents[curvePoints.Count-1] = tangents[curvePoints.Count-2];
		for(int i =0; i < curvePoints.Count; i++) 
		{
			Vector3 p = curvePoints[i] - transform.position;

			float taperMod = taperCurve!=null?taperCurve.Evaluate(i*(1.0f/(curvePoints.Count-1))):1;
			// Tangents are sampled by arc length at i/count with a half-step window, two-sided
			// when smoothMeshAngles is set and both sides fit inside 0..1.
			tangents[i] = tangent = GetDirection(curvePoints,(1.0f/curvePoints.Count)*i,(0.5f/curvePoints.Count),smoothMeshAngles);
			// Parallel transport: each normal is the previous normal turned about the tangents'
			// cross product by the angle between the previous and current tangent, so rings follow
			// bends without spinning about the path.
			Vector3 cross = Vector3.Cross(lastTangent,tangent);
			// Atan2 of the cross length and the dot gives the unsigned angle between the tangents
			// in radians, and stays stable when they are nearly parallel.
			float ang = Mathf.Atan2(cross.magnitude, Vector3.Dot(tangent, lastTangent));
			normal = Quaternion.AngleAxis(ang*Mathf.Rad2Deg, cross) * lastNormal;
			normals[i] = normal.normalized;
			// Makes the stored tangent unit length and the normal perpendicular to it, so the ring
			// is placed in the plane across the path.
			Vector3.OrthoNormalize(ref tangents[i],ref normals[i]);
			for (int j = 0; j <= widthDivisions; j++) 
			{
				// The ring vertex is the normal spun about the tangent by its slot angle plus
				// edgeOffset and the accumulated twist, then pushed out by taperCurve at
				// i/(count-1) times radius, plus taperAdd*i.
				Vector3 spot = Quaternion.AngleAxis(w*j + edgeOffset + (twistAdd*i), tangents[i]) * normals[i];
				verts[k] = p + spot.normalized*(taperMod*radius + taperAdd*i);
				// Both branches give the same u at j = 0; v steps by vRepeat/count per ring, e.g.
				// 0.05 for vRepeat 0.5 and 10 points.
				if(j == 0)
					uvs[k] = new Vector2(0+uOffset,i*(1.0f*vRepeat/curvePoints.Count)+vOffset);
				else
					uvs[k] = new Vector2(j*(1.0f*uRepeat/widthDivisions)+uOffset, i*(1.0f*vRepeat/curvePoints.Count)+vOffset);
				k++;
			}
			lastTangent = tangent;
			lastNormal = normal;
		}
		// Each vertex forms two triangles ahead of it: one with its ring neighbour and the vertex
		// in the same slot on the next ring, one with that vertex and the next ring's previous
		// slot. With rings of 4, vertex 5 uses 6 and 9, then 9 and 8.
		for(int vert = 0; vert < verts.Length-widthDivisions-1;vert++)
		{
			int n = vert, 
				n2 = vert+1,
				n3 = vert+widthDivisions,
				n4 = vert+widthDivisions+1;
			// reverseNormals swaps the winding order, which flips the facing that
			// RecalculateNormals derives.
			if(reverseNormals)
			{
				tris[t++] = n;
				tris[t++] = n3;
				tris[t++] = n4;
				tris[t++] = n;
				tris[t++] = n4;
				tris[t++] = n2;
			} else
			{
				tris[t++] = n2;
				tris[t++] = n4;
				tris[t++] = n;
				tris[t++] = n4;
				tris[t++] = n3;
				tris[t++] = n;
			}
		}
		if(cap)
			AddCaps(widthDivisions,ref t, ref verts, ref uvs,ref tris);
		if(mf == null)
			mf = gameObject.GetComponent<MeshFilter>();
		if(mf == null)
			mf = gameObject.AddComponent<MeshFilter>();
		// The filter's mesh is rewritten in place; vertices are assigned before triangles so the
		// new indices refer to vertices that already exist.
		curveMesh = mf.mesh;
		curveMesh.vertices = verts;
		curveMesh.triangles = tris;
		curveMesh.uv = uvs;
		if(mr == null)
			mr = gameObject.GetComponent<MeshRenderer>();
		if(mr == null)
			mr = gameObject.AddComponent<MeshRenderer>();
		// The collider shares the filter's mesh, and clearing sharedMesh before assigning it again
		// makes the collider rebuild from the updated vertices.
		if(createCollider)
		{
			if(mCollider == null)
			{
				mCollider = gameObject.GetComponent<MeshCollider>();
				if(mCollider == null)
				{
					mCollider = gameObject.AddComponent<MeshCollider>();
					mCollider.sharedMesh = mf.sharedMesh;
				}
			}
				mCollider.sharedMesh = null;
				mCollider.sharedMesh = mf.sharedMesh;
		}
		if(curveMat != null)
			mr.material = curveMat;
		// Normals come from RecalculateNormals, not from the normals array built above.
		curveMesh.RecalculateNormals();
		curveMesh.RecalculateBounds();
	}

	/// <summary>
	/// Builds a hollow tube: an outer wall at radius and an inner wall at innerRadius around the
	/// same per-point frames, stitched with opposite winding to each other, and with optional
	/// ring-shaped caps bridging the walls at both ends. Outer rings fill the first half of verts
	/// and inner rings the second half, so outer vertex v pairs with inner vertex v +
	/// verts.Length/2.
	/// </summary>
	public void DrawTube(List<Vector3> curvePoints, float twist, float taper)
	{
		// Example: 10 points with widthDivisions 3 give 80 vertices, outer 0-39 and inner 40-79.
		int newVertsN = curvePoints.Count * (widthDivisions+1) * 2; 
		int newTrisN = curvePoints.Count * (widthDivisions+1) * 2 * 6; // inner & outer wall is ver num * div num *2 * 6
		if(cap)
			newTrisN += widthDivisions * 12; // add tris for front & back cap
		int k = 0, t = 0;
		if(verts.Length != newVertsN)
			verts = new Vector3[newVertsN];
		if(uvs.Length != newVertsN)
			uvs = new Vector2[newVertsN];
		if(normals.Length != newVertsN)
			normals = new Vector3[newVertsN];
		if(tangents.Length != newVertsN)
			tangents = new Vector3[newVertsN];
		if(tris.Length != newTrisN)
			tris = new int[newTrisN];
		
		float w = 360.0f/widthDivisions;
		float twistAdd = twist/curvePoints.Count;
		float taperAdd = taper/(curvePoints.Count-2);
		Vector3 lastTangent = Vector3.up;

		Vector3 tangent = GetDirection(curvePoints,0,1.0f/curvePoints.Count,smoothMeshAngles);
		Vector3 nn = normal = Vector3.Cross (tangent, Vector3.up);
		lastNormal = normals[0] = normal;
		tangents[0] = tangent;
		normals[curvePoints.Count-1] = normals[curvePoints.Count-2];
		tangents[curvePoints.Count-1] = tangents[curvePoints.Count-2];
		for(int i =0; i < curvePoints.Count; i++) 
		{
			Vector3 p = curvePoints[i] - transform.position;

			float taperMod = taperCurve!=null?taperCurve.Evaluate(i*(1.0f/(curvePoints.Count-1))):1;
			tangents[i] = tangent = GetDirection(curvePoints,(1.0f/curvePoints.Count)*i,(0.5f/curvePoints.Count),smoothMeshAngles);
			Vector3 cross = Vector3.Cross(lastTangent,tangent);
			float ang = Mathf.Atan2(cross.magnitude, Vector3.Dot(tangent, lastTangent));
			normal = Quaternion.AngleAxis(ang*Mathf.Rad2Deg, cross) * lastNormal;
			normals[i] = normal.normalized;
			Vector3.OrthoNormalize(ref tangents[i],ref normals[i]);
			for (int j = 0; j <= widthDivisions; j++) 
			{
				Vector3 spot = Quaternion.AngleAxis(w*j + edgeOffset + (twistAdd*i), tangents[i]) * normals[i];
				verts[k] = p + spot.normalized*(taperMod*radius + taperAdd*i);
				if(j == 0)
					uvs[k] = new Vector2(0+uOffset,i*(1.0f*vRepeat/curvePoints.Count)+vOffset);
				else
					uvs[k] = new Vector2(j*(1.0f*uRepeat/widthDivisions)+uOffset, i*(1.0f*vRepeat/curvePoints.Count)+vOffset);
				k++;
			}
			lastTangent = tangent;
			lastNormal = normal;
		}
		// now, the inner wall
		lastTangent = Vector3.up;
		// The inner pass reuses the tangents and normals stored by the outer pass, so both walls
		// share one frame per point and only the radius differs.
		tangent = tangents[0];
		lastNormal = nn = normals[0];
		for(int i =0; i < curvePoints.Count; i++) 
		{
			Vector3 p = curvePoints[i] - transform.position;
			
			float taperMod = taperCurve!=null?taperCurve.Evaluate(i*(1.0f/(curvePoints.Count-1))):1;
			tangent = tangents[i];
			nn = normals[i];
			Vector3.OrthoNormalize(ref tangents[i],ref normals[i]);
			for (int j = 0; j <= widthDivisions; j++) 
			{
				Vector3 spot = Quaternion.AngleAxis(w*j + edgeOffset + (twistAdd*i), tangents[i]) * normals[i];
				// The taper curve scales innerRadius the way it scales radius, and the same linear
				// taperAdd is added to both walls.
				verts[k] = p + spot.normalized*(taperMod*innerRadius + taperAdd*i);
				if(j == 0)
					uvs[k] = new Vector2(0+uOffset,i*(1.0f*vRepeat/curvePoints.Count)+vOffset);
				else
					uvs[k] = new Vector2(j*(1.0f*uRepeat/widthDivisions)+uOffset, i*(1.0f*vRepeat/curvePoints.Count)+vOffset);
				k++;
			}
			lastTangent = tangent;
			lastNormal = nn;
		}
		// Wall 0 stitches the outer half and wall 1 the inner half, each stopping one ring before
		// the end of its half. The test reverseNormals == (wall<1) gives the two walls opposite
		// orders, with the outer wall matching DrawMesh.
		for(int wall = 0; wall < 2; wall++)
		{
			int start = wall<1?0:verts.Length/2;
			while(start < verts.Length/(wall<1?2:1)-widthDivisions-1)
			{
				int n = start, 
					n2 = start+1,
					n3 = start+widthDivisions,
					n4 = start+widthDivisions+1;
				if(reverseNormals == (wall<1))
				{
					tris[t++] = n;
					tris[t++] = n3;
					tris[t++] = n4;
					tris[t++] = n;
					tris[t++] = n4;
					tris[t++] = n2;
				} else
				{
					tris[t++] = n2;
					tris[t++] = n4;
					tris[t++] = n;
					tris[t++] = n4;
					tris[t++] = n3;
					tris[t++] = n;
				}
				start++;
			}
		}

		// Each cap is a strip of widthDivisions quads joining one ring's outer slots to the same
		// slots on the inner wall. The start cap uses ring 0; the end cap uses the last rings,
		// e.g. with 80 vertices and rings of 4, start 40..42 pairs outer 36..39 with inner 76..79.
		if(cap)
		{
			for(int wall = 0; wall < 2; wall++)
			{
				int start = wall<1?0:verts.Length/2;
				while(start < (wall<1?widthDivisions:(verts.Length/2)+widthDivisions))
				{
					int n1,n2,n3,n4;
					if(wall > 0)
					{
						n1 = start - widthDivisions - 1;
						n3 = start - widthDivisions;
						n2 = start + (verts.Length/2) - widthDivisions - 1;
						n4 = start + (verts.Length/2) - widthDivisions;
					} else
					{
						n1 = start;
						n3 = start+1;
						n2 = start + (verts.Length/2) + 0;
						n4 = start + (verts.Length/2) + 1;
					}

					// Winding again depends on the wall index, so the two caps get opposite
					// orders.
					if(reverseNormals == (wall<1))
					{
						tris[t++] = n1;
						tris[t++] = n3;
						tris[t++] = n4;
						tris[t++] = n1;
						tris[t++] = n4;
						tris[t++] = n2;
					} else
					{
						tris[t++] = n2;
						tris[t++] = n4;
						tris[t++] = n1;
						tris[t++] = n4;
						tris[t++] = n3;
						tris[t++] = n1;
					}
					start++;
				}
			}
		}
		if(mf == null)
			mf = gameObject.GetComponent<MeshFilter>();
		if(mf == null)
			mf = gameObject.AddComponent<MeshFilter>();
		curveMesh = mf.mesh;
		curveMesh.vertices = verts;
		curveMesh.triangles = tris;
		curveMesh.uv = uvs;
		if(createCollider)
		{
			if(mCollider == null)
			{
				mCollider = gameObject.GetComponent<MeshCollider>();
				if(mCollider == null)
				{
					mCollider = gameObject.AddComponent<MeshCollider>();
					mCollider.sharedMesh = mf.sharedMesh;
				}
			}
			mCollider.sharedMesh = null;
			mCollider.sharedMesh = mf.sharedMesh;
		}
		if(mr == null)
			mr = gameObject.GetComponent<MeshRenderer>();
		if(mr == null)
			mr = gameObject.AddComponent<MeshRenderer>();
		if(curveMat != null)
			mr.material = curveMat;
		curveMesh.RecalculateNormals();
		curveMesh.RecalculateBounds();
	}

	/// <summary>
	/// Closes both ends of the single-walled sweep. Ring 0 starts at vertex 0, and the last ring
	/// starts at verts.Length-nVertsPerRow-1 because rings hold nVertsPerRow+1 vertices, e.g. 36
	/// for 40 vertices and 3 divisions. The end cap is sewn with its winding flipped.
	/// </summary>
	public void AddCaps(int nVertsPerRow, ref int lastTriangleN, ref Vector3[] verts, ref Vector2[] uvs, ref int[] triangles)
	{
		SewVertsForCap(nVertsPerRow,0,ref lastTriangleN,ref triangles);
		SewVertsForCap(nVertsPerRow,verts.Length-nVertsPerRow-1,ref lastTriangleN,ref triangles,true);
	}

	/// <summary>
	/// Fills a ring that has no centre vertex with a zigzag of triangles, writing exactly nInRing
	/// triangles (3*nInRing indices) from startTri on and advancing startTri. a walks down from the
	/// far end of the ring through c, while b walks up from nStartVert through lastB, so the
	/// triangles alternate between the two sides.
	/// </summary>
	public void SewVertsForCap(int nInRing, int nStartVert, ref int startTri, ref int[] triangles, bool flipWinding = false)
	{
		int a = 0,b = 0,c = 0, lastB = 0;
		bool swap = true;
		for(int i = nStartVert; i < nStartVert+nInRing; i++)
		{
			// current equals nStartVert only on the first two passes, via i and then i-1, so both
			// take the starting a and b; after that a and b follow c and lastB from the pass
			// before.
			int current = swap?i:i-1;
			// For an odd count the first a is nStartVert+nInRing, one past the range, which in
			// DrawMesh's layout is the closing vertex at the same spot as nStartVert; for an even
			// count it is the last vertex in range.
			if(nInRing%2!=0)
			{
				a = current == nStartVert ? nStartVert+nInRing : c;
				b = current == nStartVert ? current : lastB;
				c = a > nStartVert ? a-1 : a;
				lastB = b+1;
			} else
			{
				a = current == nStartVert ? nStartVert+nInRing-1 : c;
				b = current == nStartVert ? current : lastB;
				c = a > nStartVert ? a-1 : a;
				lastB = b+1;
			}
			
			// The end cap passes flipWinding true so its winding is flipped against the start cap,
			// making both face outward.
			if(reverseNormals == flipWinding)
			{
				// The parity of the absolute index i picks the triangle shape, so the end cap's
				// pattern depends on whether its start index is even.
				if(i%2==0)
				{
					triangles[startTri++] = a;
					triangles[startTri++] = c;
					triangles[startTri++] = lastB;
				} else
				{
					triangles[startTri++] = a;
					triangles[startTri++] = lastB;
					triangles[startTri++] = b;
				}
			} else
			{
				if(i%2==0)
				{
					triangles[startTri++] = a;
					triangles[startTri++] = b;
					triangles[startTri++] = lastB;
				} else
				{
					triangles[startTri++] = lastB;
					triangles[startTri++] = c;
					triangles[startTri++] = a;
				}
			}
			swap = !swap;
		}
	}

	/// <summary>
	/// Computes a point circling each curve sample; no mesh is touched here. The point lies on a
	/// circle in the XZ plane of radius spiralRadius plus a linear taper, at angle spiralOffset
	/// plus spiralTwist/count per sample. It is turned so the circle's up axis matches the curve
	/// direction there, then added to the sample. Example: spiralTwist 720 over 36 samples advances
	/// 20 degrees per sample; reverseSpiral negates the angle.
	/// </summary>
	public void DrawSpiralMesh()
	{
		if(spiralPoints.Length != curvePoints.Count)
			spiralPoints = new Vector3[curvePoints.Count];
		float rot = spiralTwist/curvePoints.Count;
		// Taper is spread over count-2 steps, so the last sample gets a little more than
		// spiralTaper, e.g. 9/8 of it with 10 samples.
		float taperAdd = spiralTaper/(curvePoints.Count-2);

		for(int spot=0; spot<curvePoints.Count; spot++)
		{
			Vector3 p = curvePoints[spot];
			Vector3 pointDir = GetDirection(curvePoints,(1.0f/curvePoints.Count)*spot,1.0f/curvePoints.Count,smoothMeshAngles);
			float angAwayFromVert = Vector3.Angle(Vector3.up,pointDir);
			float splAng = rot * spot + spiralOffset;
			Vector3 sPoint = new Vector3(Mathf.Cos(splAng*(reverseSpiral?-1:1)*Mathf.Deg2Rad),0,Mathf.Sin(splAng*(reverseSpiral?-1:1)*Mathf.Deg2Rad))*(spiralRadius+taperAdd*spot);
			// Turns world up onto pointDir by the angle between them, about their cross product,
			// carrying the XZ circle into the plane across the curve.
			Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero,Quaternion.AngleAxis(angAwayFromVert,Vector3.Cross(Vector3.up,pointDir)),Vector3.one);
			sPoint = matrix.MultiplyPoint3x4(sPoint);
			spiralPoints[spot] = sPoint+p;
		}
	}

	/// <summary>
	/// Interpolates by sample index rather than distance, so time is spread evenly over samples
	/// however far apart they are. Example with 11 samples over 0..1: time 0.55 gives spot 5, chunk
	/// 0.1 and local fraction 0.5, the midpoint of samples 5 and 6. Times past timeEnd, or an empty
	/// path, give Vector3.zero; a time equal to timeEnd gives the last sample. Times are expected
	/// from timeStart on.
	/// </summary>
	public Vector3 GetCurveLerp(float timeStart, float timeEnd, float currentTime)
	{
		if(currentTime > timeEnd || (!spiral&&curvePoints.Count<=0)|| (spiral&&spiralPoints.Length<=0))
			return Vector3.zero;
		float lerpUnit = ((currentTime-timeStart)/(timeEnd-timeStart));
		int spot = Mathf.FloorToInt((spiral?spiralPoints.Length-1:curvePoints.Count-1)*(lerpUnit));
		int spot2 = (spiral&&spot>=spiralPoints.Length-1)||(!spiral&&spot>=curvePoints.Count-1)?spot:spot+1;
		float timeTot = timeEnd-timeStart;
		float timeChunk = timeTot/(spiral?(spiralPoints.Length-1):curvePoints.Count-1);
		float currover = spot * timeChunk+timeStart;
		// Mathf.Lerp clamps the local fraction to 0..1, so rounding at chunk edges cannot carry
		// the result past the next sample.
		float lerpUnitSmaller =  Mathf.Lerp(0,1,((currentTime-currover)/timeChunk));
		return Vector3.Lerp (spiral?spiralPoints[spot]:curvePoints[spot], spiral?spiralPoints[spot2]:curvePoints[spot2], lerpUnitSmaller);
	}

	/// <summary>
	/// Picks spiralPoints when spiral is on, matching the path that TotalDistance was measured on.
	/// </summary>
	public Vector3 GetCurveLengthDistributedLerp(float timeStart, float timeEnd, float currentTime)
	{
		return GetCurveLengthDistributedLerp(timeStart,timeEnd,currentTime,spiral?new List<Vector3>(spiralPoints):curvePoints);
	}

	/// <summary>
	/// Walks the segments until the running length reaches the requested share of TotalDistance,
	/// then interpolates within that segment. TotalDistance comes from the last UpdateCurve, so the
	/// list passed must be that same path for the result to land on it. Example: segment lengths 1
	/// and 3 (total 4) at time 0.5 want length 2, pass the first segment, and return one third of
	/// the way along the second.
	/// </summary>
	public Vector3 GetCurveLengthDistributedLerp(float timeStart, float timeEnd, float currentTime, List<Vector3> curvePoints)
	{
		if(curvePoints.Count == 0)
		{
			Debug.LogWarning("CurvePoints given was empty.");
			return Vector3.zero;
		}
		// A time at or past timeEnd returns the last point without walking the segments.
		if(currentTime >= timeEnd)
		{
			return curvePoints[curvePoints.Count-1];
		}
		float lengthWanted = (TotalDistance) * (currentTime-timeStart)/(timeEnd-timeStart);
		float currTotal = 0;
		float lengthDist = 0;
		for(int i=0; i<curvePoints.Count-1;i++)
		{
			lengthDist = Vector3.Distance(curvePoints[i],curvePoints[i+1]);
			if(currTotal+lengthDist >= lengthWanted)
			{
				return Vector3.Lerp(curvePoints[i],curvePoints[i+1],(lengthWanted-currTotal)/lengthDist);
			} else
				currTotal += lengthDist;
		}
		// Reached when the walk runs out of segments before the wanted length, e.g. with a
		// one-point list or a list shorter than TotalDistance.
		return Vector3.zero;
	}

	/// <summary>
	/// The result is a difference of two positions and is not normalized, so its length scales with
	/// sampleAmt.
	/// </summary>
	public Vector3 GetDirection(float percentToSampleAt, float sampleAmt = float.Epsilon, bool twoWaySample = false)
	{
		return GetDirection(spiral?new List<Vector3>(spiralPoints):curvePoints,percentToSampleAt,sampleAmt,twoWaySample);
	}

	/// <summary>
	/// Finite difference over arc-length positions on 0..1. At or before 0 it steps forward from
	/// the start, and at or past 1 it steps back to the end. A two-sided sample is used when asked
	/// for and both sides stay inside 0..1; otherwise the step is backward if a forward one would
	/// pass 1, else forward. Example: percent 0.5, sample 0.1, two-way averages p(0.5)-p(0.4) and
	/// p(0.6)-p(0.5), which equals (p(0.6)-p(0.4))/2.
	/// </summary>
	public Vector3 GetDirection(List<Vector3> curvePoints, float percentToSampleAt, float sampleAmt = float.Epsilon, bool twoWaySample = false)
	{
		if(percentToSampleAt <= 0)
		{
			firstPoint = GetCurveLengthDistributedLerp(0,1,0,curvePoints);
			secondPoint = GetCurveLengthDistributedLerp(0,1,0+sampleAmt,curvePoints);
			return (secondPoint-firstPoint);
		} else if (percentToSampleAt >= 1)
		{
			firstPoint = GetCurveLengthDistributedLerp(0,1,1-sampleAmt,curvePoints);
			secondPoint = GetCurveLengthDistributedLerp(0,1,1,curvePoints);
			return (secondPoint-firstPoint);
		}
		
		if(twoWaySample && percentToSampleAt-sampleAmt>0&&percentToSampleAt+sampleAmt<1)
		{
			firstPoint = GetCurveLengthDistributedLerp(0,1,percentToSampleAt-sampleAmt,curvePoints);
			secondPoint = GetCurveLengthDistributedLerp(0,1,percentToSampleAt,curvePoints);
			firstPoint = secondPoint-firstPoint;
			thirdPoint = GetCurveLengthDistributedLerp(0,1,percentToSampleAt+sampleAmt,curvePoints);
			secondPoint = thirdPoint-secondPoint;
			return (firstPoint+secondPoint)*0.5f;
		}
		else
		if(percentToSampleAt+sampleAmt>1)
		{
			firstPoint = GetCurveLengthDistributedLerp(0,1,percentToSampleAt-sampleAmt,curvePoints);
			secondPoint = GetCurveLengthDistributedLerp(0,1,percentToSampleAt,curvePoints);
			return (secondPoint-firstPoint);
		}
		else
		{
			firstPoint = GetCurveLengthDistributedLerp(0,1,percentToSampleAt,curvePoints);
			secondPoint = GetCurveLengthDistributedLerp(0,1,percentToSampleAt+sampleAmt,curvePoints);
			return (secondPoint-firstPoint);
		}
	}

	/// <summary>
	/// Same sampling scheme as GetDirection, but on GetCurveLerp's index-spaced positions of the
	/// current path, so the vector's length reflects sample spacing as well as sampleAmt.
	/// </summary>
	public Vector3 GetUnWeightedDirection(float percentToSampleAt, float sampleAmt = float.Epsilon, bool twoWaySample = false)
	{
		if(percentToSampleAt <= 0)
		{
			firstPoint = GetCurveLerp(0,1,0);
			secondPoint = GetCurveLerp(0,1,0+sampleAmt);
			return (secondPoint-firstPoint);
		} else if (percentToSampleAt >= 1)
		{
			firstPoint = GetCurveLerp(0,1,1-sampleAmt);
			secondPoint = GetCurveLerp(0,1,1);
			return (secondPoint-firstPoint);
		}
		
		if(twoWaySample && percentToSampleAt-sampleAmt>0&&percentToSampleAt+sampleAmt<1)
		{
			firstPoint = GetCurveLerp(0,1,percentToSampleAt-sampleAmt);
			secondPoint = GetCurveLerp(0,1,percentToSampleAt);
			firstPoint = secondPoint-firstPoint;
			thirdPoint = GetCurveLerp(0,1,percentToSampleAt+sampleAmt);
			secondPoint = thirdPoint-secondPoint;
			return (firstPoint+secondPoint)*0.5f;
		}
		else
		if(percentToSampleAt+sampleAmt>1)
		{
			firstPoint = GetCurveLerp(0,1,percentToSampleAt-sampleAmt);
			secondPoint = GetCurveLerp(0,1,percentToSampleAt);
			return (secondPoint-firstPoint);
		}
		else
		{
			firstPoint = GetCurveLerp(0,1,percentToSampleAt);
			secondPoint = GetCurveLerp(0,1,percentToSampleAt+sampleAmt);
			return (secondPoint-firstPoint);
		}
	}

	/// <summary>
	/// Searches the 0..1 arc-length parameter for the point nearest the given one, starting from
	/// 0.5. Each time the distance grows or the parameter leaves 0..1, the step is halved and the
	/// direction reversed; the search stops after eight reversals. Steps go 0.3, 0.15, 0.075 and so
	/// on, down to about 0.0012. The result is the last position stepped to, which can lie slightly
	/// outside 0..1.
	/// </summary>
	public float PlaceOnCurve(Vector3 point, bool useForSections)
	{
		float currLerp = 0.5f;
		float lastDist;
		float increment = 0.3f;
		float incInc = 0.3f;
		float dist = Vector3.Distance(GetCurveLengthDistributedLerp(0,1,currLerp),point);
		bool subtracting = false;
		int iterations = 8;
		// Heads toward whichever end is nearer the point, and seeds lastDist with the other end's
		// distance for the first comparison.
		if(Vector3.Distance(GetCurveLengthDistributedLerp(0,1,0),point)<Vector3.Distance(GetCurveLengthDistributedLerp(0,1,1),point))
		{
			subtracting = true;
		}
		
		lastDist = Vector3.Distance(GetCurveLengthDistributedLerp(0,1,subtracting?1:0),point);
		while(iterations > 0)
		{
			dist = Vector3.Distance(GetCurveLengthDistributedLerp(0,1,currLerp),point);
			if(dist > lastDist || currLerp > 1 || currLerp < 0)
			{
				incInc *= 0.5f;
				increment -= incInc;
				subtracting = !subtracting;
				iterations--;
			}
			currLerp += (subtracting?-1.0f:1.0f)*increment;
			lastDist = dist;
		}
		return currLerp;
	}

	/// <summary>
	/// Same halving search on the index-spaced GetCurveLerp positions, starting at 0.1 and stepping
	/// forward by 0.1 after a first comparison at 0; after eight reversals the steps are down to
	/// about 0.0004.
	/// </summary>
	public float PlaceOnCurveStraightForward(Vector3 point)
	{
		float currLerp = 0.1f;
		float lastDist = Vector3.Distance(GetCurveLerp(0,1,0),point);
		float dist;
		float increment = 0.1f;
		float incInc = 0.1f;
		bool subtracting = false;
		int iterations = 8;
		while(iterations > 0)
		{
			dist = Vector3.Distance(GetCurveLerp(0,1,currLerp),point);
			if(dist > lastDist || currLerp > 1 || currLerp < 0)
			{
				incInc *= 0.5f;
				increment -= incInc;
				subtracting = !subtracting;
				iterations--;
			}
			currLerp += (subtracting?-1.0f:1.0f)*increment;
			lastDist = dist;
		}
		return currLerp;
	}

	/// <summary>
	/// Finds the sample nearest the point, then picks the neighbouring sample on the closer side,
	/// and maps the lower index of that pair onto the control point list. Needs at least one
	/// sample.
	/// </summary>
	public int GetInsertIndexOnCurve(Vector3 point)
	{
		float dist = Vector3.Distance(curvePoints[0],point), nearestDistance;
		nearestDistance = dist;
		int nearestIndex = 0;
		for(int i = 0; i < curvePoints.Count; i++)
		{
			dist = Vector3.Distance(curvePoints[i],point);
			if(dist < nearestDistance)
			{
				nearestIndex = i;
				nearestDistance = dist;
			}
		}
		bool dirRight = false;
		// At either end, the missing neighbour is replaced by the end sample itself.
		int point1 = nearestIndex==0?0:nearestIndex-1, point2 = nearestIndex==curvePoints.Count-1?curvePoints.Count-1:nearestIndex+1;
		float distPoint1 = Vector3.Distance(curvePoints[point1],point), distPoint2 = Vector3.Distance(curvePoints[point2],point);
		if(distPoint1 < distPoint2)
		{
			dirRight = true;
		}
		int right = 0;
		if(dirRight)
			right = point1;
		else
			right = nearestIndex;
		// Maps a curve-point index range proportionally onto the control point index range, e.g.
		// index 25 of 0-50 with control points 0-6 gives 3.
		return Mathf.FloorToInt((float)right/(curvePoints.Count-1)*(curveControlPoints.Count-1));
	}

	/// <summary>
	/// Distance of the mesh surface from the curve at a 0..1 place. It uses DrawMesh's ring radius
	/// rule, but scales the linear taper by the place directly instead of by ring index over
	/// count-2.
	/// </summary>
	public float GetSurfaceDistance(float placeOnCurve)
	{
		return radius * (taperCurve!=null?taperCurve.Evaluate(placeOnCurve):1) + taper * placeOnCurve;
	}

	public GameObject AddControlPoint(bool makeCube = false)
	{
		// Puts the new point 2 units along world X from the last one, turned into an offset by
		// subtracting this object's position; with no points, the first goes at the object's own
		// origin.
		if(curveControlPoints.Count >= 1)
		{
			return AddControlPoint(curveControlPoints[curveControlPoints.Count-1].transform.position-transform.position+Vector3.right*2,makeCube);
		}
		return AddControlPoint(Vector3.zero,makeCube);
		
	}

	/// <summary>
	/// position is local to this object. The name uses the index the point will take, e.g.
	/// CurvePoint3 for the fourth point, and makeCube gives it a cube primitive instead of an empty
	/// object.
	/// </summary>
	public virtual GameObject AddControlPoint(Vector3 position, bool makeCube = false)
	{
		GameObject ob = null;
		int indexAt = curveControlPoints.Count;
		if(makeCube)
			ob = GameObject.CreatePrimitive(PrimitiveType.Cube);
		else
			ob = new GameObject();
		
		curveControlPoints.Add(ob);
		ob.name = "CurvePoint" + indexAt;
		ob.transform.parent = transform;
		ob.transform.localPosition = position;
		return ob;
	}

	public virtual GameObject InsertControlPoint(int idxBefore)
	{
		// Runs with forceInsert off, so an index at or past the last point appends a new point
		// instead.
		return InsertControlPoint(idxBefore, false);
	}

	/// <summary>
	/// Inserts a cube control point right after idxBefore, at that point's local position, and
	/// renames the points from there on. When idxBefore is the last index or beyond, it appends
	/// through AddControlPoint. forceInsert instead moves the insertion one place earlier: with 5
	/// points and idxBefore 4, the new point becomes index 4, ahead of the old last point.
	/// </summary>
	public virtual GameObject InsertControlPoint(int idxBefore, bool forceInsert)
	{
		if(idxBefore >= curveControlPoints.Count-1)
		{
			if(forceInsert)
			{
				idxBefore--;
			}
			else
			{
				Debug.Log("Should be adding instead " + idxBefore);
				return AddControlPoint(true);
			}
		}

		curveControlPoints[idxBefore+1].name = "CurvePoint" + (idxBefore+2);
		GameObject ob = null;
		curveControlPoints.Insert(idxBefore+1,ob = GameObject.CreatePrimitive(PrimitiveType.Cube));
		
		// Rewrites the names from idxBefore+1 onward, so every name after the insertion matches
		// its list index.
		for(int i = idxBefore+1; i < curveControlPoints.Count; i++)
		{
			curveControlPoints[i].name = ("CurvePoint" + i);
		}
		
		ob.transform.parent = transform;
		ob.transform.localPosition = curveControlPoints[idxBefore].transform.localPosition;
		return ob;
	}

	public virtual void CreatePoints(params Vector3[] points)
	{
		// Each position is a local offset from this object.
		for(int i=0; i < points.Length; i++)
		{
			AddControlPoint(points[i]);
		}
	}

	public void Clear(bool destructive = true)
	{
		// destructive destroys the point GameObjects with DestroyImmediate; otherwise only the
		// references are dropped and the objects stay in the scene as children.
		if(curveControlPoints.Count>0)
		{
			if(destructive)
			{
				for(int i=0; i < curveControlPoints.Count; i++)
				{
					DestroyImmediate(curveControlPoints[i]);
				}
			}
			curveControlPoints.Clear();
		}
	}

	public void ToggleControlPointVisibility(bool visible)
	{
		// Acts on every direct child that has a renderer, whether or not it is listed as a control
		// point.
		foreach(Transform t in transform)
		{
			if(t.gameObject && t.gameObject.renderer)
			{
				t.gameObject.renderer.enabled = visible;
			}
		}
	}
	
	/// <summary>
	/// Writes settings under setup and positions under points. The spiral settings are written only
	/// when spiral is on, and points is left out when there are none. meshDisplay, createCollider,
	/// smoothMeshAngles and the material are not written, so a load leaves them as they are.
	/// </summary>
	public virtual JSONObject SaveCurve()
	{
		JSONObject returnJSON = JSONObject.Create(), setupJSON = JSONObject.Create();
		setupJSON.AddField("subdivisions",this.subdivisions);
		setupJSON.AddField("curveType",this.curveType.ToString());
		setupJSON.AddField("loop",this.loop);
		setupJSON.AddField("tube",tube);
		setupJSON.AddField("innerRadius",this.innerRadius);
		setupJSON.AddField("cap",cap);
		setupJSON.AddField("reverseNormals",this.reverseNormals);
		setupJSON.AddField("taper",this.taper);
		setupJSON.AddField("taperCurve",JSONTemplates.FromAnimationCurve(this.taperCurve));
		setupJSON.AddField("twist",this.twist);
		setupJSON.AddField("radius",this.radius);
		setupJSON.AddField("widthDivisions",this.widthDivisions);
		setupJSON.AddField("edgeOffset",this.edgeOffset);
		setupJSON.AddField("uSquish",this.uSquish);
		setupJSON.AddField("vSquish",this.vSquish);
		setupJSON.AddField("uRepeat",this.uRepeat);
		setupJSON.AddField("vRepeat",this.vRepeat);
		setupJSON.AddField("uOffset",this.uOffset);
		setupJSON.AddField("vOffset",this.vOffset);
		setupJSON.AddField("spiral",spiral);
		if(spiral)
		{
			setupJSON.AddField("spiralOffset",spiralOffset);
			setupJSON.AddField("spiralRadius",spiralRadius);
			setupJSON.AddField("reverseSpiral",reverseSpiral);
			setupJSON.AddField("spiralTaper",spiralTaper);
			setupJSON.AddField("spiralTwist",spiralTwist);
		}
		returnJSON.AddField("setup",setupJSON);

		JSONObject pointJSON = JSONObject.Create();
		// Saves positions from the last UpdateCurve, relative to the object, less the first point
		// that it repeats when loop is on, since loading repeats it again.
		for(int i = 0; i < controlPointPositions.Count - (loop ? 1 : 0); i++)
		{
			pointJSON.Add(JSONTemplates.FromVector3(controlPointPositions[i] - transform.position));
		}
		if(pointJSON.list != null && pointJSON.list.Count > 0)
			returnJSON.AddField("points",pointJSON);

		return returnJSON;
	}

	/// <summary>
	/// Overwrites an existing file in place, then sets its length to the new data, which cuts off
	/// leftover bytes from a longer old file. GetBytes writes no byte order mark, even though the
	/// encoding is built with one enabled.
	/// </summary>
	public virtual void SaveToFile(string saveLocation)
	{
		System.IO.FileStream fs;
		if(!System.IO.File.Exists(saveLocation))
		{
			fs = System.IO.File.Create(saveLocation);
		} else
		{
			fs = System.IO.File.OpenWrite(saveLocation);
		}
		byte[] dataToWrite = (new System.Text.UTF8Encoding(true)).GetBytes(SaveCurve().Print(false));
		Debug.Log("saving " + saveLocation);
		fs.Write(dataToWrite,0,dataToWrite.Length);
		fs.SetLength(dataToWrite.Length);
		fs.Close();
	}

	public virtual void LoadCurveOptions(JSONObject curveJSON)
	{
		// Applies only the setup values; points are neither cleared nor loaded.
		LoadCurve(curveJSON, false, false);
	}

	/// <summary>
	/// Every setup key is optional, and a missing key leaves its field unchanged; an unrecognised
	/// curveType string also leaves curveType unchanged. Clearing first destroys the current point
	/// objects. Loaded points are added as local offsets, matching how SaveCurve wrote them
	/// relative to the saved object's position. Numeric counts are truncated to int.
	/// </summary>
	public virtual void LoadCurve(JSONObject curveJSON, bool clearPointsFirst = true, bool loadPointsFromSave = true)
	{
		if(clearPointsFirst)
			Clear();
		if(curveJSON.HasField("setup"))
		{
			JSONObject setupJSON = curveJSON.GetField("setup");
			if(setupJSON.HasField("subdivisions"))
				this.subdivisions = (int)setupJSON.GetField("subdivisions").n;
			if(setupJSON.HasField("reverseNormals"))
				reverseNormals = setupJSON.GetField("reverseNormals").b;
			if(setupJSON.HasField("cap"))
				cap = setupJSON.GetField("cap").b;
			if(setupJSON.HasField("curveType"))
			{
				if(setupJSON.GetField("curveType").str == CURVETYPE.CUBIC.ToString())
					this.curveType = CURVETYPE.CUBIC;
				else if(setupJSON.GetField("curveType").str == CURVETYPE.QUADRATIC.ToString())
					this.curveType = CURVETYPE.QUADRATIC;
				else if(setupJSON.GetField("curveType").str == CURVETYPE.CATMULLROM.ToString())
					this.curveType = CURVETYPE.CATMULLROM;
			}
			if(setupJSON.HasField("tube"))
				tube = setupJSON.GetField("tube").b;
			if(setupJSON.HasField("innerRadius"))
				innerRadius = setupJSON.GetField("innerRadius").n;
			if(setupJSON.HasField("loop"))
				this.loop = setupJSON.GetField("loop").b;
			if(setupJSON.HasField("taperCurve"))
				this.taperCurve = JSONTemplates.ToAnimationCurve(setupJSON.GetField("taperCurve"));
			if(setupJSON.HasField("taper"))
				this.taper = setupJSON.GetField("taper").n;
			if(setupJSON.HasField("twist"))
				this.twist = setupJSON.GetField("twist").n;
			if(setupJSON.HasField("radius"))
				this.radius = setupJSON.GetField("radius").n;
			if(setupJSON.HasField("widthDivisions"))
				this.widthDivisions = (int)setupJSON.GetField("widthDivisions").n;
			if(setupJSON.HasField("edgeOffset"))
				this.edgeOffset = setupJSON.GetField("edgeOffset").n;
			if(setupJSON.HasField("uSquish"))
				this.uSquish = setupJSON.GetField("uSquish").n;
			if(setupJSON.HasField("vSquish"))
				this.vSquish = setupJSON.GetField("vSquish").n;
			if(setupJSON.HasField("uRepeat"))
				this.uRepeat = setupJSON.GetField("uRepeat").n;
			if(setupJSON.HasField("vRepeat"))
				this.vRepeat = setupJSON.GetField("vRepeat").n;
			if(setupJSON.HasField("uOffset"))
				this.uOffset = setupJSON.GetField("uOffset").n;
			if(setupJSON.HasField("vOffset"))
				this.vOffset = setupJSON.GetField("vOffset").n;
			if(setupJSON.HasField("spiral"))
				spiral = setupJSON.GetField("spiral").b;
			if(setupJSON.HasField("spiralOffset"))
				spiralOffset = setupJSON.GetField("spiralOffset").n;
			if(setupJSON.HasField("spiralRadius"))
				spiralRadius = setupJSON.GetField("spiralRadius").n;
			if(setupJSON.HasField("reverseSpiral"))
				reverseSpiral = setupJSON.GetField("reverseSpiral").b;
			if(setupJSON.HasField("spiralTaper"))
				spiralTaper = setupJSON.GetField("spiralTaper").n;
			if(setupJSON.HasField("spiralTwist"))
				spiralTwist = setupJSON.GetField("spiralTwist").n;
		}

		if(loadPointsFromSave && curveJSON.HasField("points") && curveJSON.GetField("points").list != null)
		{
			List<JSONObject> pointsList = curveJSON.GetField("points").list;
			for(int i = 0; i < pointsList.Count; i++)
			{
				AddControlPoint(JSONTemplates.ToVector3(pointsList[i]));
			}
		}
	}

	/// <summary>
	/// Rebuilds a sampled curve from saved JSON without any scene object. Unlike LoadCurve, a
	/// missing or unknown curveType falls back to QUADRATIC, and subdivisions default to 0. Points
	/// stay in the saved coordinates, relative to the saved object's position, and loop appends the
	/// first point again, as UpdateCurve does.
	/// </summary>
	public static List<Vector3> GetDataCurve(JSONObject curveJSON)
	{
		int subdivisions = 0;
		CURVETYPE cType = CURVETYPE.QUADRATIC;
		bool loop = false;

		if(curveJSON.HasField("setup"))
		{
			JSONObject setupJSON = curveJSON.GetField("setup");
			if(setupJSON.HasField("subdivisions"))
				subdivisions = (int)setupJSON.GetField("subdivisions").n;
			if(setupJSON.HasField("curveType"))
			{
				if(setupJSON.GetField("curveType").str == CURVETYPE.CUBIC.ToString())
					cType = CURVETYPE.CUBIC;
				else if(setupJSON.GetField("curveType").str == CURVETYPE.CATMULLROM.ToString())
					cType = CURVETYPE.CATMULLROM;
				else
					cType = CURVETYPE.QUADRATIC;
			}
			if(setupJSON.HasField("loop"))
				loop = setupJSON.GetField("loop").b;
		}
		List<Vector3> curvePoints = new List<Vector3>();
		if(curveJSON.HasField("points"))
		{
			for(int i = 0; i < curveJSON.GetField("points").list.Count; i++)
			{
				curvePoints.Add(JSONTemplates.ToVector3(curveJSON.GetField("points").list[i]));
			}
			if(loop)
				curvePoints.Add(JSONTemplates.ToVector3(curveJSON.GetField("points").list[0]));
		}

		// The quadratic sampler takes a List, while the other two take arrays.
		if(cType == CURVETYPE.CUBIC)
			return Curves.GetCubicCurve(subdivisions, curvePoints.ToArray());
		else if(cType == CURVETYPE.CATMULLROM)
			return Curves.GetCatmullCurve(subdivisions, curvePoints.ToArray());
		else
			return Curves.GetQuadraticCurve(subdivisions, curvePoints);
	}

	public static List<Vector3> GetDataCurve(CURVETYPE type, int nsubdivisions, params Vector3[] points)
	{
		// Any type other than CUBIC or CATMULLROM is sampled as quadratic.
		if(type == CURVETYPE.CUBIC)
			return Curves.GetCubicCurve(nsubdivisions, points);
		else if(type == CURVETYPE.CATMULLROM)
			return Curves.GetCatmullCurve(nsubdivisions, points);
		else
			return Curves.GetQuadraticCurve(nsubdivisions, new List<Vector3>(points));
	}
	/// <summary>
	/// Draws nothing unless DisplayControlPointConnections is on. For QUADRATIC it joins
	/// consecutive control points in blue, plus a closing line when loop is set. For the other
	/// types it walks the positions from the last UpdateCurve in groups of three. Each group's
	/// first point joins the previous group's first in red, the first joins the second and the
	/// third joins the next group's first in blue, and the second joins the third in green.
	/// </summary>
	void OnDrawGizmos()
	{
		if(DisplayControlPointConnections)
		{
			if(curveType == CURVETYPE.QUADRATIC)
			{
				for(int i=0; i < curveControlPoints.Count-1; i++)
				{
					Gizmos.color = Color.blue;
					// localPosition plus this object's position equals the world position only
					// when this object has no rotation or scale.
					Gizmos.DrawLine(curveControlPoints[i].transform.localPosition+transform.position,curveControlPoints[i+1].transform.localPosition+transform.position);
				}
				
				//Display the curve line between the points if loop is true
				if(loop)
				{
					Gizmos.DrawLine(curveControlPoints[0].transform.localPosition+transform.position,curveControlPoints[curveControlPoints.Count-1].transform.localPosition+transform.position);
				}
			} else
			{
				for(int i= 0; i < controlPointPositions.Count; i+=3)
				{
					if(i>0)
					{
						Gizmos.color=Color.red;
						Gizmos.DrawLine(controlPointPositions[i-3],controlPointPositions[i]);
					}
					if(i<(controlPointPositions.Count-1))
					{
						Gizmos.color=Color.blue;
						Gizmos.DrawLine(controlPointPositions[i],controlPointPositions[i+1]);
					}
					if(i<(controlPointPositions.Count-2))
					{
						Gizmos.color=Color.green;
						Gizmos.DrawLine(controlPointPositions[i+1],controlPointPositions[i+2]);
					}
					if(i<(controlPointPositions.Count-3))
					{
						Gizmos.color=Color.blue;
						Gizmos.DrawLine(controlPointPositions[i+2],controlPointPositions[i+3]);
					}
					// With loop on, any group start within four positions of the end also gets a
					// red line back to position 0.
					if(loop && i >= (controlPointPositions.Count-4))
					{
						Gizmos.color=Color.red;
						Gizmos.DrawLine(controlPointPositions[0],controlPointPositions[i]);
					}
				}
			}
		}
	}

	public override string ToString()
	{
		return name;
	}
}
