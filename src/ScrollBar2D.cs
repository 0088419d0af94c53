using UnityEngine;

/// <summary>
/// A scroll bar: its thumb moves from m_From to m_To (local positions) as amount goes 0..1, and is
/// greyed out while disabled.
/// </summary>
[AddComponentMenu("GameFramework HUD/ScrollBar2D")]
public class ScrollBar2D : MonoBehaviour
{
	[SerializeField] private Transform m_Thumb;
	[SerializeField] private Vector3 m_From;
	[SerializeField] private Vector3 m_To;
	[SerializeField] private Color m_DisableColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
	private float m_Amount;
	private bool m_Disable;

	public float amount
	{
		get { return m_Amount; }
		set
		{
			m_Amount = Mathf.Clamp01(value);
			if (m_Thumb != null)
			{
				m_Thumb.localPosition = Vector3.Lerp(m_From, m_To, m_Amount);
			}
		}
	}

	public bool disable
	{
		get { return m_Disable; }
		set
		{
			// ScrollArea writes this every frame, so the colours change only when it does.
			if (m_Disable == value)
			{
				return;
			}
			m_Disable = value;
			SpriteRenderer[] __renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
			for (int __i = 0; __i < __renderers.Length; ++__i)
			{
				__renderers[__i].color = value ? m_DisableColor : Color.white;
			}
		}
	}
}
