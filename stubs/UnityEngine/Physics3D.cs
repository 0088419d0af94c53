// Stand-in for Unity's Rigidbody, SpringJoint and Collision: plain. Nothing is simulated; a Rigidbody holds
// the torque added to it, a joint holds nothing the game reads, and no collision is ever reported.
namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		Vector3 m_Torque;

		public void AddTorque(float x, float y, float z) { m_Torque += new Vector3(x, y, z); }
	}

	public sealed class SpringJoint : Component
	{
	}

	public class Collision
	{
	}
}
