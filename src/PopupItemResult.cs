/*
 * Plays a staged reveal of a game result popup. Ready fills four score entries, two result entries
 * and the total, hides them all, sets the tiara icons from the tiara count, and resets the timer
 * and step. Update then advances m_Step every 0.4 seconds and shows the entries in order, with the
 * total last at about 2.8 seconds. A touch jumps to the end and shows everything in that frame.
 * Once m_Step passes 13, Update does nothing more.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Result")]
public class PopupItemResult : PopupItem
{
    private Single m_Timer;
    private Int32 m_Step = 0; // 0~13
    
    [SerializeField]
	private NumberSprite2D	m_Total;
    [SerializeField]
    private GridAnchor m_Score;
    [SerializeField]
    private GridAnchor m_Result;
    [SerializeField]
    private GameObject m_ResultNotTiara;
    [SerializeField]
    private SpriteRenderer[] m_ResultGetTiara;

    private void Update()
    {
        if (m_Step <= 13)
        {
            m_Timer += TimeService.deltaTime;
            if (m_Timer >= 0.4f)
            {
                m_Timer = 0f;
                // Even steps are timer ticks and odd steps show an entry. Each reveal then
                // increments again, so an entry appears every 0.4 seconds.
                m_Step++;
            }
            // 스킵
            Boolean skip = false;
            if (TouchpadService.stateDown)
            {
                // On a skip, all seven blocks below run and each increments, so m_Step ends at 20
                // and the reveal stops.
                m_Step = 13;
                skip = true;
            }
            
            // 차례차례 노출.
            if (skip || m_Step == 1)
            {
				PopupItemResultGain get0 = m_Score.element<PopupItemResultGain>(0);
                get0.gameObject.SetActive(true);
                m_Step++;
            }
            if (skip || m_Step == 3)
			{
				PopupItemResultGain get1 = m_Score.element<PopupItemResultGain>(1);
                get1.gameObject.SetActive(true);
                m_Step++;
            }
            if (skip || m_Step == 5)
			{
				PopupItemResultGain get2 = m_Score.element<PopupItemResultGain>(2);
                get2.gameObject.SetActive(true);
                m_Step++;
            }
            if (skip || m_Step == 7)
			{
				PopupItemResultGain get3 = m_Score.element<PopupItemResultGain>(3);
                get3.gameObject.SetActive(true);
                m_Step++;
            }
            if (skip || m_Step == 9)
			{
				PopupItemResultGain get4 = m_Result.element<PopupItemResultGain>(0);
                get4.gameObject.SetActive(true);
                m_Step++;
            }
            if (skip || m_Step == 11)
			{
				PopupItemResultGain get5 = m_Result.element<PopupItemResultGain>(1);
                get5.gameObject.SetActive(true);
                m_Step++;
            }
            if (skip || m_Step == 13)
            {
                m_Total.gameObject.SetActive(true);
                m_Step++;
            }
        }
    }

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
    
    public void Ready(GameResult result)
    {
        // The grid's template item is hidden; only the placed entries are used.
        m_Score.item.SetActive(false);

        // Total
        m_Total.value = result.pointget;
        m_Total.Apply();
        // Score
		PopupItemResultGain get0 = m_Score.element<PopupItemResultGain>(0);
        get0.have = result.pddelete;
		PopupItemResultGain get1 = m_Score.element<PopupItemResultGain>(1);
        get1.have = result.pdscore;
		PopupItemResultGain get2 = m_Score.element<PopupItemResultGain>(2);
        get2.have = result.pdfall;
		PopupItemResultGain get3 = m_Score.element<PopupItemResultGain>(3);
        get3.have = result.ptscore;
        // ResultExp
		PopupItemResultGain get4 = m_Result.element<PopupItemResultGain>(0);
        get4.have = result.getexp;
		PopupItemResultGain get5 = m_Result.element<PopupItemResultGain>(1);
        get5.have = result.getcoin;

        // disabled all
        m_Total.gameObject.SetActive(false);

        get0.gameObject.SetActive(false);
        get1.gameObject.SetActive(false);
        get2.gameObject.SetActive(false);
        get3.gameObject.SetActive(false);

        get4.gameObject.SetActive(false);
        get5.gameObject.SetActive(false);

        // With no tiaras, only the not-tiara object shows; otherwise one icon appears per tiara up
        // to three, so 2 shows the first two, and all three use the same sprite picked by
        // keycolor.
        if( result.ptscore == 0 )
        {
            m_ResultNotTiara.SetActive(true);
            m_ResultGetTiara[ 0 ].gameObject.SetActive(false);
            m_ResultGetTiara[ 1 ].gameObject.SetActive(false);
            m_ResultGetTiara[ 2 ].gameObject.SetActive(false);
        }
        else
        {
            m_ResultNotTiara.SetActive(false);
            m_ResultGetTiara[ 0 ].gameObject.SetActive( result.ptscore >= 1);
            m_ResultGetTiara[ 1 ].gameObject.SetActive( result.ptscore >= 2);
            m_ResultGetTiara[ 2 ].gameObject.SetActive( result.ptscore >= 3);
            m_ResultGetTiara[ 0 ].sprite = ContentService.Utility.ItemImage( ServerTypes.ITEM_PT_R + result.keycolor );
            m_ResultGetTiara[ 1 ].sprite = ContentService.Utility.ItemImage( ServerTypes.ITEM_PT_R + result.keycolor );
            m_ResultGetTiara[ 2 ].sprite = ContentService.Utility.ItemImage( ServerTypes.ITEM_PT_R + result.keycolor );
        }

        // clear
        m_Timer = 0;
        // Resetting here restarts the reveal on every Ready.
        m_Step = 0;
    }
}
