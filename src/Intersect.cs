using UnityEngine;

/// <summary>
/// 交差・反射
/// </summary>
public static class Intersect
{
	// The direction bounced off a surface of that normal (normalised here); the speed is kept.
	public static Vector3 Reflection(Vector3 direction, Vector3 normal)
	{
		Vector3 __n = normal.normalized;
		return direction - 2f * Vector3.Dot(direction, __n) * __n;
	}
}
