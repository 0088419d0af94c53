/*
 * Moves this object every LateUpdate to a chosen point on the bounds of the HUDBehaviour on its
 * parent, keeping its own z. Start looks up that parent component, and outside play mode the
 * lookup repeats each frame so reparenting in the editor takes effect. The bounds and color
 * properties are forwarded to the same parent.
 */
using UnityEngine;

[AddComponentMenu("GameFramework HUD/Anchor", -2)]
[ExecuteInEditMode]
public
class HUDAnchor : HUDBehaviour
{
    // Properties ======================================

    public override Bounds bounds { get { return m_Parent.bounds; } }
    public override Color color { get { return m_Parent.color; } set { m_Parent.color = value; } }

    // Variables =======================================

    private HUDBehaviour m_Parent;
    [SerializeField] private Anchor m_Anchor;
    [SerializeField] private Vector2 m_CustomAnchor;

    // MonoBehaviour ===================================

    void Start()
    {
        if (transform.parent != null)
        {
            m_Parent = transform.parent.gameObject.GetComponent<HUDBehaviour>();
        }
    }

    void LateUpdate()
    {
        if (!Application.isPlaying)
        {
            Start();
        }

        if (m_Parent != null)
        {
            Bounds bounds = m_Parent.bounds;
            float x = 0f;
            float y = 0f;

            switch (m_Anchor)
            {
                // Anchor values not listed fall to default: the left edge here and the top edge in
                // the switch below.
                case Anchor.LeftTop: case Anchor.LeftMiddle: case Anchor.LeftBottom: default: x = bounds.min.x; break;
                case Anchor.CenterTop: case Anchor.CenterMiddle: case Anchor.CenterBottom: x = bounds.center.x; break;
                case Anchor.RightTop: case Anchor.RightMiddle: case Anchor.RightBottom: x = bounds.max.x; break;
                // Custom scales the extents by m_CustomAnchor, so -1 is the min edge, 0 the center
                // and 1 the max edge. Example: center (0, 0), extents (2, 1) and custom (0.5, -1)
                // give x 1 and y -1.
                case Anchor.Custom: x = bounds.center.x + bounds.extents.x * m_CustomAnchor.x; break;
            }
            switch (m_Anchor)
            {
                case Anchor.LeftTop: case Anchor.CenterTop: case Anchor.RightTop: default: y = bounds.max.y; break;
                case Anchor.LeftMiddle: case Anchor.CenterMiddle: case Anchor.RightMiddle: y = bounds.center.y; break;
                case Anchor.LeftBottom: case Anchor.CenterBottom: case Anchor.RightBottom: y = bounds.min.y; break;
                case Anchor.Custom: y = bounds.center.y + bounds.extents.y * m_CustomAnchor.y; break;
            }
            // Writes the position only when x or y differs, so an unchanged anchor leaves the
            // transform untouched.
            if (x != transform.position.x || y != transform.position.y)
            {
                transform.position = new Vector3(x, y, transform.position.z);
            }
        }
    }
}
