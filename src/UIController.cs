/*
 * Owns the UI scene that holds a camera, a header and a footer, and exposes it through static
 * members. The single component registers itself in OnAwake and starts with all three objects
 * hidden. Show and Hide switch them on or off together. `mode` and the Notificate overloads
 * forward to the header or the footer. Those calls return -1 when the scene is not loaded.
 */
using UnityEngine;

//
// UI コントローラ
//
[AddComponentMenu("Scripts/Game Main/Sub Scene/UI Controller")]
public class UIController : BaseBehaviour
{
    //
    // シーン
    //
    private static string scene = "UI";

    private static UIController instance;

    public static bool activate
    {
        set
        {
            if(value)
            {
                if(instance == null)
                    SceneService.Push(scene);
            }
            else
            {
                if(instance != null)
                    SceneService.Pull(scene);
            }
        }
        get
        {
            return instance != null;
        }
    }

    /// <summary>
    /// Reports only the header's own active flag; the renderer and footer are assumed to follow it
    /// because Show and Hide toggle all three together.
    /// </summary>
    public static bool visible
    {
        get
        {
            var it = instance;
            return it != null ? it.m_Header.gameObject.activeSelf : false;
        }
    }

    /// <summary>
    /// The static copy keeps the last mode even after the instance is destroyed, while the setter
    /// also pushes it to the header and footer of the live instance.
    /// </summary>
    public static string mode
    {
        set
        {
            _mode = value;
            instance.m_Header.mode = value;
            instance.m_Footer.mode = value;
        }

        get { return _mode; }
    }

    private static string _mode;

    [SerializeField]
    private Camera m_Renderer;
    [SerializeField]
    private UIHeader m_Header;
    [SerializeField]
    private UIFooter m_Footer;

    //
    // スタート前無効効果初期
    //
    protected override void OnAwake()
    {
        instance = this;
        dontDestroyOnLoad = true;

        m_Renderer.gameObject.SetActive(false);
        m_Header.gameObject.SetActive(false);
        m_Footer.gameObject.SetActive(false);
        // Cross-links header and footer so each can reach the other without going through this
        // controller.
        m_Header.footer = m_Footer;
        m_Footer.header = m_Header;
    }

    //
    // 破棄
    //
    protected override void OnTerminate()
    {
        instance = null;
    }

    public static void Show()
    {
        if(activate)
        {
            var it = instance;
            it.m_Renderer.gameObject.SetActive(true);
            it.m_Header.gameObject.SetActive(true);
            it.m_Footer.gameObject.SetActive(true);
        }
    }

    public static void Hide()
    {
        if(activate)
        {
            var it = instance;
            it.m_Renderer.gameObject.SetActive(false);
            it.m_Header.gameObject.SetActive(false);
            it.m_Footer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns whatever the header returns, or -1 when the UI scene is not active; the footer
    /// overload below follows the same rule.
    /// </summary>
    public static int Notificate(HeaderNotice notice, params object[] arguments)
    {
        if(activate)
        {
            var it = instance;
            return it.m_Header.Notificate(notice, arguments);
        }

        return -1;
    }

    public static int Notificate(FooterNotice notice, params object[] arguments)
    {
        if(activate)
        {
            var it = instance;
            return it.m_Footer.Notificate(notice, arguments);
        }

        return -1;
    }
}
