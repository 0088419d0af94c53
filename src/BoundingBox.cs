using UnityEngine;

/// <summary>
/// A box set in this object's local space, reported in world space (HUDContext uses it as fixed
/// bounds).
/// </summary>
[AddComponentMenu("GameFramework HUD/BoundingBox")]
public class BoundingBox : MonoBehaviour, IBounds
{
	[SerializeField] private Bounds m_Bounds = new Bounds(Vector3.zero, Vector3.one);

	public Bounds bounds { get { return m_Bounds.Transformed(transform); } }
}
