// Stand-in for UnityEngine.Physics and RaycastHit: ray and sphere casts against the enabled
// BoxColliders and SphereColliders of active objects, in world space, filtered by layer mask.
// A box is taken as an oriented box (its Transform's rotation and scale); a sphere's radius is
// scaled by the largest axis of the Transform's lossy scale, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Nearest(Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, false), out hitInfo);
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return Cast(ray.origin, ray.direction, 0f, float.PositiveInfinity, DefaultRaycastLayers, false).ToArray();
		}

		// Colliders the sphere already overlaps at the start are not reported (as Unity's SphereCast).
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Nearest(Cast(origin, direction, radius, maxDistance, layerMask, false), out hitInfo);
		}

		// Fills results up to its length and returns the count. As Unity's cast-all queries, a collider
		// the sphere overlaps at the start is reported with distance 0, point zero and the normal
		// opposite to the sweep.
		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = Cast(origin, direction, radius, maxDistance, layerMask, true);
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
				results[i] = hits[i];
			return count;
		}

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			if (hits.Count == 0)
				return false;
			hitInfo = hits[0];
			for (int i = 1; i < hits.Count; i++)
				if (hits[i].m_Distance < hitInfo.m_Distance)
					hitInfo = hits[i];
			return true;
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool reportOverlaps)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0f)
				return hits;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (collider == null || !collider.enabled)
					continue;
				GameObject go = collider.gameObject;
				if (go == null || !go.activeInHierarchy)
					continue;
				if (((1 << go.layer) & layerMask) == 0)
					continue;
				RaycastHit hit;
				bool overlap;
				bool found;
				if (collider is BoxCollider)
					found = CastBox((BoxCollider)collider, origin, dir, radius, out hit, out overlap);
				else if (collider is SphereCollider)
					found = CastSphere((SphereCollider)collider, origin, dir, radius, out hit, out overlap);
				else
					continue;
				if (overlap)
				{
					if (!reportOverlaps)
						continue;
					hit = new RaycastHit();
					hit.m_Normal = -dir;
					found = true;
				}
				if (!found || hit.m_Distance > maxDistance)
					continue;
				hit.m_Collider = collider;
				hits.Add(hit);
			}
			return hits;
		}

		// A ray (or a sphere of radius r swept along it) against a sphere: a ray against the sphere grown by r.
		static bool CastSphere(SphereCollider sphere, Vector3 origin, Vector3 dir, float r, out RaycastHit hit, out bool overlap)
		{
			hit = new RaycastHit();
			overlap = false;
			float R = sphere.worldRadius;
			Vector3 c = sphere.transform.localToWorldMatrix.MultiplyPoint3x4(sphere.center);
			Vector3 oc = origin - c;
			float reach = R + r;
			float cc = oc.sqrMagnitude - reach * reach;
			if (cc < 0f)
			{
				overlap = true;
				return false;
			}
			float b = Vector3.Dot(oc, dir);
			float disc = b * b - cc;
			if (disc < 0f || b > 0f)
				return false;
			float dist = -b - (float)Math.Sqrt(disc);
			Vector3 at = origin + dir * dist;
			Vector3 n = (at - c).normalized;
			hit.m_Distance = dist;
			hit.m_Normal = n;
			hit.m_Point = c + n * R;
			return true;
		}

		// A ray (or a swept sphere) against an oriented box: the box grown by r has flat faces, edge
		// cylinders and corner spheres; the nearest of them is the hit.
		static bool CastBox(BoxCollider box, Vector3 origin, Vector3 dir, float r, out RaycastHit hit, out bool overlap)
		{
			hit = new RaycastHit();
			overlap = false;
			Matrix4x4 m = box.transform.localToWorldMatrix;
			Vector3 c = m.MultiplyPoint3x4(box.center);
			Vector3 size = box.size;
			Vector3[] axis = new Vector3[3];
			float[] h = new float[3];
			float[] o = new float[3];
			float[] d = new float[3];
			for (int i = 0; i < 3; i++)
			{
				Vector3 e = Vector3.zero;
				e[i] = 1f;
				Vector3 u = m.MultiplyVector(e);
				float len = u.magnitude;
				if (len < 1e-12f)
					return false;
				axis[i] = u / len;
				h[i] = Math.Abs(size[i]) * 0.5f * len;
				o[i] = Vector3.Dot(origin - c, axis[i]);
				d[i] = Vector3.Dot(dir, axis[i]);
			}

			// Already touching at the start?
			float inside = 0f;
			for (int i = 0; i < 3; i++)
			{
				float outside = Math.Abs(o[i]) - h[i];
				if (outside > 0f)
					inside += outside * outside;
			}
			bool within = Math.Abs(o[0]) < h[0] && Math.Abs(o[1]) < h[1] && Math.Abs(o[2]) < h[2];
			if (r > 0f ? inside < r * r : within)
			{
				overlap = true;
				return false;
			}

			float best = float.PositiveInfinity;
			// Faces.
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0f)
					continue;
				float s = d[i] < 0f ? 1f : -1f;
				float tt = (s * (h[i] + r) - o[i]) / d[i];
				if (tt < 0f || tt >= best)
					continue;
				int j = (i + 1) % 3, k = (i + 2) % 3;
				if (Math.Abs(o[j] + d[j] * tt) <= h[j] && Math.Abs(o[k] + d[k] * tt) <= h[k])
					best = tt;
			}
			if (r > 0f)
			{
				// Edges: cylinders along axis i through the corners of the other two axes.
				for (int i = 0; i < 3; i++)
				{
					int j = (i + 1) % 3, k = (i + 2) % 3;
					float a = d[j] * d[j] + d[k] * d[k];
					if (a < 1e-12f)
						continue;
					for (int sj = -1; sj <= 1; sj += 2)
						for (int sk = -1; sk <= 1; sk += 2)
						{
							float pj = o[j] - sj * h[j], pk = o[k] - sk * h[k];
							float bb = pj * d[j] + pk * d[k];
							float cc = pj * pj + pk * pk - r * r;
							float disc = bb * bb - a * cc;
							if (disc < 0f)
								continue;
							float tt = (-bb - (float)Math.Sqrt(disc)) / a;
							if (tt < 0f || tt >= best)
								continue;
							if (Math.Abs(o[i] + d[i] * tt) <= h[i])
								best = tt;
						}
				}
				// Corners.
				for (int sx = -1; sx <= 1; sx += 2)
					for (int sy = -1; sy <= 1; sy += 2)
						for (int sz = -1; sz <= 1; sz += 2)
						{
							float px = o[0] - sx * h[0], py = o[1] - sy * h[1], pz = o[2] - sz * h[2];
							float bb = px * d[0] + py * d[1] + pz * d[2];
							float cc = px * px + py * py + pz * pz - r * r;
							float disc = bb * bb - cc;
							if (disc < 0f)
								continue;
							float tt = -bb - (float)Math.Sqrt(disc);
							if (tt >= 0f && tt < best)
								best = tt;
						}
			}
			if (float.IsPositiveInfinity(best))
				return false;

			// The contact: the nearest box point to the sweep's position at the hit.
			float[] q = new float[3];
			float[] n = new float[3];
			for (int i = 0; i < 3; i++)
			{
				float p = o[i] + d[i] * best;
				q[i] = Math.Max(-h[i], Math.Min(h[i], p));
				n[i] = p - q[i];
			}
			Vector3 normal = axis[0] * n[0] + axis[1] * n[1] + axis[2] * n[2];
			if (normal.sqrMagnitude < 1e-12f)
			{
				// A plain ray on a face: the normal of the face the ray crossed.
				int face = 0;
				float most = -1f;
				for (int i = 0; i < 3; i++)
				{
					float rel = h[i] > 0f ? Math.Abs(q[i]) / h[i] : 1f;
					if (rel > most) { most = rel; face = i; }
				}
				normal = axis[face] * (q[face] >= 0f ? 1f : -1f);
			}
			hit.m_Distance = best;
			hit.m_Normal = normal.normalized;
			hit.m_Point = c + axis[0] * q[0] + axis[1] * q[1] + axis[2] * q[2];
			return true;
		}
	}
}
