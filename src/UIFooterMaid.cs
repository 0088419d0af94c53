/*
 * Maid footer. One button changes to the Myroom scene. The other covers the screen, changes to the
 * chara scene under the cover and then uncovers it.
 */
using UnityEngine;

//
// UI フッタ メイド
//
[AddComponentMenu("Scripts/Game Main/Sub Scene/UI Footer Maid")]
public class UIFooterMaid : MonoBehaviour
{
    [SerializeField]
    private ButtonSprite2D[] m_Buttons;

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
        switch(m_Buttons.SafeFindIndex((it) => it.gameObject == arg))
        {
        case 0:
            MyroomScene.ChangeAsync(this);
            break;
        case 1:
            // The scene change is deferred into the Show callback so it happens only while the
            // transition covers the screen.
            TransisionController.Show(() =>
            {
                CharaScene.Change();
                TransisionController.Hide();
            });
            break;
        }
    }

    public void Ready()
    {
    }
}
