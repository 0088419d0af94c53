/*
 * Passes collision events on this object to an assignable callback, and exposes body and joint
 * references.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GameMain/PlayTrigger")]
public class PlayTrigger : MonoBehaviour
{
	public Rigidbody rigid;
	public SpringJoint spring;
	public UnityEngine.Events.UnityAction onCollisionEnter;

	private void OnCollisionEnter(Collision collision)
	{
		onCollisionEnter.SafeInvoke();
	}
}
