/*
 * Fills a maid profile popup from a MaidSelect. Rank, experience and tiara values come from global
 * maid arrays indexed by the maid type's offset from Red. Bomb, drop and profile text come from
 * asset bundle lookups keyed by maid and rank. The measured height of the profile text sets how
 * far the scroll area can move.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item MaidProfile")]
public class PopupItemMaidProfile : PopupItem
{
	// Picture
	[SerializeField]
    private SpriteRenderer m_Maid;
	// Profile
	[SerializeField]
    private LabelText2D m_Text;
    [SerializeField]
    private ScrollArea m_Scroll;

    // --------------------------------
    // 수치 특성

    // Rank
    [SerializeField]
    private NumberSprite2D m_Rank;
	// Exp
	[SerializeField]
	private NumberSprite2D	m_Exp;
	[SerializeField]
	private NumberSprite2D	m_ExpNext;
	// Tiara
	[SerializeField]
	private NumberSprite2D	m_Pt;
	[SerializeField]
	private NumberSprite2D	m_PtNeed;
    
	// Bomb Effect
	[SerializeField]
	private LabelText2D		m_BombTimer;
	[SerializeField]
	private LabelText2D		m_BombEffect;
	[SerializeField]
	private LabelText2D		m_MaidropName;
	[SerializeField]
	private LabelText2D		m_MaidropEffect;

	// --------------------------------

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
	override protected void OnClickButtons( GameObject item )
	{
		base.OnClickButtons(item);
	}

	#endregion

	public void Ready( MaidSelect maid )
	{
        // The GlobalInstance.maid arrays are indexed by this offset from MaidType.Red.
        Int32 index = maid.maid - MaidType.Red;
		Int32 rank = GlobalInstance.maid.rank[index];

        // --------------------
        // 시녀 프로필 정보
        m_Maid.sprite = maid.face;
        // Rank
        m_Rank.value = rank;
		// Graph
		m_Exp.value = GlobalInstance.maid.exp[index];
		m_ExpNext.value = GlobalInstance.maid.expmax[index];

        // 티아라 소화 상태
        m_Pt.value = maid.tiara;
        m_PtNeed.value = maid.tiaramax;

        // --------------------
        // Bomb 정보
        MaidParamResource.Bomb bomb = AssetBundleService.Utility.MaidBomb(maid.maid, rank);
		// bomb.time is a number of seconds; 95 shows as "01:35". The cast of TotalMinutes drops
		// fractions, so 3600 seconds shows as "60:00".
		TimeSpan bombtimer = new TimeSpan(0, 0, bomb.time);
        m_BombTimer.Refresh(String.Format("{0:D2}:{1:D2}", (Int32)bombtimer.TotalMinutes, bombtimer.Seconds));
        m_BombEffect.Refresh(bomb.drop);
        String maiddropname;
        String maiddropdesc;
        AssetBundleService.Utility.MaidDrop(maid.maid, out maiddropname, out maiddropdesc);
        m_MaidropName.text = maiddropname;
        m_MaidropEffect.text = maiddropdesc;

		// Profile
		var prof = AssetBundleService.Utility.MaidProf(maid.maid, rank);
        // 스케일 한번 적용하고
        transform.lossyScaleSet(Vector3.one);
        // 텍스트 적용후
		m_Text.text = prof.text;
        // 딱 맞도록 Size 취득해서
        Single textsize = m_Text.textSize.y;
        // 팝업 범위를 넘어서면 포지션 부여
        if (textsize >= 318f)
        {
            // Text of height 400 gives 400 - 318 + 15 = 97 of scroll range; anything under 318
            // gives none.
            m_Scroll.control.verticalTo = (textsize - 318f + 15f);
        }
        else
        {
            m_Scroll.control.verticalTo = 0;
        }
        // 스크롤 클리어로 초기화
        m_Scroll.Clear();
	}
}
