// Stand-in for UnityEngine.Collider, BoxCollider and SphereCollider: the shapes the Physics stand-in
// casts against (in the collider's own space, placed by its Transform).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// The world-space axis-aligned box around the collider; empty when it is off or inactive (as Unity).
		public Bounds bounds
		{
			get
			{
				if (!m_Enabled || gameObject == null || !gameObject.activeInHierarchy)
					return new Bounds(Vector3.zero, Vector3.zero);
				return WorldBounds();
			}
		}

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds WorldBounds()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				b.Encapsulate(m.MultiplyPoint3x4(center + corner));
			}
			return b;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		// Unity scales the radius by the largest axis of the lossy scale.
		internal float worldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override Bounds WorldBounds()
		{
			float r = worldRadius;
			return new Bounds(transform.localToWorldMatrix.MultiplyPoint3x4(center), new Vector3(r, r, r) * 2f);
		}
	}
}
