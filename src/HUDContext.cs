/*
 * Treats its subtree as a group, collecting the HUDBehaviour and SpriteRenderer components below
 * it into a reusable cache list. Color, alpha and bounds requests are then applied across those
 * entries. Traversal stops at nested HUDContext objects, which are listed themselves but manage
 * their own children. The caches flag decides whether the list is kept between calls or rebuilt
 * and released around each use by UsingCache. The nested Utility class walks the context chain to
 * test points against fixed bounds and toggles entries active by overlap.
 */
using UnityEngine;

[AddComponentMenu("GameFramework HUD/Context", -1)]
public
class HUDContext : HUDBehaviour
{
    // Types ============================================

    private class Cache
    {
        /// <summary>
        /// Either field may be null; an entry is added when at least one of the two is found on a
        /// transform.
        /// </summary>
        public HUDBehaviour hud;
        public SpriteRenderer sprites;
    }

    // Property =========================================

    public override Bounds bounds { get { return GetBounds(); } }
    public override Color color
    {
        get { return new Color(m_RGB.r, m_RGB.g, m_RGB.b, m_Alpha); }
        // Color and alpha writes are ignored unless m_Color is enabled, and a color write also
        // replaces the alpha.
        set { if (!m_Color) { return; } m_RGB = value; m_Alpha = value.a; SetColor(value); }
    }
    public override float alpha
    {
        get { return m_Alpha; }
        set { if (!m_Color) { return; } m_Alpha = value; SetAlpha(value); }
    }
    public bool caches
    {
        get
        {
            return _caches;
        }
        set
        {
            // Setting true builds the cache now and reuses it until caches is set again, so
            // children added in between are not seen. Setting false drops the references.
            _caches = value;
            if (_caches)
            {
                Caching();
                _cached = true;
            }
            else
            {
                Release();
                _cached = false;
            }
        }
    }

    // Variables ========================================

    [SerializeField, Observe("OnValidateColor")] private Color m_RGB = Color.white;
    [SerializeField, Observe("OnValidateAlpha")] private float m_Alpha = 1.0f;

    [SerializeField] private bool m_Color;
    [SerializeField] private bool m_Bounds;
    /// <summary>
    /// With m_Bounds set, bounds come from this BoundingBox if one is assigned, otherwise from
    /// m_BoundsBox through the Transformed extension.
    /// </summary>
    [SerializeField] private BoundingBox m_BoundsInstance;
    [SerializeField] private Bounds m_BoundsBox;

    /// <summary>
    /// Entry objects are reused across rebuilds. m_CacheIndex counts the valid entries at the
    /// front, and entries past it hold nulls after Release.
    /// </summary>
    private System.Collections.Generic.List<Cache> m_Caches;
    private int m_CacheIndex;
    private bool _caches;
    private bool _cached;

    // Private Functions ================================

    private void Release()
    {
        if (m_Caches != null)
        {
            for (int i = 0, r = m_Caches.Count; i < r; ++i)
            {
                // Release clears the references but keeps the entry objects, so the next Caching
                // refills them without allocating.
                m_Caches[i].hud = null;
                m_Caches[i].sprites = null;
            }
        }
        m_CacheIndex = 0;
    }

    private void Caching()
    {
        if (m_Caches == null)
        {
            m_Caches = new System.Collections.Generic.List<Cache>();
        }
        Release();
        for (int i = 0; i < transform.childCount; ++i)
        {
            _Caching(transform.GetChild(i));
        }
    }

    // Private Functions ================================

    private void _Caching(Transform transform)
    {
        HUDBehaviour hud = transform.GetComponent<HUDBehaviour>();
        SpriteRenderer sprites = transform.GetComponent<SpriteRenderer>();
        if (hud != null || sprites != null)
        {
            _CachingEntry(hud, sprites);
        }
        // A nested context is listed itself, but its children are not, so its own settings govern
        // its subtree.
        if (hud is HUDContext)
        {
            return;
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            _Caching(transform.GetChild(i));
        }
    }

    private void _CachingEntry(HUDBehaviour hud, SpriteRenderer sprite)
    {
        // Appends only when the list has no spare entry at the current index; otherwise it
        // overwrites a released entry.
        if (m_CacheIndex >= m_Caches.Count)
        {
            Cache cache = new Cache();
            cache.hud = hud;
            cache.sprites = sprite;
            m_Caches.Add(cache);
        }
        else
        {
            m_Caches[m_CacheIndex].hud = hud;
            m_Caches[m_CacheIndex].sprites = sprite;
        }
        m_CacheIndex++;
    }

    private void UsingCache(UnityEngine.Events.UnityAction invoke)
    {
        // Without a persistent cache, the tree is walked on every call and released afterwards.
        if (!_cached)
        {
            Caching();
        }

        if (m_Caches != null)
        {
            invoke();
        }

        if (!_caches)
        {
            Release();
        }
    }

    private Bounds GetBounds()
    {
        if (m_Bounds)
        {
            if (m_BoundsInstance != null)
            {
                return m_BoundsInstance.bounds;
            }
            return m_BoundsBox.Transformed(transform);
        }
        else
        {
            Bounds bounds = new Bounds();
            UsingCache(() =>
            {
                // With no entries, the result is an empty Bounds passed through Transformed with
                // this transform.
                if (m_CacheIndex >= 1)
                {
                    // An entry with only a SpriteRenderer contributes the renderer's bounds.
                    bounds = m_Caches[0].hud != null ? m_Caches[0].hud.bounds : m_Caches[0].sprites.bounds;
                    for (int i = 1, m = m_CacheIndex; i < m; ++i)
                    {
                        bounds.Encapsulate(m_Caches[i].hud != null ? m_Caches[i].hud.bounds : m_Caches[i].sprites.bounds);
                    }
                }
                else
                {
                    bounds = bounds.Transformed(transform);
                }
            });
            return bounds;
        }
    }

    private void SetColor(Color color)
    {
        UsingCache(()=>{
            // Loops over the whole list, including released entries past m_CacheIndex, whose null
            // fields the checks below skip.
            for (int i = 0, m = m_Caches.Count; i < m; ++i)
            {
                var cache = m_Caches[i];

                if (cache.hud != null)
                {
                    cache.hud.color = color;
                }
                if (cache.sprites != null)
                {
                    cache.sprites.color = color;
                }
            }
        });
    }

    private void SetAlpha(float alpha)
    {
        UsingCache(()=>{
            for (int i = 0, m = m_Caches.Count; i < m; ++i)
            {
                var cache = m_Caches[i];

                if (cache.hud != null)
                {
                    cache.hud.alpha = alpha;
                }
                if (cache.sprites != null)
                {
                    // Only the alpha channel changes; each renderer keeps its own RGB.
                    cache.sprites.color = new Color(cache.sprites.color.r, cache.sprites.color.g, cache.sprites.color.b, alpha);
                }
            }
        });
    }

    // Public Methods ===================================

    public static class Utility
    {
        private static bool _hasBounds(HUDContext context)
        {
            if (context != null)
            {
                if (context.m_Bounds)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool HasBounds(HUDContext context)
        {
            // Follows the context property upward, so any enclosing context with fixed bounds
            // makes this true.
            for (var c = context; c != null; c = c.context)
            {
                if (_hasBounds(c))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsValidateBoundsPoint(HUDContext context, Vector3 point)
        {
            // A point must lie inside every enclosing context that has fixed bounds. Contexts
            // without them are skipped, and a null context yields true.
            for (var c = context; c != null; c = c.context)
            {
                if (_hasBounds(c))
                {
                    if (c.bounds.Contains(point) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static void InactiveOutofBounds(HUDContext context)
        {
            // Only the given context's own fixed bounds count here, not those of enclosing
            // contexts.
            if (_hasBounds(context))
            {
                Bounds bounds = context.bounds;
                context.UsingCache(()=>{
                    for (int i = 0, m = context.m_Caches.Count; i < m; ++i)
                    {
                        var cache = context.m_Caches[i];

                        // When an entry has both components, the HUDBehaviour's bounds decide and
                        // the renderer is not tested.
                        if (cache.hud != null)
                        {
                            bool active = bounds.Intersects(cache.hud.bounds);
                            // SetActive runs only on a change, so entries already in the right
                            // state are left untouched.
                            if (active != cache.hud.gameObject.activeSelf)
                            {
                                cache.hud.gameObject.SetActive(active);
                            }
                        }
                        else if (cache.sprites != null)
                        {
                            bool active = bounds.Intersects(cache.sprites.bounds);
                            if (active != cache.sprites.gameObject.activeSelf)
                            {
                                cache.sprites.gameObject.SetActive(active);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Applies the same test to a caller-supplied list instead of the cache, skipping null
        /// items.
        /// </summary>
        public static void InactiveOutofBounds(HUDContext context, System.Collections.Generic.IList<HUDBehaviour> hud)
        {
            if (_hasBounds(context) && hud != null && hud.Count > 0)
            {
                Bounds bounds = context.bounds;
                for (int i = 0; i < hud.Count; ++i)
                {
                    if (hud[i] != null)
                    {
                        bool active = bounds.Intersects(hud[i].bounds);
                        if (active != hud[i].gameObject.activeSelf)
                        {
                            hud[i].gameObject.SetActive(active);
                        }
                    }
                }
            }
        }
    }
}
