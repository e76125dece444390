// Stand-in for the Unity engine: colliders, rigidbodies, raycasts and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public abstract Bounds bounds { get; }

		// Distance along the ray to the first surface in front of its origin, or -1.
		internal abstract float Raycast(Ray ray);

		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return Mesh.WorldBounds(transform.localToWorldMatrix, center - size * 0.5f, center + size * 0.5f); } }

		internal override float Raycast(Ray ray)
		{
			// Slab test in the box's own space; the ray parameter is the same in both spaces.
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return -1;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			// A ray that starts inside the box does not hit it, as in the engine.
			return near <= far && near >= 0 ? near : -1;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null || sharedMesh.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Bounds local = sharedMesh.bounds;
				return Mesh.WorldBounds(transform.localToWorldMatrix, local.min, local.max);
			}
		}

		internal override float Raycast(Ray ray)
		{
			// Unity's raycasts skip the back faces of a mesh collider unless queriesHitBackfaces
			// is set.
			if (sharedMesh == null) return -1;
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3[] v = sharedMesh.vertices;
			int[] t = sharedMesh.triangles;
			float best = -1;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				float d = RayTriangle(ray, m.MultiplyPoint3x4(v[t[i]]), m.MultiplyPoint3x4(v[t[i + 1]]), m.MultiplyPoint3x4(v[t[i + 2]]));
				if (d >= 0 && (best < 0 || d < best)) best = d;
			}
			return best;
		}

		// Möller–Trumbore, both faces.
		static float RayTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1e-12f) return -1;
			Vector3 s = ray.origin - a;
			float u = Vector3.Dot(s, p) / det;
			if (u < 0 || u > 1) return -1;
			Vector3 q = Vector3.Cross(s, e1);
			float w = Vector3.Dot(ray.direction, q) / det;
			if (w < 0 || u + w > 1) return -1;
			float dist = Vector3.Dot(e2, q) / det;
			return dist >= 0 ? dist : -1;
		}
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool freezeRotation;
		public Vector3 velocity;
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		const int IgnoreRaycastLayer = 2;
		static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		// Without a mask the Ignore Raycast layer is left out, as in the engine.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			return RaycastAll(ray, maxDistance, ~(1 << IgnoreRaycastLayer));
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in AllColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d = c.Raycast(ray);
				if (d >= 0 && d <= maxDistance)
					hits.Add(new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c });
			}
			return hits.ToArray();
		}

		static List<Collider> AllColliders()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in Host.objects.ToArray())
				foreach (Collider c in go.GetComponents<Collider>())
					if (c.Live) all.Add(c);
			return all;
		}

		// Moves falling bodies, then sends OnCollisionEnter to both objects once when a body's
		// collider starts to overlap another collider.
		internal static void Simulate(float dt)
		{
			List<Collider> all = AllColliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (GameObject go in Host.objects.ToArray())
			{
				Rigidbody body = go.GetComponent<Rigidbody>();
				if (body == null || !go.activeInHierarchy) continue;
				// Only bodies using gravity move, so velocity set on a body with useGravity off
				// has no effect, whereas Unity still moves such a body by its velocity.
				if (body.useGravity)
				{
					body.velocity += gravity * dt;
					go.transform.position += body.velocity * dt;
				}
				foreach (Collider mine in go.GetComponents<Collider>())
				{
					if (!mine.Live) continue;
					Bounds mineBounds = mine.bounds;
					foreach (Collider other in all)
					{
						// Contact is tested on world bounding boxes rather than the shapes
						// themselves, bodies are never pushed apart, and only OnCollisionEnter is
						// sent, never OnCollisionStay or OnCollisionExit as Unity does.
						if (other.gameObject == go || !mineBounds.Intersects(other.bounds)) continue;
						var pair = mine.GetHashCode() < other.GetHashCode() ? (mine, other) : (other, mine);
						if (!now.Add(pair) || contacts.Contains(pair)) continue;
						Host.SendMessage(go, "OnCollisionEnter", new Collision { collider = other });
						Host.SendMessage(other.gameObject, "OnCollisionEnter", new Collision { collider = mine });
					}
				}
			}
			contacts.Clear();
			contacts.UnionWith(now);
		}
	}
}
