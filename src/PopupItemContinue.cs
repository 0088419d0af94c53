using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Continue")]
public class PopupItemContinue : PopupItem
{
	/// <summary>
	/// 進行ラベル.
	/// </summary>
	[SerializeField]
	private LabelText2D m_Label;

	/// <summary>
	/// ジュエル価格.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_Price;

	/// <summary>
	/// 動画見るボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_AdMovie;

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
	/// ボタンのいずれかをクリック.
	/// </summary>
	protected override void OnClickButtons(GameObject item)
	{
		base.OnClickButtons(item);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Ready(int price, bool movie)
	{
		// The price is shown twice, once inside the message text and once as sprite digits.
		m_Label.text = ContentService.Utility.Text("POP_PUZZLE_CONTINUE", price);
		m_Price.value = price;
		// The watch-movie button is shown only when movie is true.
		m_AdMovie.gameObject.SetActive(movie);
	}
}
