/*
 * Stores drop references in a grid addressed by row and column, with the stored cells starting at
 * an offset so callers can use coordinates that do not begin at zero. Each row is a list of
 * columns, so AddColumn can widen every row in place, while the row count is fixed by Create.
 * Create must run before the indexer, AddColumn or Foreach are used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DropCollection
{
    /// <summary>
    /// One list per row; the list index is the column minus m_OfsC.
    /// </summary>
    private List<DropBehaviour>[] m_Drops;
    private int m_OfsR;
    private int m_OfsC;

    /// <summary>
    /// Last valid row and column coordinate, inclusive: with offset 0 and width 5, m_RangeR is 4.
    /// </summary>
    private int m_RangeR;
    private int m_RangeC;

    private int m_SizeR;
    private int m_SizeC;

    public DropCollection() { }

    /// <summary>
    /// Subtracts the offsets, so after Create(2, 0, 5, 3) the call [2, c] reads row slot 0;
    /// coordinates outside offset..range throw from the array or list.
    /// </summary>
    public DropBehaviour this[int row, int column]
    {
        get { return m_Drops[row - m_OfsR][column - m_OfsC]; }
        set { m_Drops[row - m_OfsR][column - m_OfsC] = value; }
    }

    public int offsetR { get { return m_OfsR; } }

    public int offsetC { get { return m_OfsC; } }

    public int rangeR { get { return m_RangeR; } }

    public int rangeC { get { return m_RangeC; } }

    public int sizeR { get { return m_SizeR; } }

    public int sizeC { get { return m_SizeC; } }

    /// <summary>
    /// Width sets the row count and height the column count; every cell starts as null.
    /// </summary>
    public void Create(int width, int height)
    {
        m_OfsR = 0;
        m_OfsC = 0;

        m_RangeR = width - 1;
        m_RangeC = height - 1;

        m_SizeR = width;
        m_SizeC = height;

        m_Drops = new List<DropBehaviour>[m_SizeR];

        for (int r0 = 0; r0 < m_SizeR; r0++)
        {
            m_Drops[r0] = new List<DropBehaviour>();
            for (int c0 = 0; c0 < m_SizeC; c0++)
            {
                m_Drops[r0].Add(null);
            }
        }
    }

    /// <summary>
    /// Bounds are inclusive: left 2 and right 5 give m_SizeR 4 and m_RangeR 5.
    /// </summary>
    public void Create(int left, int top, int right, int bottom)
    {
        m_OfsR = left;
        m_OfsC = top;

        m_RangeR = right;
        m_RangeC = bottom;

        m_SizeR = right - left + 1;
        m_SizeC = bottom - top + 1;

        m_Drops = new List<DropBehaviour>[m_SizeR];

        for (int r0 = 0; r0 < m_SizeR; r0++)
        {
            m_Drops[r0] = new List<DropBehaviour>();
            for (int c0 = 0; c0 < m_SizeC; c0++)
            {
                m_Drops[r0].Add(null);
            }
        }
    }

    public void AddColumn()
    {
        m_RangeC += 1;
        m_SizeC += 1;

        for (int r0 = 0; r0 < m_SizeR; r0++)
        {
            m_Drops[r0].Add(null);
        }
    }

    /// <summary>
    /// Passes each stored drop, which may be null, with its offset-adjusted coordinates.
    /// </summary>
    public void Foreach(UnityAction<DropBehaviour, int, int> iterate)
    {
        for (int r0 = 0; r0 < m_SizeR; r0++)
        {
            for (int c0 = 0; c0 < m_SizeC; c0++)
            {
                iterate(m_Drops[r0][c0], m_OfsR + r0, m_OfsC + c0);
            }
        }
    }
}
