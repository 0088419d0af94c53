/*
 * A retry popup whose only added behaviour is showing a retry price, both in the caption text and
 * as a number.
 */
using UnityEngine;

using static ContentService;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Retry")]
public class PopupItemRetry : PopupItem
{
	[SerializeField]
	private LabelText2D m_Label;
	[SerializeField]
	private NumberSprite2D m_Price;

	protected override void OnAnimeShown ()
	{
		base.OnAnimeShown ();
	}

	protected override void OnAnimeHidden ()
	{
		base.OnAnimeHidden ();
	}

	protected override void OnClickClose ()
	{
		base.OnClickClose ();
	}

	protected override void OnClickButtons (GameObject item)
	{
		base.OnClickButtons (item);
	}

	public void Ready(int price)
	{
		// The same price feeds the localized caption as its argument and the number sprite, so the
		// two always match.
		m_Label.text = Utility.Text ("POP_PUZZLE_RETRY", price);
		m_Price.value = price;
	}
}
