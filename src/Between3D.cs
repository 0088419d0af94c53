/*
 * Vector3 version of the float range: two serialized endpoints blended by Vector3.Lerp.
 */
using System;
using UnityEngine;

[Serializable]
public struct Between3D : IBetween<Vector3>
{
    [SerializeField]
    private Vector3 m_From;

    [SerializeField]
    private Vector3 m_To;

    public Vector3 from { get { return m_From; } set { m_From = value; } }

    public Vector3 to { get { return m_To; } set { m_To = value; } }

    public Vector3 Lerp(float amount)
    {
        // Vector3.Lerp clamps amount to 0..1, so 1.5 returns to.
        return Vector3.Lerp(from, to, amount);
    }
}
