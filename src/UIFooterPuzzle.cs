/*
 * Roulette footer whose three buttons are locked by a mode the roulette notices set. Mode 0
 * follows RouletteAwake, 1 follows RouletteRotate, and 2 follows RouletteFixed or
 * RouletteFixedTrial. Update recomputes every lock each frame from that mode, the trial flag and
 * popup visibility. A double click on retry latches a request that RouletteIsRetry consumes.
 */
using UnityEngine;

//
// UI フッタ パズル
//
[AddComponentMenu("Scripts/Game Main/Sub Scene/UI Footer Puzzle")]
public class UIFooterPuzzle : MonoBehaviour
{
    private int m_Mode;
    /// <summary>
    /// Set only by RouletteFixedTrial and cleared only by RouletteAwake, so it lasts through later
    /// Rotate and Fixed notices of the same round.
    /// </summary>
    private bool m_TrialMode;

    [SerializeField]
    private ButtonSprite2D[] m_Buttons;

    [SerializeField]
    private BaloonItem m_HintRetry;

    public bool disable
    {
        private set;
        get;
    }

    public bool isRetry
    {
        private set;
        get;
    }

    //
    // 更新
    //
    private void Update()
    {
        var buttondisable = PopupController.activate && PopupController.visible;

        // Button 0 opens only in mode 2 outside trial, button 1 in mode 2, and button 2 in any
        // mode but 1. For example, in mode 0 only button 2 is usable. The array needs at least
        // three entries.
        m_Buttons[0].disable = buttondisable || m_Mode == 0 || m_Mode == 1 || m_TrialMode;
        m_Buttons[1].disable = buttondisable || m_Mode == 0 || m_Mode == 1;
        m_Buttons[2].disable = buttondisable || m_Mode == 1;

        disable = m_Mode == 1;
    }

    //
    // ボタン押下
    //
    private void OnClickButtons(GameObject arg)
    {
        switch(m_Buttons.SafeFindIndex((it) => it.gameObject == arg))
        {
        case 0:
            break;
        case 1:
            break;
        case 2:
            MyroomScene.ChangeAsync(this);
            break;
        }
    }

    /// <summary>
    /// A single click only shows the hint; the retry itself needs a double click, which also hides
    /// the hint again.
    /// </summary>
    private void OnSingleClickRetry(GameObject arg)
    {
        m_HintRetry.activate = true;
    }

    private void OnDoubleClickRetry(GameObject arg)
    {
        m_HintRetry.activate = false;
        isRetry = true;
        AudioService.Play(AudioLabel.SeAgree);
    }

    private int NotificateRouletteAwake()
    {
        m_Mode = 0;
        m_TrialMode = false;
        // These direct writes match what Update computes for the new mode; Update overwrites them
        // on the next frame.
        m_Buttons[0].disable = true;
        m_Buttons[1].disable = true;
        m_Buttons[2].disable = false;
        isRetry = false;

        return 0;
    }

    private int NotificateRouletteRotate()
    {
        m_Mode = 1;
        m_Buttons[0].disable = true;
        m_Buttons[1].disable = true;
        m_Buttons[2].disable = true;

        return 0;
    }

    private int NotificateRouletteFixed()
    {
        m_Mode = 2;
        m_Buttons[0].disable = false;
        m_Buttons[1].disable = false;
        m_Buttons[2].disable = false;

        return 0;
    }

    private int NotificateRouletteFixedTrial()
    {
        // Reuses the normal fixed state and then adds the trial flag, which keeps button 0 locked.
        NotificateRouletteFixed();
        m_TrialMode = true;

        return 0;
    }

    private int NotificateRouletteIsRetry()
    {
        // Returns 1 once per double click, then clears the latch.
        if(isRetry)
        {
            isRetry = false;
            return 1;
        }

        return 0;
    }

    private int NotificateRoulettePrice(int price)
    {
        return 0;
    }

    //
    // 通知
    //
    public int Notificate(FooterNotice notice, params object[] arguments)
    {
        switch(notice)
        {
        case FooterNotice.RouletteAwake:
            return NotificateRouletteAwake();
        case FooterNotice.RouletteRotate:
            return NotificateRouletteRotate();
        case FooterNotice.RouletteFixed:
            return NotificateRouletteFixed();
        case FooterNotice.RouletteFixedTrial:
            return NotificateRouletteFixedTrial();
        case FooterNotice.RouletteIsRetry:
            return NotificateRouletteIsRetry();
        case FooterNotice.RoulettePrice:
            // The price argument is still cast, so it must be a boxed int even though the handler
            // does not use it.
            return NotificateRoulettePrice((int)arguments[0]);
        }

        return -1;
    }
}
