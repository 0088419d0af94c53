/*
 * Fills the notice popup with each message's date and text on separate lines. It then sets the
 * scroll range to the part of the text that is taller than the clip area.
 */
using UnityEngine;

/// <summary>
/// お知らせ表示ポップアップ.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Infomation")]
public class PopupItemInfomation : PopupItem
{
	/// <summary>
	/// メッセージ.
	/// </summary>
	[SerializeField]
	private LabelText2D m_Message;

	/// <summary>
	/// スクロール.
	/// </summary>
	[SerializeField]
	private ScrollArea m_Scroll;

	/// <summary>
	/// クリップ.
	/// </summary>
	[SerializeField]
	private ClippingMask m_Clip;

    /// <summary>
    /// 表示アニメ完了.
    /// </summary>
    protected override void OnAnimeShown()
    {
        base.OnAnimeShown();
    }

    /// <summary>
    /// 非表示アニメ完了.
    /// </summary>
    protected override void OnAnimeHidden()
    {
        base.OnAnimeHidden();
    }

    /// <summary>
    /// 閉じるボタンをクリック.
    /// </summary>
    protected override void OnClickClose()
    {
		base.OnClickClose();
    }

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Ready(NetworkService.ParamInfomation param)
	{
		m_Message.text = string.Empty;
		for (int ii = 0; ii < param.message; ++ii)
		{
			m_Message.text += param.messagedate[ii] + "\n";
			m_Message.text += param.messagetext[ii] + "\n";
		}

		// Sizes are measured with the popup at unit scale.
		transform.localScale = Vector3.one;
		var labelSize = m_Message.textSize;
		var clipSize = m_Clip.bounds.size;
		float scrollRange = 0f;
		if (labelSize.y >= clipSize.y)
		{
			// The range is the overflow plus 15 units of padding: text 400 high in a 300 clip
			// gives 115, and text that fits gives 0.
			scrollRange = labelSize.y - clipSize.y + 15f;
		}

		// 紐付け.
		m_Scroll.control.transform.localPosition = Vector3.zero;
		m_Scroll.control.verticalTo = scrollRange;
		m_Scroll.Clear();
	}
}
