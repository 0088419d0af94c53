/*
 * Myroom footer with three buttons leading to the Maid, Play and Gacha scenes. It also handles a
 * notice that shows or hides a notice object. Its buttons are disabled every frame while a popup
 * is visible.
 */
using UnityEngine;

//
// UI フッタマイルーム
//
[AddComponentMenu("Scripts/Game Main/Sub Scene/UI Footer Myroom")]
public class UIFooterMyroom : MonoBehaviour
{
    [SerializeField]
    private ButtonSprite2D[] m_Buttons;

    [SerializeField]
    private GameObject m_Notice;

    //
    // 更新
    //
    private void Update()
    {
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
        string next = string.Empty;

        switch(m_Buttons.SafeFindIndex((it) => it.gameObject == arg))
        {
        // Index order of m_Buttons decides the target: 0 Maid, 1 Play, 2 Gacha; a click on an
        // object not in the array matches no case.
        case 0:
            MaidScene.ChangeAsync(this);
            break;
        case 1:
            PlayScene.ChangeAsync(this);
            break;
        case 2:
            GachaScene.ChangeAsync(this);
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

    /// <summary>
    /// The notice object mirrors the boolean argument directly; it must be a boxed bool or the cast
    /// in Notificate throws.
    /// </summary>
    private int NotificateMyroomNotice(bool active)
    {
        m_Notice.SetActive(active);

        return 0;
    }

    public void Ready()
    {
    }

    //
    // 通知
    //
    public int Notificate(FooterNotice notice, params object[] arguments)
    {
        switch(notice)
        {
        case FooterNotice.MyroomNotice:
            return NotificateMyroomNotice((bool)arguments[0]);
        default:
            break;
        }

        // Notices other than MyroomNotice return -1.
        return -1;
    }
}
