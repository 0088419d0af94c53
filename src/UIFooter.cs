/*
 * Drives the UI footer: it slides itself vertically and shows one of five mode-specific
 * sub-footers. `mode` deactivates every sub-footer and then activates the one matching the string.
 * The Myroom, Maid and Chara modes also call that sub-footer's Ready. Notificate sends each
 * FooterNotice to the sub-footer that handles it. Appear and Disappear only set a direction.
 * OnUpdate then moves the footer over the following frames.
 */
using UnityEngine;

//
// UI フッタ
//
[AddComponentMenu("Scripts/Game Main/Sub Scene/UI Footer")]
public class UIFooter : BaseBehaviour
{
    /// <summary>
    /// Slide direction: 1 rises to y = 0, -1 sinks to y = -500, 0 means idle.
    /// </summary>
    private int m_View;
    [SerializeField]
    private UIFooterMyroom m_Myroom;
    [SerializeField]
    private UIFooterMaid m_Maid;
    [SerializeField]
    private UIFooterLady m_Lady;
    [SerializeField]
    private UIFooterPuzzle m_Puzzle;
    [SerializeField]
    private UIFooterGacha m_Gacha;

    //
    // スタート
    //
    protected override void OnStart()
    {
        m_View = 0;
    }

    //
    // 更新
    //
    protected override void OnUpdate()
    {
        if(m_View != 0)
        {
            var y = transform.localPosition.y;

            if(m_View == 1)
            {
                // At 3000 units per second a full slide from -500 to 0 takes about 0.17 s. At a
                // deltaTime of 0.016 that is about 48 units per frame, clamped on the last step.
                y += TimeService.deltaTime * 3000.0f;

                if(y >= 0.0f)
                {
                    y = 0.0f;
                    m_View = 0;
                }
            }
            else if(m_View == -1)
            {
                y -= TimeService.deltaTime * 3000.0f;

                if(y <= -500.0f)
                {
                    y = -500.0f;
                    m_View = 0;
                }
            }

            transform.localPositionSetY(y);
        }
    }

    public UIHeader header
    {
        set;
        get;
    }

    public string mode
    {
        set
        {
            // All five are switched off first, so an unrecognised mode string leaves the footer
            // with no sub-footer active.
            m_Myroom.gameObject.SetActive(false);
            m_Maid.gameObject.SetActive(false);
            m_Lady.gameObject.SetActive(false);
            m_Puzzle.gameObject.SetActive(false);
            m_Gacha.gameObject.SetActive(false);

            switch(value)
            {
            case "Myroom":
                m_Myroom.gameObject.SetActive(true);
                m_Myroom.Ready();
                break;
            case "Maid":
                m_Maid.gameObject.SetActive(true);
                m_Maid.Ready();
                break;
            case "Chara":
                m_Lady.gameObject.SetActive(true);
                m_Lady.Ready();
                break;
            case "Play":
                m_Puzzle.gameObject.SetActive(true);
                break;
            case "Gacha":
                m_Gacha.gameObject.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// Puzzle is checked before Gacha; any other active sub-footer reports false.
    /// </summary>
    public bool buttondisable
    {
        get
        {
            if(m_Puzzle.gameObject.activeSelf)
            {
                return m_Puzzle.disable;
            }
            else if(m_Gacha.gameObject.activeSelf)
            {
                return m_Gacha.disable;
            }
            else
            {
                return false;
            }
        }
    }

    //
    // 通知
    //
    public int Notificate(FooterNotice notice, params object[] arguments)
    {
        switch(notice)
        {
        // Returns 0 at once although the slide itself finishes over later frames.
        case FooterNotice.Appear:
            m_View = 1;
            return 0;
        case FooterNotice.Disappear:
            m_View = -1;
            return 0;
        case FooterNotice.MyroomNotice:
            return m_Myroom.Notificate(notice, arguments);
        case FooterNotice.RouletteAwake:
        case FooterNotice.RouletteRotate:
        case FooterNotice.RouletteFixed:
        case FooterNotice.RouletteFixedTrial:
        case FooterNotice.RouletteIsRetry:
        case FooterNotice.RoulettePrice:
            return m_Puzzle.Notificate(notice, arguments);
        case FooterNotice.GachaPrice:
        case FooterNotice.GachaStart:
            return m_Gacha.Notificate(notice, arguments);
        case FooterNotice.LadyBack:
            return m_Lady.Notificate(notice, arguments);
        }

        // Any notice not listed above returns -1.
        return -1;
    }
}
