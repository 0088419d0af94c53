/*
 * Lays out a grid of cell objects under a generated root child, each holding one instance of the
 * item prefab as child 0, placed at column times horizontal and row times vertical in local space.
 * Cells sit in the row-major m_Cells array, indexed column plus row times m_Column. m_CellColumn
 * and m_CellRow record the size that array was built for, which lets the indexers and Resize
 * notice a changed column or row. With capacity zero every slot gets a cell. With a positive
 * capacity only that many cells exist, and Refresh recycles them as the root scrolls, calling a
 * build callback to fill each item for the slot it now covers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("GameFramework HUD/GridAnchor")]
public
class GridAnchor : HUDBehaviour, IEnumerable
{
    // Types =================================================

    public delegate void RefreshMethod(GridAnchor grid, GameObject item, int column, int row);

    // Properties ===========================================

    public override Bounds bounds
    {
        get
        {
            // In capacity mode most slots have no cell. The extent is measured by moving the first
            // item to each slot offset in turn, encapsulating its bounds, and then restoring its
            // position.
            if (m_Capacity > 0)
            {
                GameObject first = m_Cells[0].transform.GetChild(0).gameObject;
                if (first != null && first.GetComponent<IBounds>() != null)
                {
                    Vector3 position = first.transform.localPosition;
                    Bounds bounds = first.GetComponent<IBounds>().bounds;
                    for (int i = 0; i < m_Row; ++i)
                    {
                        for (int j = 0; j < m_Column; ++j)
                        {
                            first.transform.localPosition = new Vector3(m_Horizontal * j, m_Vertical * i, 0);
                            bounds.Encapsulate(first.GetComponent<IBounds>().bounds);
                        }
                    }
                    first.transform.localPosition = position;
                    return bounds;
                }
                else
                {
                    Debug.LogWarning("GridAnchor::bounds require item inherited IBounds");
                }
            }
            else
            {
                // In full mode each slot has its own item, and slots whose item lacks IBounds are
                // left out of the union.
                GameObject first = element(0);
                if (first != null && first.GetComponent<IBounds>() != null)
                {
                    Bounds bounds = first.GetComponent<IBounds>().bounds;
                    int cellCount = count;
                    for (int i = 1; i < cellCount; ++i)
                    {
                        IBounds bound = element(i).GetComponent<IBounds>();
                        if (bound != null)
                        {
                            bounds.Encapsulate(bound.bounds);
                        }
                    }
                    return bounds;
                }
                else
                {
                    Debug.LogWarning("GridAnchor::bounds require item inherited IBounds");
                }
            }
            // Fallback when no item offers IBounds: an empty Bounds passed through Transformed
            // with this transform.
            return new Bounds().Transformed(transform);
        }
    }

    public GameObject item { get { return m_Item; } set { m_Item = value; } }
    public int column { get { return m_Column; } set { m_Column = value; } }
    public int row { get { return m_Row; } set { m_Row = value; } }
    /// <summary>
    /// Counts slots from the configured column and row. Until Resize runs, this can differ from the
    /// size the cells were built for.
    /// </summary>
    public int count { get { return m_Column * m_Row; } }
    public float horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
    public float vertical { get { return m_Vertical; } set { m_Vertical = value; } }
    public Transform root { get { if (m_Root != null) { return m_Root.transform; } return null; } }

    public Transform this[int index]
    {
        get
        {
            // The indexers only serve the full grid. In capacity mode they return null, and
            // element then returns null as well.
            if (m_Capacity > 0) { return null; }

            // A changed column or row rebuilds the cell array first, so the index below uses the
            // new layout. Resize() also resets capacity to 0.
            if (m_CellColumn != m_Column || m_CellRow != m_Row)
            {
                Resize();
            }
            return m_Cells[index].transform;
        }
    }

    public Transform this[int c, int r]
    {
        get
        {
            if (m_Capacity > 0) { return null; }

            if (m_CellColumn != m_Column || m_CellRow != m_Row)
            {
                Resize();
            }
            // Example: with 3 columns, c = 2 and r = 1 reads m_Cells[5].
            return m_Cells[c + r * m_Column].transform;
        }
    }

    // Variables ============================================

    [SerializeField] private GameObject m_Item;
    /// <summary>
    /// When set, each new item instance is set active after it is placed in its cell.
    /// </summary>
    [SerializeField] private bool m_ItemActivate;
    /// <summary>
    /// When set, new item instances take the root's layer through HierarchyService.LayerSet.
    /// </summary>
    [SerializeField] private bool m_ItemLayerParent;
    [SerializeField] private GameObject m_Root;
    [SerializeField] private int m_Column;
    [SerializeField] private int m_Row;
    [SerializeField] private float m_Horizontal;
    [SerializeField] private float m_Vertical;
    [SerializeField] private int m_CellColumn;
    [SerializeField] private int m_CellRow;
    [SerializeField] private GameObject[] m_Cells;

    /// <summary>
    /// Number of cells built for scrolling mode, where zero means the full grid; Resize sets it and
    /// Dispose clears it.
    /// </summary>
    private int m_Capacity;
    /// <summary>
    /// Root world position at the last Refresh; a different position means the grid has scrolled.
    /// </summary>
    private Vector3 m_Scroll;
    /// <summary>
    /// Slot column and row of the first visible slot found by the last Refresh.
    /// </summary>
    private int m_OffsetX;
    private int m_OffsetY;
    private bool m_Dirty;

    // Private Functions ==================================

    IEnumerator IEnumerable.GetEnumerator()
    {
        // Yields the cell containers, not the items inside them, and skips empty slots.
        if (m_Cells != null && m_Cells.Length > 0)
        {
            foreach (GameObject it in m_Cells)
            {
                if (it != null)
                {
                    yield return it.gameObject;
                }
            }
        }
    }

    //----------------------------------------------------

    public GameObject element(int index)
    {
        Transform transform = this[index];
        if (transform != null && transform.childCount > 0)
        {
            return transform.GetChild(0).gameObject;
        }
        return null;
    }

    /// <summary>
    /// Takes the row first and the column second, the reverse of the two-argument indexer.
    /// </summary>
    public GameObject element(int r, int c)
    {
        Transform transform = this[c, r];
        if (transform != null && transform.childCount > 0)
        {
            return transform.GetChild(0).gameObject;
        }
        return null;
    }

    public T element<T>(int index) where T : Component
    {
        GameObject t = element(index);
        if (t != null)
        {
            return t.GetComponent<T>();
        }
        return default(T);
    }

    public T element<T>(int r, int c) where T : Component
    {
        GameObject t = element(r, c);
        if (t != null)
        {
            return t.GetComponent<T>();
        }
        return default(T);
    }

    //----------------------------------------------------

    public void Resize() { Resize(0); }
    public void Resize(int size)
    {
        // Initialize
        m_Capacity = size;
        // A fresh layout has no scroll history. A nonzero capacity marks it dirty, so the first
        // Refresh positions and builds every cell.
        m_Scroll = Vector3.zero;
        m_Dirty = false;

        if (m_Capacity != 0)
        {
            m_Dirty = true;
        }

        // Resize Root
        if (m_Root == null)
        {
            // The root keeps this object's layer and unit scale, giving the cells a neutral parent
            // transform.
            m_Root = new GameObject("~root");
            m_Root.layer = gameObject.layer;
            m_Root.transform.parent = this.transform;
            m_Root.transform.localPosition = Vector3.zero;
            m_Root.transform.localScale = Vector3.one;
        }

        // Resize Cell
        if (m_Cells == null || m_Cells.Length == 0)
        {
            // First build creates cells row by row. In capacity mode the inner loop breaks at the
            // first index past the capacity, and each later row breaks at once, so only the first
            // capacity slots get cells and the rest stay null. Example: 3 columns, 4 rows and
            // capacity 5 fill indices 0 to 4.
            m_Cells = new GameObject[count];
            for (int i = 0; i < m_Row; ++i)
            {
                for (int j = 0; j < m_Column; ++j)
                {
                    int index = (i) * m_Column + (j);
                    if (m_Capacity > 0)
                    {
                        if (index >= m_Capacity) { break; }
                    }

                    m_Cells[(j) + (i) * m_Column] = new GameObject("~[" + j + "," + i + "]");
                    m_Cells[(j) + (i) * m_Column].layer = m_Root.layer;
                    m_Cells[(j) + (i) * m_Column].transform.parent = m_Root.transform;
                    if (m_Item != null)
                    {
                        GameObject item = m_Item.InstantiatePrefab();
                        if (m_ItemLayerParent) { HierarchyService.LayerSet(item, m_Root.layer); }
                        item.transform.parent = m_Cells[(j) + (i) * m_Column].transform;
                        item.transform.localPosition = Vector3.zero;
                        item.transform.localScale = m_Item.transform.localScale;
                        if (m_ItemActivate) { item.SetActive(true); }
                    }
                }
            }

            // Records the built size so later calls can detect a change of column or row.
            m_CellColumn = m_Column;
            m_CellRow = m_Row;
        }
        else
        {
            if (m_CellColumn != m_Column || m_CellRow != m_Row)
            {
                // Old cells are copied into a 2D array using the old width, because a slot's flat
                // index changes when the column count changes.
                GameObject[,] temps = new GameObject[m_CellColumn, m_CellRow];
                for (int i = 0; i < m_CellRow; ++i)
                {
                    for (int j = 0; j < m_CellColumn; ++j)
                    {
                        temps[j, i] = m_Cells[(j) + (i) * m_CellColumn];
                    }
                }

                // Walks the union of the old and new sizes. Slots outside the new size are
                // destroyed, slots only in the new size are created within capacity, and
                // overlapping slots keep their cell. Example: going from 3x2 to 2x3 destroys
                // column 2 of both old rows, creates row 2 and keeps the four shared cells.
                int maxc = Mathf.Max(m_Column, m_CellColumn);
                int maxr = Mathf.Max(m_Row, m_CellRow);
                m_Cells = new GameObject[count];
                for (int i = 0; i < maxr; ++i)
                {
                    for (int j = 0; j < maxc; ++j)
                    {
                        if (j >= m_Column || i >= m_Row)
                        {
                            if (j < m_CellColumn && i < m_CellRow && temps[j, i] != null)
                            {
                                DestroyImmediate(temps[j, i]);
                            }
                        }
                        else if (j >= m_CellColumn || i >= m_CellRow)
                        {
                            int index = (i) * m_Column + (j);
                            if (m_Capacity > 0)
                            {
                                if (index >= m_Capacity) { continue; }
                            }

                            // Cells created here are not parented yet; the positioning loop below
                            // parents every cell to the root.
                            m_Cells[(j) + (i) * m_Column] = new GameObject("~[" + j + "," + i + "]");
                            m_Cells[(j) + (i) * m_Column].layer = m_Root.layer;
                            if (m_Item != null)
                            {
                                GameObject item = m_Item.InstantiatePrefab();
                                if (m_ItemLayerParent) { HierarchyService.LayerSet(item, m_Root.layer); }
                                item.transform.parent = m_Cells[(j) + (i) * m_Column].transform;
                                item.transform.localPosition = Vector3.zero;
                                item.transform.localScale = m_Item.transform.localScale;
                                if (m_ItemActivate) { item.SetActive(true); }
                            }
                        }
                        else
                        {
                            m_Cells[(j) + (i) * m_Column] = temps[j, i];
                        }
                    }
                }

                m_CellColumn = m_Column;
                m_CellRow = m_Row;
            }
        }

        // Each existing cell is reparented to the root, placed at its slot offset and reset to
        // unit scale, which also realigns cells kept from the old layout.
        for (int i = 0; i < m_Row; ++i)
        {
            for (int j = 0; j < m_Column; ++j)
            {
                GameObject gameObject = m_Cells[(j) + (i) * m_Column];
                if (gameObject != null)
                {
                    gameObject.transform.parent = m_Root.transform;
                    gameObject.transform.localPosition = new Vector3(m_Horizontal * j, m_Vertical * i, 0);
                    gameObject.transform.localScale = Vector3.one;
                }
            }
        }
    }

    public void ResizeWithScrollAndClip(int size, ScrollArea scroll, ClippingMask clipping, RefreshMethod build)
    {
        // Tears down the old grid so Resize builds from scratch with the new capacity. After that,
        // each scroll rebuilds the visible items from the clipping mask's current bounds.
        Dispose();
        Resize(size);
        scroll.Clear();
        scroll.onScroll = (s) => {
            Refresh(clipping.bounds, build);
        };
        // Invoked once directly so the items are filled before the first scroll.
        scroll.onScroll(scroll);
    }

    //----------------------------------------------------

    public bool Refresh(Bounds view, RefreshMethod build)
    {
        // Refresh serves scrolling mode only. It returns false in full mode, when there are no
        // cells, or when the items lack IBounds.
        if (m_Capacity == 0 || m_Cells == null || m_Cells.Length == 0)
        {
            return false;
        }

        Vector3 pos = m_Root.transform.position;
        // Work is skipped unless the layout is dirty or the root has moved since the last call.
        if (m_Dirty || m_Scroll != pos)
        {
            int offsetX = 0;
            int offsetY = 0;

            int boundary = count;
            // 查找显示区域内的第一个元素的起始点
            IBounds bounds = m_Cells[0].transform.GetChild(0).GetComponent<IBounds>();
            if (bounds == null)
            {
                Debug.LogWarning("GridAnchor::Refresh require item inherited IBounds");
                return false;
            }
            // Cell 0 serves as a probe, moved through the slot positions in row-major order until
            // its item intersects the view. Its old position is saved so it can be restored if
            // nothing is rebuilt. If no slot intersects, both offsets stay 0.
            Vector3 prev = m_Cells[0].transform.localPosition;
            for (int i = 0; i < boundary; ++i)
            {
                int tr = i / m_Column;
                int tc = i % m_Column;
                m_Cells[0].transform.localPosition = new Vector3(m_Horizontal * tc, m_Vertical * tr, 0);
                if (view.Intersects(bounds.bounds))
                {
                    offsetX = tc;
                    offsetY = tr;
                    break;
                }
            }

            // 将显示区域内的元素移动进一步重建
            if (m_Dirty || m_OffsetX != offsetX || m_OffsetY != offsetY)
            {
                // Each built cell keeps its place within the small block and is shifted by the
                // offset. Example: with 4 columns, capacity 8 and the first visible slot at i = 9
                // (row 2, column 1), cell 5 (row 1, column 1) moves to column 2, row 3. It is
                // built for flat index 14 if that is below count.
                int c = Mathf.Min(m_Cells.Length, m_Capacity);
                for (int i = 0; i < c; ++i)
                {
                    int r = i / m_Column;
                    int col = i % m_Column;
                    GameObject cell = m_Cells[(col) + (r) * m_Column];
                    if (cell != null)
                    {
                        cell.transform.localPosition = new Vector3(m_Horizontal * (col + offsetX), m_Vertical * (r + offsetY), 0);
                        if (build != null)
                        {
                            int index = (col + offsetX) + (r + offsetY) * m_Column;
                            // Slots past the end of the grid are moved but not passed to build.
                            if (index < boundary)
                            {
                                build(this, cell.transform.GetChild(0).gameObject, col + offsetX, r + offsetY);
                            }
                        }
                    }
                }
            }
            else
            {
                // The offsets are unchanged, so only the probe cell needs its position back.
                m_Cells[0].transform.localPosition = prev;
            }
            m_Scroll = pos;
            m_OffsetX = offsetX;
            m_OffsetY = offsetY;
            m_Dirty = false;
        }
        return true;
    }

    /// <summary>
    /// Forces the next Refresh to reposition and rebuild every cell even when nothing has scrolled.
    /// </summary>
    public void Dirty()
    {
        m_Dirty = true;
    }

    /// <summary>
    /// Leaves the component with no root and no cells. The zeroed built size sends the next Resize
    /// down its first-build path.
    /// </summary>
    public void Dispose()
    {
        // Initialize
        m_Capacity = 0;
        m_Scroll = Vector3.zero;
        m_Dirty = false;

        // Delete Root
        if (m_Root != null)
        {
            DestroyImmediate(m_Root);
        }
        m_Root = null;

        // Delete Cell
        if (m_Cells != null)
        {
            // Cells already destroyed along with the root compare equal to null and are skipped.
            for (int i = 0; i < m_Cells.Length; ++i)
            {
                if (m_Cells[i] != null)
                {
                    DestroyImmediate(m_Cells[i]);
                }
            }
        }
        m_Cells = null;
        m_CellColumn = 0;
        m_CellRow = 0;
    }
}
