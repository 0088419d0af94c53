/*
 * Extension methods on Transform. They set single position, rotation or scale components, apply a
 * Layout in local or world space, and reset to Layout.identity with optional reparenting. They
 * also convert a world point to local coordinates and fetch or add a TransformOffset. Every
 * Identity overload goes through SetLayout, and its world-space branch relies on lossyScaleSet to
 * reach a world scale.
 */
using System;
using System.Reflection.Emit;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static class ExtensionsTransform
{
    /// <summary>
    /// Scales the bounds by lossyScale and offsets them by position; rotation is not applied.
    /// </summary>
    [Obsolete("use Bounds.Transformed")]
    public static Bounds ToWorldBounds(this Transform transform, Bounds bounds)
    {
        return new Bounds()
        {
            center = transform.lossyScale.Mul(bounds.center) + transform.position,
            extents = transform.lossyScale.Mul(bounds.extents),
        };
    }
    public static Vector3 ToLocalPosition(this Transform transform, Vector3 worldpoint)
    {
        // Temporarily moves the transform to the world point so Unity reports the matching
        // localPosition, then puts it back; the transform ends where it started.
        Vector3 local = transform.localPosition;
        Vector3 position = transform.position;
        transform.position = worldpoint;
        local = transform.localPosition;
        transform.position = position;
        return local;
    }
    public static void SetLayout(this Transform transform, Layout layout)
    {
        transform.localPosition = layout.position;
        transform.localScale = layout.scale;
        transform.localRotation = layout.rotation;
    }
    public static void SetLayout(this Transform transform, Layout layout, bool islocaltransform)
    {
        // True writes parent-relative values; false writes world position and rotation and sets
        // the world scale through lossyScaleSet, since Transform has no world-scale setter.
        if (islocaltransform)
        {
            transform.localPosition = layout.position;
            transform.localScale = layout.scale;
            transform.localRotation = layout.rotation;
        }
        else
        {
            transform.position = layout.position;
            transform.lossyScaleSet(layout.scale);
            transform.rotation = layout.rotation;
        }
    }
    public static void Identity(this Transform transform)
    {
        transform.SetLayout(Layout.identity, true);
    }
    public static void Identity(this Transform transform, bool oneofworld)
    {
        // oneofworld true applies the layout in world space, false in local space.
        transform.SetLayout(Layout.identity, !oneofworld);
    }
    public static void Identity(this Transform transform, Transform parent)
    {
        // The parent is assigned before the layout so the identity is applied relative to the new
        // parent; the layer is copied from that parent.
        transform.parent = parent;
        transform.gameObject.layer = parent.gameObject.layer;
        transform.SetLayout(Layout.identity, true);
    }
    public static void Identity(this Transform transform, Transform parent, int layer)
    {
        // Same as the overload above, but uses an explicit layer instead of the parent's.
        transform.parent = parent;
        transform.SetLayout(Layout.identity, true);
        transform.gameObject.layer = layer;
    }
    public static void Identity(this Transform transform, Transform parent, bool oneofworld)
    {
        transform.parent = parent;
        transform.gameObject.layer = parent.gameObject.layer;
        transform.SetLayout(Layout.identity, !oneofworld);
    }

    public static TransformOffset offset(this Transform transform)
    {
        // Returns the existing TransformOffset or adds one, so repeated calls share a single
        // component.
        TransformOffset component = transform.GetComponent<TransformOffset>();
        if (component == null)
        {
            component = transform.gameObject.AddComponent<TransformOffset>();
        }
        return component;
    }
    /* localPosition */
    public static void localPositionSetX(this Transform transform, float x)
	{
        // Transform properties return Vector3 copies, so each setter reads the vector, changes one
        // axis and writes the whole vector back; the same pattern repeats below.
        Vector3 lpos = transform.localPosition;
        lpos.x = x;
        transform.localPosition = lpos;	
	}
    public static void localPositionSetY(this Transform transform, float y)
    {
        Vector3 lpos = transform.localPosition;
        lpos.y = y;
        transform.localPosition = lpos;
    }
    public static void localPositionSetZ(this Transform transform, float z)
    {
        Vector3 lpos = transform.localPosition;
        lpos.z = z;
        transform.localPosition = lpos;
    }
    /* position */
    public static void positionSetX(this Transform transform, float x)
    {
        Vector3 wpos = transform.position;
        wpos.x = x;
        transform.position = wpos;
    }
    public static void positionSetY(this Transform transform, float y)
    {
        Vector3 wpos = transform.position;
        wpos.y = y;
        transform.position = wpos;
    }
    public static void positionSetZ(this Transform transform, float z)
    {
        Vector3 wpos = transform.position;
        wpos.z = z;
        transform.position = wpos;
    }
    /* localEulerAngles */
    public static Vector3 localEulerAngles180(this Transform transform)
    {
        // Maps angles from 0..360 to -180..180. For example, 270 becomes -90 and 360 becomes 0,
        // while exactly 180 stays 180.
        Vector3 euler = transform.localEulerAngles;
        if(euler.x == 360)
        {
            euler.x = 0;
        }
        if(euler.y == 360)
        {
            euler.y = 0;
        }
        if(euler.z == 360)
        {
            euler.z = 0;
        }
        if(euler.x > 180)
        {
            euler.x = euler.x - 360;
        }
        if (euler.y > 180)
        {
            euler.y = euler.y - 360;
        }
        if (euler.z > 180)
        {
            euler.z = euler.z - 360;
        }
        return euler;
    }
    public static void localEulerAnglesSetX(this Transform transform, float x)
    {
        // The other two components come from localEulerAngles as Unity reports them, which may
        // differ from the values last assigned.
        Vector3 euler = transform.localEulerAngles;
        euler.x = x;
        transform.localEulerAngles = euler;
    }
    public static void localEulerAnglesSetY(this Transform transform, float y)
    {
        Vector3 euler = transform.localEulerAngles;
        euler.y = y;
        transform.localEulerAngles = euler;
    }
    public static void localEulerAnglesSetZ(this Transform transform, float z)
    {
        Vector3 euler = transform.localEulerAngles;
        euler.z = z;
        transform.localEulerAngles = euler;
    }
    /* localScale */
    public static void localScaleSetX(this Transform transform, float x)
    {
        Vector3 lscal = transform.localScale;
        lscal.x = x;
        transform.localScale = lscal;
    }
    public static void localScaleSetY(this Transform transform, float y)
    {
        Vector3 lscal = transform.localScale;
        lscal.y = y;
        transform.localScale = lscal;
    }
    public static void localScaleSetZ(this Transform transform, float z)
    {
        Vector3 lscal = transform.localScale;
        lscal.z = z;
        transform.localScale = lscal;
    }
    /* 本来存在しない機能ですが丁度」いいので・・・ */
    public static void lossyScaleSet(this Transform transform, Vector3 scale)
    {
        Transform parent = transform.parent;
        // With no parent, localScale equals world scale. Assigning the parent again keeps the
        // world transform, so Unity recomputes localScale to hold that world scale.
        transform.parent = null;
        transform.localScale = scale;
        transform.parent = parent;
    }
}
