// Stand-in for UnityEngine.Physics2D, RaycastHit2D and Collider2D: plain. No 2D colliders exist in
// this stand-in, so a 2D cast hits nothing (a hit with no collider, or an empty list).
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get { return null; } }
		public float distance { get { return 0f; } }
		public Vector2 point { get { return Vector2.zero; } }
		public Vector2 normal { get { return Vector2.zero; } }
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return new RaycastHit2D[0]; }
	}
}
