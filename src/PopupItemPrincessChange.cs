/*
 * Lists the outfit forms of one maid and reports the picked form through a callback. The
 * three-argument Ready stores the maid, callback and form list, picks the title, background color
 * and row background by maid color, and builds the grid. The two-argument Ready writes back the
 * new flag for the previously picked row, clears the selection and marks the rows for redraw. The
 * callback is cleared after use, so each Ready reports at most one pick.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item PrincessChange")]
public class PopupItemPrincessChange : PopupItem
{
    // Index
    private Int32 m_Index;
    // Select
    private Int32 m_Select;
    // Maid 
    private MaidType m_Maid;
    // changed
    private UnityAction<MaidType, Int32> m_Changed;
    // parameter
    private NetworkService.ParamMaidFormList m_Parameter;
    
	// BackgroundColor
	[SerializeField]
	private SpriteRenderer	m_Title;
	[SerializeField]
	private SpriteRenderer	m_Background;
    
	[SerializeField]
	private Sprite[]        m_TitleText;
	[SerializeField]
	private Color[]         m_BackgroundColor;
	[SerializeField]
	private Sprite[]        m_ProductsBackground;
   
	[SerializeField]
	private HUDContext		m_Context;
	// Products
	[SerializeField]
	private GridAnchor	 	m_Products;
	[SerializeField]
    private ScrollArea      m_Scroll;
    [SerializeField]
    private ClippingMask    m_Clipping;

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
	protected virtual void OnClickProducts( GameObject item )
	{
        // 드래그와 클릭 구분을 위해 픽셀 비교 체크
        if (GestureService.flick.magnitude >= 20f) return;

        PriformItem component = item.GetComponent<PriformItem>();
        // 선택한 것을 노테이션
		m_Select = component.identity;
        // Change invoke
        if (m_Changed != null)
        {
            m_Changed(m_Maid, component.form);
            // Cleared so later clicks report nothing until Ready supplies a new callback.
            m_Changed = null;
        }
	}
	private void OnScrollItems( GridAnchor grid, GameObject item, Int32 column, Int32 row )
    {
        PriformItem component = item.GetComponent<PriformItem>();
        
        // Rows are numbered from 1 so that m_Select 0 can mean no pick; Ready subtracts 1 to reach
        // listnew.
        component.identity = row + 1;
        component.clicked = OnClickProducts;
        // A row is highlighted when its form equals the user's current priform.
        component.select = m_Parameter.listform[row] == GlobalInstance.user.priform;
        component.notice = m_Parameter.listnew[row];
        component.SetItem(m_Parameter.listform[row], m_ProductsBackground[m_Index]);
    }

	#endregion

    private void Build()
	{
        Int32 count = m_Parameter.list;

        // 5개 초과부터 스크롤 처리
        m_Scroll.control.verticalTo = 0f;
        // Here the range starts only above 5 rows and has no extra offset: 5 rows give 0, and 7
        // rows with a spacing of 100 give 200.
        if (count > 5)
        {
            m_Scroll.control.verticalTo = (count - 5) * Mathf.Abs(m_Products.vertical);
        }
        
        m_Products.item.SetActive(false);
        m_Products.row = count;
        m_Products.column = 1;
        m_Products.ResizeWithScrollAndClip(6, m_Scroll, m_Clipping, OnScrollItems);
    }

    public void Ready(Boolean? isnew, UnityAction<MaidType, Int32> changed)
    {
        // 외형변경 갱신 대응
        m_Changed = changed;
        // 선택되어있다면, 변경전의 값을 갱신한 후 초기화 한다.(현재착용중으로 업데이트하기 위함)
        if (m_Select > 0 && m_Parameter != null)
        {
            if (isnew != null)
            {
                // With m_Select 3, this writes listnew[2], the row that was picked.
                m_Parameter.listnew[m_Select - 1] = isnew.Value;
            }
            // 선택 롤백
            m_Select = 0;
        }

        transform.localScale = Vector3.one;

        m_Products.Dirty();
        m_Scroll.onScroll.Invoke(m_Scroll);
    }
    
    public void Ready(MaidSelect maid, UnityAction<MaidType, Int32> changed, NetworkService.ParamMaidFormList param)
    {
        // 갱신 보관
        m_Maid = maid.maid;
        m_Changed = changed;
        m_Parameter = param;

        // 선택이력 초기화
        m_Select = 0;

        // 각 마이드 색상과 배경설정
        if (m_Maid == MaidType.Red)
        {
            m_Index = 0;
            m_Title.sprite = m_TitleText[0];
            m_Background.color = m_BackgroundColor[0];
        }
        else if (m_Maid == MaidType.Blue)
        {
            m_Index = 1;
            m_Title.sprite = m_TitleText[1];
            m_Background.color = m_BackgroundColor[1];
        }
        else if (m_Maid == MaidType.Green)
        {
            m_Index = 2;
            m_Title.sprite = m_TitleText[2];
            m_Background.color = m_BackgroundColor[2];
        }
        else if (m_Maid == MaidType.Yellow)
        {
            m_Index = 3;
            m_Title.sprite = m_TitleText[3];
            m_Background.color = m_BackgroundColor[3];
        }

        Build();
    }
}
