// Stand-in for the Unity engine: meshes, materials and renderers. Nothing is drawn; renderers
// only keep their state and report their bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];
		int[] triangleArray = new int[0];
		Vector2[] uvArray = new Vector2[0];
		Vector3[] normalArray = new Vector3[0];

		public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
		/// <summary>
		/// Unity rejects indices out of range of the vertices and recalculates the bounds when
		/// triangles are assigned; this setter only copies the array, so bounds change only through
		/// RecalculateBounds.
		/// </summary>
		public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = (int[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = (Vector2[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])normalArray.Clone(); } }
		public Bounds bounds { get; private set; }

		public void RecalculateBounds()
		{
			if (vertexArray.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertexArray[0], Vector3.zero);
			foreach (Vector3 v in vertexArray) b.Encapsulate(v);
			bounds = b;
		}

		// Each vertex gets the normalized sum of the face normals of its triangles.
		public void RecalculateNormals()
		{
			normalArray = new Vector3[vertexArray.Length];
			for (int i = 0; i + 2 < triangleArray.Length; i += 3)
			{
				int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
				Vector3 n = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
				normalArray[a] += n;
				normalArray[b] += n;
				normalArray[c] += n;
			}
			for (int i = 0; i < normalArray.Length; i++) normalArray[i] = normalArray[i].normalized;
		}

		// The world box around a local box's eight corners.
		internal static Bounds WorldBounds(Matrix4x4 m, Vector3 min, Vector3 max)
		{
			Bounds b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
			return b;
		}

		internal static Mesh UnitCube()
		{
			Mesh m = new Mesh();
			Vector3[] v = new Vector3[8];
			for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
			m.vertices = v;
			m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
			m.RecalculateNormals();
			m.RecalculateBounds();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Reading mesh in Unity gives the filter its own copy of a shared mesh; this stub returns
		/// the shared mesh itself and creates one only when none is set.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public abstract class Renderer : Component
	{
		public bool enabled = true;
		Material mat;
		/// <summary>
		/// Unity's material getter likewise gives the renderer its own copy of a shared material;
		/// here the same instance comes back.
		/// </summary>
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
		public abstract Bounds bounds { get; }
	}

	public class MeshRenderer : Renderer
	{
		// A text mesh's renderer measures the text; otherwise the mesh is put in world space.
		public override Bounds bounds
		{
			get
			{
				TextMesh text = GetComponent<TextMesh>();
				if (text != null) return text.Measure();
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null || filter.sharedMesh.vertices.Length == 0)
					return new Bounds(transform.position, Vector3.zero);
				return Mesh.WorldBounds(transform.localToWorldMatrix, filter.sharedMesh.bounds.min, filter.sharedMesh.bounds.max);
			}
		}
	}

	/// <summary>
	/// Text laid out from its upper left corner: each character is half a unit wide and each line
	/// one unit high, times characterSize and the object's scale.
	/// </summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public const float CharacterWidth = 0.5f, LineHeight = 1f;
		public string text = "";
		public float characterSize = 1;

		internal Bounds Measure()
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			Vector3 scale = transform.lossyScale;
			float w = longest * CharacterWidth * characterSize * scale.x;
			float h = (text ?? "").Length == 0 ? 0 : lines.Length * LineHeight * characterSize * scale.y;
			return new Bounds(transform.position + new Vector3(w / 2, -h / 2, 0), new Vector3(w, h, 0));
		}
	}

	public class LineRenderer : Renderer
	{
		readonly List<Vector3> points = new List<Vector3>();

		public int positionCount
		{
			get { return points.Count; }
			set
			{
				while (points.Count < value) points.Add(Vector3.zero);
				if (points.Count > value) points.RemoveRange(value, points.Count - value);
			}
		}

		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition(int index) { return points[index]; }

		public override Bounds bounds
		{
			get
			{
				if (points.Count == 0) return new Bounds(transform.position, Vector3.zero);
				Bounds b = new Bounds(points[0], Vector3.zero);
				foreach (Vector3 p in points) b.Encapsulate(p);
				return b;
			}
		}
	}
}
