/*
 * Stores two serialized float endpoints, exposed through properties, and interpolates between
 * them.
 */
using System;
using UnityEngine;

[Serializable]
public struct Between : IBetween<float>
{
    [SerializeField]
    private float m_From;

    [SerializeField]
    private float m_To;

    public float from { get { return m_From; } set { m_From = value; } }

    public float to { get { return m_To; } set { m_To = value; } }

    public float Lerp(float amount)
    {
        // Mathf.Lerp clamps amount to 0..1, so from 2 to 6 at 0.5 gives 4.
        return Mathf.Lerp(from, to, amount);
    }
}
