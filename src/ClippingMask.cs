using UnityEngine;

/// <summary>
/// Clips the renderers below it to a box: Apply writes the box (world space) and the edge softness
/// into their materials as _ClipRect and _ClipSoftness, which the clipping shaders read. It applies
/// itself every frame, so content that scrolls or is built later is clipped too.
/// </summary>
[AddComponentMenu("GameFramework HUD/ClippingMask")]
public class ClippingMask : MonoBehaviour
{
	public static class Utility
	{
		/// <summary>
		/// Hard edges for every mask (slow devices).
		/// </summary>
		public static bool disableSmooth;
	}

	[SerializeField] private Bounds m_Bounds = new Bounds(Vector3.zero, Vector3.one);
	[SerializeField] private float m_Smooth = 4.0f;

	/// <summary>
	/// The clipping box in world space.
	/// </summary>
	public Bounds bounds { get { return m_Bounds.Transformed(transform); } }

	void Start()
	{
		Apply();
	}

	void LateUpdate()
	{
		Apply();
	}

	public void Apply()
	{
		Bounds __bounds = bounds;
		Vector4 __rect = new Vector4(__bounds.min.x, __bounds.min.y, __bounds.max.x, __bounds.max.y);
		float __smooth = Utility.disableSmooth ? 0.0f : m_Smooth;

		Renderer[] __renderers = gameObject.GetComponentsInChildren<Renderer>();
		for (int __i = 0; __i < __renderers.Length; ++__i)
		{
			Material __material = __renderers[__i].material;
			if (__material != null)
			{
				__material.SetVector("_ClipRect", __rect);
				__material.SetFloat("_ClipSoftness", __smooth);
			}
		}
	}
}
