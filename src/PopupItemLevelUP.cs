/*
 * Fills a level-up popup with the level number, toggles the maid and heart sections by their
 * flags, and shows the coin section only when coin is above zero.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item LevelUP")]
public class PopupItemLevelUP : PopupItem
{
	[SerializeField]
	private NumberSprite2D	m_Level;

    [SerializeField]
    private GameObject m_HeartRoot;

    [SerializeField]
    private GameObject m_CoinRoot;

    [SerializeField]
    private LabelText2D m_CoinText;

    [SerializeField]
    private GameObject m_MaidRoot;

    public void Ready(Int32 level, bool maid, bool heart, Int32 coin)
	{
        m_Level.value = level;

        m_MaidRoot.SetActive(maid);
        m_HeartRoot.SetActive(heart);

        m_CoinRoot.SetActive(coin > 0);
        // The coin text is set even when coin is 0 and its section is hidden.
        m_CoinText.text = ContentService.Utility.Text("POP_LEVELUP_GETCOIN", coin);
    }
}
