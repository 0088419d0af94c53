/*
 * Bundles a position, scale and rotation so that a transform's pose can be captured, built or
 * interpolated. SetLayout reads a Transform in local or world space. The Lerp overloads blend two
 * layouts, either into a new value or straight onto a Transform, and take the same local/world
 * choice. zero and identity differ only in scale.
 */
using System;
using UnityEngine;

[Serializable]
public struct Layout
{
    public Vector3 position;
    public Vector3 scale;
    public Quaternion rotation;

    /// <summary>
    /// Layout.zero.
    /// </summary>
    public static Layout zero
    {
        get
        {
            // Unlike identity, scale is zero here, so a transform given this layout collapses to a
            // point.
            return new Layout() { position = Vector3.zero, scale = Vector3.zero, rotation = Quaternion.identity };
        }
    }

    /// <summary>
    /// Layout.identity.
    /// </summary>
    public static Layout identity
    {
        get
        {
            return new Layout() { position = Vector3.zero, scale = Vector3.one, rotation = Quaternion.identity };
        }
    }

    /// <summary>
    /// Performs a lerp operation from one Layout to another based on the amount given.
    /// </summary>
    public static Layout Lerp(float amount, Layout from, Layout to)
    {
        // Unity's Lerp calls clamp amount to 0..1 for each component. Quaternion.Lerp normalizes
        // the result and does not interpolate spherically.
        return new Layout()
        {
            position = Vector3.Lerp(from.position, to.position, amount),
            scale = Vector3.Lerp(from.scale, to.scale, amount),
            rotation = Quaternion.Lerp(from.rotation, to.rotation, amount)
        };
    }

    public static void Lerp(Transform transfrom, bool islocaltransform, float amount, Layout from, Layout to)
    {
        if (islocaltransform)
        {
            transfrom.localPosition = Vector3.Lerp(from.position, to.position, amount);
            transfrom.localScale = Vector3.Lerp(from.scale, to.scale, amount);
            transfrom.localRotation = Quaternion.Lerp(from.rotation, to.rotation, amount);
        }
        else
        {
            transfrom.position = Vector3.Lerp(from.position, to.position, amount);
            // World scale cannot be assigned directly because lossyScale is read-only, so it goes
            // through lossyScaleSet.
            transfrom.lossyScaleSet(Vector3.Lerp(from.scale, to.scale, amount));
            transfrom.rotation = Quaternion.Lerp(from.rotation, to.rotation, amount);
        }
    }

    public void SetLayout(Vector3 position, Vector3 scale, Quaternion rotation)
    {
        this.position = position;
        this.scale = scale;
        this.rotation = rotation;
    }

    /// <summary>
    /// Sets the layout from a given transform.
    /// </summary>
    /// <param name="transform">Transform.</param>
    /// <param name="islocaltransform">If set to <c>true</c> It uses local transformation.</param>
    public void SetLayout(Transform transform, bool islocaltransform)
    {
        if (islocaltransform)
        {
            position = transform.localPosition;
            scale = transform.localScale;
            rotation = transform.localRotation;
        }
        else
        {
            position = transform.position;
            // World space reads lossyScale, Unity's read-only approximation of world scale, which
            // matches the lossyScaleSet call in the world-space Lerp.
            scale = transform.lossyScale;
            rotation = transform.rotation;
        }
    }
}
