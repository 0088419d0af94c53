/*
 * Fills a rank-up popup with the current and next rank and turns on each assigned bonus object;
 * the overrides only forward to PopupItem.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item RankUP")]
public class PopupItemRankUP : PopupItem
{
	[SerializeField]
	private NumberSprite2D	m_RankNow;
	[SerializeField]
	private NumberSprite2D	m_RankNext;

	[SerializeField]
	private GameObject	m_BonusDecorate;
	[SerializeField]
	private GameObject	m_BonusAccessory;
	[SerializeField]
	private GameObject	m_BonusHearts;

	#region 버튼

	override protected void OnAnimeShown()
	{
		base.OnAnimeShown();
	}
	override protected void OnAnimeHidden()
	{
		base.OnAnimeHidden();
	}
	override protected void OnClickClose()
	{
		base.OnClickClose();
	}
	override protected void OnClickButtons(GameObject item)
	{
		base.OnClickButtons(item);
	}

	#endregion

    public void Ready(Int32 nowrank, Int32 rankuped)
    {
        m_RankNow.value = nowrank;
        m_RankNext.value = rankuped;

		// Each bonus object is null-checked, so a popup without some of them still works, and
		// every one that is present is shown.
		if (m_BonusDecorate != null)
		{
			m_BonusDecorate.SetActive(true);
		}
		if (m_BonusAccessory != null)
		{
			m_BonusAccessory.SetActive(true);
		}
		if (m_BonusHearts != null)
		{
			m_BonusHearts.SetActive(true);
		}
    }
}
