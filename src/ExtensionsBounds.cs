using UnityEngine;

public static class ExtensionsBounds
{
	// The local bounds carried into world space by the transform: the world box around its
	// eight transformed corners (position, rotation and scale of every parent applied).
	public static Bounds Transformed(this Bounds bounds, Transform transform)
	{
		Vector3 __min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 __max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		Vector3 __c = bounds.center;
		Vector3 __e = bounds.extents;
		for (int i = 0; i < 8; ++i)
		{
			Vector3 __corner = new Vector3(
				__c.x + (((i & 1) == 0) ? -__e.x : __e.x),
				__c.y + (((i & 2) == 0) ? -__e.y : __e.y),
				__c.z + (((i & 4) == 0) ? -__e.z : __e.z));
			Vector3 __world = transform.TransformPoint(__corner);
			__min = new Vector3(Mathf.Min(__min.x, __world.x), Mathf.Min(__min.y, __world.y), Mathf.Min(__min.z, __world.z));
			__max = new Vector3(Mathf.Max(__max.x, __world.x), Mathf.Max(__max.y, __world.y), Mathf.Max(__max.z, __world.z));
		}
		return new Bounds((__min + __max) * 0.5f, __max - __min);
	}
}
