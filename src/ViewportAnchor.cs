/*
 * Each frame, in play and edit mode, this moves the object to one of the named anchor points, or a
 * custom point, of a Viewport's visible area. The viewport comes from the serialized field or,
 * when that is unset, from Camera.main through ExtensionsCamera.viewport. Half extents come from
 * the viewport's width and height in play mode and from its camera in edit mode. The point is then
 * applied either as a local position or as a world position offset from the viewport's transform.
 */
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
		Viewport viewport = (!(m_Viewport != null)) ? ExtensionsCamera.viewport(Camera.main) : m_Viewport;
		if (viewport == null)
		{
			return;
		}
		if (m_IsLocalTransform)
		{
			float halfWidth = 0f;
			float halfHeight = 0f;
			// Edit mode reads the camera instead of the viewport's width and height. For example,
			// orthographic size 360 and aspect 1.778 round to 640 and 360, which MathHelper.Inside
			// then checks against half of the configured ranges.
			if (Application.isPlaying)
			{
				halfWidth = viewport.width / 2f;
				halfHeight = viewport.height / 2f;
			}
			else
			{
				Camera viewCamera = viewport.GetComponent<Camera>();
				Rect range = viewport.range;
				halfWidth = Mathf.Round(viewCamera.orthographicSize * viewCamera.aspect);
				halfHeight = Mathf.Round(viewCamera.orthographicSize);
				halfWidth = MathHelper.Inside(halfWidth, range.xMin / 2f, range.xMax / 2f);
				halfHeight = MathHelper.Inside(halfHeight, range.yMin / 2f, range.yMax / 2f);
			}
			// Only x and y are replaced; the current local z is kept.
			Vector3 localPosition = base.transform.localPosition;
			switch (m_Anchor)
			{
			// Any anchor value without its own case below ends at the left-top corner.
			default:
				localPosition = new Vector3(-halfWidth, halfHeight, localPosition.z);
				break;
			case Anchor.CenterTop:
				localPosition = new Vector3(0f, halfHeight, localPosition.z);
				break;
			case Anchor.RightTop:
				localPosition = new Vector3(halfWidth, halfHeight, localPosition.z);
				break;
			case Anchor.LeftMiddle:
				localPosition = new Vector3(-halfWidth, 0f, localPosition.z);
				break;
			case Anchor.CenterMiddle:
				localPosition = new Vector3(0f, 0f, localPosition.z);
				break;
			case Anchor.RightMiddle:
				localPosition = new Vector3(halfWidth, 0f, localPosition.z);
				break;
			case Anchor.LeftBottom:
				localPosition = new Vector3(-halfWidth, -halfHeight, localPosition.z);
				break;
			case Anchor.CenterBottom:
				localPosition = new Vector3(0f, -halfHeight, localPosition.z);
				break;
			case Anchor.RightBottom:
				localPosition = new Vector3(halfWidth, -halfHeight, localPosition.z);
				break;
			// Custom scales the half extents; for example, (1, -1) matches RightBottom and (0.5,
			// 0) is halfway to the right edge.
			case Anchor.Custom:
				localPosition = new Vector3(halfWidth * m_CustomAnchor.x, halfHeight * m_CustomAnchor.y, localPosition.z);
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
			float halfWidth = 0f;
			float halfHeight = 0f;
			if (Application.isPlaying)
			{
				halfWidth = viewport.width / 2f;
				halfHeight = viewport.height / 2f;
			}
			else
			{
				Camera viewCamera = viewport.GetComponent<Camera>();
				Rect range = viewport.range;
				halfWidth = Mathf.Round(viewCamera.orthographicSize * viewCamera.aspect);
				halfHeight = Mathf.Round(viewCamera.orthographicSize);
				halfWidth = MathHelper.Inside(halfWidth, range.xMin / 2f, range.xMax / 2f);
				halfHeight = MathHelper.Inside(halfHeight, range.yMin / 2f, range.yMax / 2f);
			}
			// World mode offsets from the viewport's transform position and keeps the object's own
			// z.
			Vector3 position = viewport.transform.position;
			Vector3 position2 = base.transform.position;
			switch (m_Anchor)
			{
			default:
				position2 = new Vector3(position.x - halfWidth, position.y + halfHeight, position2.z);
				break;
			case Anchor.CenterTop:
				position2 = new Vector3(position.x, position.y + halfHeight, position2.z);
				break;
			case Anchor.RightTop:
				position2 = new Vector3(position.x + halfWidth, position.y + halfHeight, position2.z);
				break;
			case Anchor.LeftMiddle:
				position2 = new Vector3(position.x - halfWidth, position.y, position2.z);
				break;
			case Anchor.CenterMiddle:
				position2 = new Vector3(position.x, position.y, position2.z);
				break;
			case Anchor.RightMiddle:
				position2 = new Vector3(position.x + halfWidth, position.y, position2.z);
				break;
			case Anchor.LeftBottom:
				position2 = new Vector3(position.x - halfWidth, position.y - halfHeight, position2.z);
				break;
			case Anchor.CenterBottom:
				position2 = new Vector3(position.x, position.y - halfHeight, position2.z);
				break;
			case Anchor.RightBottom:
				position2 = new Vector3(position.x + halfWidth, position.y - halfHeight, position2.z);
				break;
			case Anchor.Custom:
				position2 = new Vector3(position.x + halfWidth * m_CustomAnchor.x, position.y + halfHeight * m_CustomAnchor.y, position2.z);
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
