using UnityEngine;

/// <summary>
/// A hint balloon: shown when activated, it hides itself after BaloonParameter.lifetime seconds.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Baloon Item")]
public class BaloonItem : MonoBehaviour
{
	float m_Lifetime;

	/// <summary>
	/// true shows the balloon (again) for a full lifetime, false hides it at once.
	/// </summary>
	public bool activate
	{
		set
		{
			m_Lifetime = value ? BaloonParameter.lifetime : 0.0f;
			gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Hidden until the first activation.
	/// </summary>
	public void Ready()
	{
		activate = false;
	}

	void Update()
	{
		m_Lifetime -= TimeService.deltaTime;
		if (m_Lifetime <= 0.0f) {
			gameObject.SetActive(false);
		}
	}
}
