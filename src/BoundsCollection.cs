/*
 * Wraps a List of Bounds and exposes only indexed access, count, clearing and appending.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoundsCollection
{
    List<Bounds> m_Bounds;

    public BoundsCollection()
    {
        m_Bounds = new List<Bounds>();
    }

    /// <summary>
    /// capacity presizes the list to avoid regrowth while adding; Count still starts at zero.
    /// </summary>
    public BoundsCollection(int capacity)
    {
        m_Bounds = new List<Bounds>(capacity);
    }

    public Bounds this[int index] { get { return m_Bounds[index]; } set { m_Bounds[index] = value; } }

    public int Count { get { return m_Bounds.Count; } }

    public void Clear() { m_Bounds.Clear(); }

    public void Add(Bounds bounds) { m_Bounds.Add(bounds); }
}
