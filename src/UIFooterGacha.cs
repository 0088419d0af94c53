/*
 * Gacha footer. Its first button latches a start request that the GachaStart notice consumes. Its
 * second button moves to the Myroom scene. Consuming the request puts the footer in mode 1, which
 * keeps every button disabled until a GachaPrice notice resets the mode to 0 and shows the price.
 */
using UnityEngine;

//
// UI フッタ ガチャ
//
[AddComponentMenu("Scripts/Game Main/Sub Scene/UI Footer Gacha")]
public class UIFooterGacha : MonoBehaviour
{
    /// <summary>
    /// 0 is idle and 1 is a running gacha; only the notices change it.
    /// </summary>
    private int m_Mode;

    [SerializeField]
    private ButtonSprite2D[] m_Buttons;

    [SerializeField]
    private BaloonItem m_HintStart;

    [SerializeField]
    private LabelText2D m_GachaPrice;

    public bool disable
    {
        private set;
        get;
    }

    public bool isStart
    {
        private set;
        get;
    }

    //
    // 更新
    //
    private void Update()
    {
        // Recomputed every frame, so button locks follow popup visibility without explicit
        // notices.
        var buttondisable = PopupController.activate && PopupController.visible;

        m_Buttons.SafeIterate((i, it) =>
        {
            it.disable = buttondisable || m_Mode == 1;
        });

        // UIFooter.buttondisable reads this while the gacha footer is active.
        disable = m_Mode == 1;
    }

    //
    // ボタン押下
    //
    private void OnClickButtons(GameObject arg)
    {
        string next = string.Empty;

        switch(m_Buttons.SafeFindIndex((it) => it.gameObject == arg))
        {
        case 0:
            isStart = true;
            break;
        case 1:
            MyroomScene.ChangeAsync(this);
            break;
        }

        if(SceneService.activate != next && !string.IsNullOrEmpty(next))
        {
            TransisionController.Show(() =>
            {
                SceneService.Reset(next);
                TransisionController.Hide();
            });
        }
    }

    private void OnSingleClickRetry(GameObject arg)
    {
    }

    private void OnDoubleClickRetry(GameObject arg)
    {
    }

    private int NotificateGachaPrice(int price)
    {
        m_Mode = 0;
        m_GachaPrice.text = price.ToString();

        return 0;
    }

    /// <summary>
    /// Returns 1 only once per button press: the latch is cleared and the footer locks until the
    /// next GachaPrice notice.
    /// </summary>
    private int NotificateGachaStart()
    {
        if(isStart)
        {
            m_Mode = 1;
            isStart = false;
            return 1;
        }

        return 0;
    }

    //
    // 通知
    //
    public int Notificate(FooterNotice notice, params object[] arguments)
    {
        switch(notice)
        {
        case FooterNotice.GachaPrice:
            // The first argument must be a boxed int; anything else makes the cast throw, and an
            // empty argument list throws on the index.
            return NotificateGachaPrice((int)arguments[0]);
        case FooterNotice.GachaStart:
            return NotificateGachaStart();
        }

        return -1;
    }
}
