/*
 * Applies position, rotation and scale offsets to the transform only around rendering.
 * OnWillRenderObject stores the current layout and adds each offset whose flag is set.
 * OnRenderObject then writes the stored values back. m_Store pairs the two calls, so offsets are
 * added once before each restore.
 */
using UnityEngine;

[AddComponentMenu("GameFramework/Attribute/Transform Offset")]
public class TransformOffset : MonoBehaviour
{
	private bool m_Store;

	private Layout m_Original;

	private Vector3 m_Position;

	private Vector3 m_Rotation;

	private Vector3 m_Scale;

	[SerializeField]
	private bool m_PositionChanged;

	[SerializeField]
	private bool m_RotationChanged;

	[SerializeField]
	private bool m_ScaleChanged;

	// Property: 位置偏移
	public Vector3 position
	{
		// Setting any offset, even to zero, marks that channel as changed, which turns on both
		// adding and restoring it.
		set { m_Position = value; m_PositionChanged = true; }
		get { return m_Position; }
	}

	// Property: 旋转偏移
	public Vector3 rotation
	{
		set { m_Rotation = value; m_RotationChanged = true; }
		get { return m_Rotation; }
	}

	// Property: 缩放偏移
	public Vector3 scale
	{
		set { m_Scale = value; m_ScaleChanged = true; }
		get { return m_Scale; }
	}

	// Event: 即将渲染
	private void OnWillRenderObject()
	{
		if (m_Store)
		{
			return;
		}

		m_Store = true;
		// The layout must be stored before the offsets are added, because OnRenderObject restores
		// from this copy.
		m_Original.SetLayout(transform, true);

		if (m_PositionChanged)
		{
			this.transform.localPosition += m_Position;
		}

		if (m_RotationChanged)
		{
			this.transform.localEulerAngles += m_Rotation;
		}

		if (m_ScaleChanged)
		{
			this.transform.localScale += m_Scale;
		}
	}

	// Event: 渲染之后
	private void OnRenderObject()
	{
		if (!m_Store)
		{
			return;
		}

		m_Store = false;

		if (m_PositionChanged)
		{
			this.transform.localPosition = m_Original.position;
		}

		if (m_RotationChanged)
		{
			// Rotation is restored from the stored rotation, not by subtracting the Euler offset.
			this.transform.localRotation = m_Original.rotation;
		}

		if (m_ScaleChanged)
		{
			this.transform.localScale = m_Original.scale;
		}
	}
}
