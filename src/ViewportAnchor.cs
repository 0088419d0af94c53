using UnityEngine;

[AddComponentMenu("GameFramework/View/Viewport Anchor"), ExecuteInEditMode]
public class ViewportAnchor : MonoBehaviour
{
	[SerializeField]
	private Viewport m_Viewport;

	[SerializeField]
	private Anchor m_Anchor;

	[SerializeField]
	private Vector2 m_CustomAnchor;

	[SerializeField]
	private bool m_IsLocalTransform;

	private void Update()
	{
		// Falls back to the main camera's viewport when none is assigned.
		Viewport viewport = (!(m_Viewport != null)) ? ExtensionsCamera.viewport(Camera.main) : m_Viewport;
		if (viewport == null)
		{
			return;
		}
		if (m_IsLocalTransform)
		{
			float num = 0f;
			float num2 = 0f;
			// In play mode the fitted viewport size is used; in the editor it is estimated from
			// the camera and kept inside the configured ranges.
			if (Application.isPlaying)
			{
				num = viewport.width / 2f;
				num2 = viewport.height / 2f;
			}
			else
			{
				Camera component = viewport.GetComponent<Camera>();
				Rect range = viewport.range;
				// Half extents rounded to whole units, e.g. orthographic size 320.4 and aspect 1.5
				// give 481 by 320.
				num = Mathf.Round(component.orthographicSize * component.aspect);
				num2 = Mathf.Round(component.orthographicSize);
				num = MathHelper.Inside(num, range.xMin / 2f, range.xMax / 2f);
				num2 = MathHelper.Inside(num2, range.yMin / 2f, range.yMax / 2f);
			}
			Vector3 localPosition = base.transform.localPosition;
			switch (m_Anchor)
			{
			// Any unlisted anchor, including the left-top one, goes to the top-left corner.
			default:
				localPosition = new Vector3(-num, num2, localPosition.z);
				break;
			case Anchor.CenterTop:
				localPosition = new Vector3(0f, num2, localPosition.z);
				break;
			case Anchor.RightTop:
				localPosition = new Vector3(num, num2, localPosition.z);
				break;
			case Anchor.LeftMiddle:
				localPosition = new Vector3(-num, 0f, localPosition.z);
				break;
			case Anchor.CenterMiddle:
				localPosition = new Vector3(0f, 0f, localPosition.z);
				break;
			case Anchor.RightMiddle:
				localPosition = new Vector3(num, 0f, localPosition.z);
				break;
			case Anchor.LeftBottom:
				localPosition = new Vector3(-num, -num2, localPosition.z);
				break;
			case Anchor.CenterBottom:
				localPosition = new Vector3(0f, -num2, localPosition.z);
				break;
			case Anchor.RightBottom:
				localPosition = new Vector3(num, -num2, localPosition.z);
				break;
			case Anchor.Custom:
				// Custom values are fractions of the half extents, so (1, -1) is the bottom-right
				// corner.
				localPosition = new Vector3(num * m_CustomAnchor.x, num2 * m_CustomAnchor.y, localPosition.z);
				break;
			}
			if (Application.isPlaying)
			{
				base.transform.localPosition = localPosition;
			}
			else if (base.transform.localPosition != localPosition)
			{
				base.transform.localPosition = localPosition;
			}
		}
		else
		{
			float num3 = 0f;
			float num4 = 0f;
			if (Application.isPlaying)
			{
				num3 = viewport.width / 2f;
				num4 = viewport.height / 2f;
			}
			else
			{
				Camera component2 = viewport.GetComponent<Camera>();
				Rect range2 = viewport.range;
				num3 = Mathf.Round(component2.orthographicSize * component2.aspect);
				num4 = Mathf.Round(component2.orthographicSize);
				num3 = MathHelper.Inside(num3, range2.xMin / 2f, range2.xMax / 2f);
				num4 = MathHelper.Inside(num4, range2.yMin / 2f, range2.yMax / 2f);
			}
			// World mode offsets from the viewport camera's position and keeps this object's own
			// z.
			Vector3 position = viewport.transform.position;
			Vector3 position2 = base.transform.position;
			switch (m_Anchor)
			{
			default:
				position2 = new Vector3(position.x - num3, position.y + num4, position2.z);
				break;
			case Anchor.CenterTop:
				position2 = new Vector3(position.x, position.y + num4, position2.z);
				break;
			case Anchor.RightTop:
				position2 = new Vector3(position.x + num3, position.y + num4, position2.z);
				break;
			case Anchor.LeftMiddle:
				position2 = new Vector3(position.x - num3, position.y, position2.z);
				break;
			case Anchor.CenterMiddle:
				position2 = new Vector3(position.x, position.y, position2.z);
				break;
			case Anchor.RightMiddle:
				position2 = new Vector3(position.x + num3, position.y, position2.z);
				break;
			case Anchor.LeftBottom:
				position2 = new Vector3(position.x - num3, position.y - num4, position2.z);
				break;
			case Anchor.CenterBottom:
				position2 = new Vector3(position.x, position.y - num4, position2.z);
				break;
			case Anchor.RightBottom:
				position2 = new Vector3(position.x + num3, position.y - num4, position2.z);
				break;
			case Anchor.Custom:
				position2 = new Vector3(position.x + num3 * m_CustomAnchor.x, position.y + num4 * m_CustomAnchor.y, position2.z);
				break;
			}
			if (Application.isPlaying)
			{
				base.transform.position = position2;
			}
			else if (base.transform.position != position2)
			{
				base.transform.position = position2;
			}
		}
	}
}
