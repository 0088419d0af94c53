using UnityEngine;

/// <summary>
/// Album popup. Ready does no setup yet.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Album")]
public class PopupItemAlbum : PopupItem
{
	/// <summary>
	/// 決定ボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_Decide;

	/// <summary>
	/// 左矢印ボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_ArrowLeft;

	/// <summary>
	/// 右矢印ボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_ArrowRight;

	/// <summary>
	/// アルバムイメージ.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_Image;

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
	public void Ready()
	{
	}
}
