/*
 * Lady footer. Pressing its first button sets a back request that the LadyBack notice polls and
 * clears. Ready clears the flag whenever UIFooter switches to the Chara mode.
 */
using UnityEngine;

//
// UI フッタ レディ
//
[AddComponentMenu("Scripts/Game Main/Sub Scene/UI Footer Lady")]
public class UIFooterLady : MonoBehaviour
{
    [SerializeField]
    private ButtonSprite2D[] m_Buttons;

    public bool isBack
    {
        private set;
        get;
    }

    //
    // 更新
    //
    private void Update()
    {
        // Buttons are disabled every frame while a popup is active and visible.
        var buttondisable = PopupController.activate && PopupController.visible;

        m_Buttons.SafeIterate((i, it) =>
        {
            it.disable = buttondisable;
        });
    }

    //
    // ボタン押下
    //
    private void OnClickButtons(GameObject arg)
    {
        switch(m_Buttons.SafeFindIndex((it) => it.gameObject == arg))
        {
        case 0:
            isBack = true;
            break;
        }
    }

    /// <summary>
    /// Returns 1 once per press and 0 otherwise, so the poller acts on each press a single time.
    /// </summary>
    private int NotificateLadyBack()
    {
        if(isBack)
        {
            isBack = false;
            return 1;
        }

        return 0;
    }

    public void Ready()
    {
        isBack = false;
    }

    //
    // 通知
    //
    public int Notificate(FooterNotice notice, params object[] arguments)
    {
        switch(notice)
        {
        case FooterNotice.LadyBack:
            return NotificateLadyBack();
        }

        return -1;
    }
}
