/*
 * Fills the prize popup from a jewel box entry: the item image, plus a text built from the item's
 * name and the box's present count.
 */
using UnityEngine;

/// <summary>
/// イベント宝箱獲得ポップアップ.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item EventGet")]
public class PopupItemEventGet : PopupItem
{
	/// <summary>
	/// 報酬イメージ.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_Prize;

	/// <summary>
	/// ラベル.
	/// </summary>
	[SerializeField]
	private LabelText2D m_Text;

    /// <summary>
    /// 初期化.
    /// </summary>
	public void Ready(PopupItemEventGetItem item)
	{
		m_Prize.sprite = ContentService.Utility.ItemImage(item.present);
		m_Text.text = ContentService.Utility.Text("POP_GACHAPRIZE", ContentService.Utility.ItemName(item.present), item.presentcount);
	}
}
