/*
 * Draws a gauge by cropping the source sprite's pixel rectangle to a fraction and handing that
 * region to the object's SpriteRenderer as a newly created sprite. Awake finds or adds the
 * renderer and reads the sprite's texture, rect and anchor. The value, max and amount setters call
 * Apply, which marks the gauge changed and runs Update at once. Update rebuilds only while
 * m_Changed is set, so frames with no change create no new sprite. The crop keeps the side
 * matching the sprite's pivot, so the bar shrinks toward its pivot.
 */
using UnityEngine;

[AddComponentMenu("GameFramework HUD/GaugeSprite2D")]
[ExecuteInEditMode]
public
class GaugeSprite2D : HUDBehaviour
{
    // Properties ===============================================

    public override Color color { get { return m_Color; } }
    public Sprite sprite { get { return m_Sprite; } }
    public int value { get { return m_Value; } set { m_Value = value; Apply();} }
    public int max { get { return m_Max; } set { m_Max = value; Apply();} }
    /// <summary>
    /// The getter divides by m_Max and the setter truncates: with max 100, setting 0.375 stores
    /// value 37, and reading it back gives 0.37.
    /// </summary>
    public float amount { get { return (float)m_Value / (float)m_Max; } set { m_Value = (int)(m_Max * value); Apply();} }

    // Variables ================================================

    [SerializeField, HideInInspector] private SpriteRenderer m_Renderer;
    [SerializeField, Observe("OnValidateSprite"),]
    private Sprite m_Sprite;
    [SerializeField, Observe("OnValidateColor")]
    private Color m_Color = Color.white;
    [SerializeField, Observe("OnValidateValue")]
    private int m_Value = 100;
    [SerializeField, Observe("OnValidateValue")]
    private int m_Max = 100;
    private Texture2D m_Texture;
    private int m_Anchor;
    private Rect m_Rect;
    private bool m_Changed;

    // MonoBehaviour ============================================

    void Awake()
    {
        RequiredComponents();
        // m_Changed is forced true whatever RefreshParameter found, so the first Update that has
        // both a renderer and a sprite builds the gauge.
        RefreshParameter();
        m_Changed = true;
    }

    void Update()
    {
        if (m_Renderer == null || m_Sprite == null)
        {
            return;
        }
        if (m_Changed)
        {
            bool horizon = true;
            bool vertical = true;
            // Horizon and vertical say which axes shrink with the fill: anchors 2 and 8 shrink
            // only the height, 4 and 6 only the width, and the rest both.
            MoveFlag(m_Anchor, out horizon, out vertical);

            Rect rect = new Rect();
            // Example: a 200 by 40 rect, anchor 4, and MathHelper.Amount01 giving 0.5 make the
            // width 100 and keep the height 40. x stays at m_Rect.x, and the middle-row branch
            // below adds zero to y.
            float amount = MathHelper.Amount01(m_Value, 0, m_Max);
            rect.width = m_Rect.width * (horizon ? amount : 1f);
            rect.height = m_Rect.height * (vertical ? amount : 1f);
            // Right-column anchors move x right by the lost width so the right edge stays put.
            // Center-column anchors split the loss, and left-column anchors keep x.
            if (m_Anchor == 3 || m_Anchor == 6 || m_Anchor == 9)
            {
                rect.x = m_Rect.x + (m_Rect.width - rect.width);
            }
            else if (m_Anchor == 2 || m_Anchor == 5 || m_Anchor == 8)
            {
                rect.x = m_Rect.x + (m_Rect.width - rect.width) / 2f;
            }
            else
            {
                rect.x = m_Rect.x;
            }
            // Sprite rect y counts up from the texture bottom, so bottom-row anchors keep y and
            // top-row anchors add the lost height to hold the top edge fixed.
            if (m_Anchor == 7 || m_Anchor == 8 || m_Anchor == 9)
            {
                rect.y = m_Rect.y;
            }
            else if (m_Anchor == 4 || m_Anchor == 5 || m_Anchor == 6)
            {
                rect.y = m_Rect.y + (m_Rect.height - rect.height) / 2f;
            }
            else
            {
                rect.y = m_Rect.y + (m_Rect.height - rect.height);
            }

            // Each rebuild creates a fresh Sprite, so the one on the renderer is destroyed first
            // to keep generated sprites from piling up.
            if (m_Renderer.sprite != null)
            {
                DestroyImmediate(m_Renderer.sprite);
            }

            Sprite sprite = Sprite.Create(m_Texture, rect, SpritePivot(m_Anchor), m_Sprite.pixelsPerUnit);
            if (sprite != null)
            {
                sprite.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
            }
            m_Renderer.sprite = sprite;
            m_Renderer.color = m_Color;

            m_Changed = false;
        }
    }

    void OnDestroy()
    {
        Extensions.DestoryComponents(m_Renderer);
    }

    // Private Functions ========================================

    private void RequiredComponents()
    {
        if (m_Renderer == null)
        {
            m_Renderer = gameObject.RequireComponent<SpriteRenderer>();
        }
    }

    private void RefreshParameter()
    {
        Texture2D texture = null;
        Rect rect = new Rect();
        int anchor = 0;

        if (m_Sprite != null)
        {
            texture = m_Sprite.texture;
            rect = m_Sprite.rect;
            anchor = GetAnchor(m_Sprite);
        }
        // Only a real difference in texture, rect or anchor sets m_Changed; an unchanged sprite
        // leaves the flag as it was.
        if (texture != m_Texture || rect != m_Rect || anchor != m_Anchor)
        {
            m_Changed = true;
        }

        m_Texture = texture;
        m_Rect = rect;
        m_Anchor = anchor;
    }

    private void MoveFlag(int anchor, out bool horizon, out bool vertical)
    {
        horizon = true;
        vertical = true;

        switch (anchor)
        {
            //   1 2 3
            //   4 5 6
            //   7 8 9
            case 1: horizon = true; vertical = true; break;
            case 2: horizon = false; vertical = true; break;
            case 3: horizon = true; vertical = true; break;
            case 4: horizon = true; vertical = false; break;
            case 5: horizon = true; vertical = true; break;
            case 6: horizon = true; vertical = false; break;
            case 7: horizon = true; vertical = true; break;
            case 8: horizon = false; vertical = true; break;
            case 9: horizon = true; vertical = true; break;
        }
    }

    /// <summary>
    /// Sprite bounds are local to the pivot, so the center lies opposite the pivot. A sprite
    /// extending left of its pivot (center.x &lt; 0, center.y == 0) has the pivot on its right and
    /// gives 6. center.x &gt; 0 with center.y &lt; 0 means a top-left pivot and gives 1. A center
    /// exactly at zero gives 5.
    /// </summary>
    private int GetAnchor(Sprite sprite)
    {
        if (sprite != null)
        {
            Vector3 center = sprite.bounds.center;
            if (center.x < 0 && center.y == 0)
            {
                return 6;
            }
            else if (center.x > 0 && center.y == 0)
            {
                return 4;
            }
            else if (center.x > 0 && center.y < 0)
            {
                return 1;
            }
            else if (center.x > 0 && center.y > 0)
            {
                return 7;
            }
            else if (center.x < 0 && center.y < 0)
            {
                return 3;
            }
            else if (center.x < 0 && center.y > 0)
            {
                return 9;
            }
            else if (center.x == 0 && center.y < 0)
            {
                return 2;
            }
            else if (center.x == 0 && center.y > 0)
            {
                return 8;
            }
            else
            {
                return 5;
            }
        }
        return 0;
    }

    /// <summary>
    /// Maps the 1 to 9 layout to normalized pivots with y measured up from the bottom, so 1
    /// (top-left) is (0, 1). Anchor 5, 0 and any other value fall to the center.
    /// </summary>
    private Vector2 SpritePivot(int anchor)
    {
        switch (anchor)
        {
            //   1 2 3
            //   4 5 6
            //   7 8 9
            case 1: return new Vector2(0.0f, 1.0f);
            case 2: return new Vector2(0.5f, 1.0f);
            case 3: return new Vector2(1.0f, 1.0f);
            case 4: return new Vector2(0.0f, 0.5f);
            case 6: return new Vector2(1.0f, 0.5f);
            case 7: return new Vector2(0.0f, 0.0f);
            case 8: return new Vector2(0.5f, 0.0f);
            case 9: return new Vector2(1.0f, 0.0f);
            default: return new Vector2(0.5f, 0.5f);
        }
    }

    // Public Functions ======================================

    public void Apply()
    {
        // Calling Update directly applies the change now rather than on the next frame.
        m_Changed = true; Update();
    }
}
