using UnityEngine;

/// <summary>
/// クリアアイテムポップアップ.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Gacha")]
public class PopupItemGacha : PopupItem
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
	public void Ready(int kind, int id, int num)
	{
		// Only id and num affect what is shown.
		m_Prize.sprite = ContentService.Utility.ItemImage(id);
		m_Text.text = ContentService.Utility.Text("POP_GACHAPRIZE", ContentService.Utility.ItemName(id), num);
	}
}
