/*
 * Lists coin products bought with jewels, laid out from a shop parameter that ReadyAsync fetches
 * and Ready reads back. Clicking a row asks for confirmation and then calls the coin-buy API.
 * Success saves the returned parameter, refreshes the header and shows a result dialog. A jewel
 * shortage offers the jewel purchase popup, and other errors show a failure dialog. Update keeps
 * the jewel counter equal to the global jewel count.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item JemTrade")]
public class PopupItemJemTrade : PopupItem
{
    // parameter
    private NetworkService.ParamCoinShop m_Parameter;

	// Background
	[SerializeField]
	private HUDContext		m_Context;
	// Products
	[SerializeField]
	private GridAnchor	 	m_Products;
	[SerializeField]
    private ScrollArea      m_Scroll;
    [SerializeField]
    private ClippingMask    m_Clipping;

	// Jewels
	[SerializeField]
	private NumberSprite2D	m_Jewels;

    private void Update()
	{
		// Comparing first means Apply runs only on frames where the jewel count changed.
		if (m_Jewels.value != GlobalInstance.currency.jewel)
		{
			m_Jewels.value = GlobalInstance.currency.jewel;
			m_Jewels.Apply();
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
	protected virtual void OnClickProducts( GameObject item )
	{
		JemTradeItem component = item.GetComponent<JemTradeItem>();
		// Clicks do nothing before Ready has loaded a shop parameter or on objects without a
		// JemTradeItem.
		if (component == null || m_Parameter == null) return;

		PopupController.UndoPoint();
        PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION7"), ContentService.Utility.Text("POP_OK_COIN", component.price, component.exchange),
		() =>
		{
			NetworkService.APICoinBuy(component.product,
			() =>
			{
				var parameter = NetworkService.GetParameter<NetworkService.ParamCoinBuy>();
				// COIN 관련
				SaveService.Utility.Save(parameter);
				UIController.Notificate(HeaderNotice.Refresh);
					PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION7"), ContentService.Utility.Text("POP_OK_COINBOUGHT"));
			},
			() =>
			{
				ServerTypes.Error error = NetworkService.GetError();
				if (error == ServerTypes.Error.JewelEmpty)
				{
					// 일반 젬 부족의 경우엔 젬구입화면을 안내한다.
					NetworkService.OpenJewelEmpty(() => { PopupController.ShowJemBuy(); },
															() => {} );
				}
				else
				{
					NetworkService.OpenFailed(null);
				}
			});
		},
		() =>
		{

		});
	}
	private void OnScrollItems( GridAnchor grid, GameObject item, Int32 column, Int32 row )
	{
        JemTradeItem component = item.GetComponent<JemTradeItem>();

        component.identity = row;
		// Without a parameter, row n shows placeholder values (n+1)*10 and (n+1)*100, so row 2
		// shows 30 and 300, with product 0.
		component.product = 0;
		// 버튼 클릭 이벤트 등록
		component.clicked = OnClickProducts;
		// default items
		component.SetItem((row + 1) * 10, (row + 1) * 100);

		if (m_Parameter != null)
		{
			component.product = m_Parameter.shopproduct[row];
			component.SetItem(m_Parameter.shopprice[row], m_Parameter.shopnum[row]);
		}
	}

	#endregion

    private void Build()
	{
        // default value
        Int32 count = 10;
        // Without a parameter, 10 placeholder rows are built.
        if (m_Parameter != null)
        {
            count = m_Parameter.shop;
        }
        
        // 5개 이상부터 스크롤 처리
        m_Scroll.control.verticalTo = 0f;
        if (count >= 5)
        {
            // With 10 rows and a vertical spacing of 90, the scroll range is 5 * 90 + 88 = 538.
            m_Scroll.control.verticalTo = (count - 5) * Mathf.Abs(m_Products.vertical) + 88f;
        }

        m_Products.item.SetActive(false);
		m_Products.row = count;
		m_Products.column = 1;
        m_Products.ResizeWithScrollAndClip(6, m_Scroll, m_Clipping, OnScrollItems);

		m_Jewels.value = GlobalInstance.currency.jewel;
		m_Jewels.Apply ();
    }

    public void Ready()
    {
        // Reads the parameter stored by the APICoinShop call in ReadyAsync, so that call is
        // expected to have completed first.
        m_Parameter = NetworkService.GetParameter<NetworkService.ParamCoinShop>();
        Build();
    }
    public static void ReadyAsync(UnityAction successeed)
    {
        // successeed runs only when the shop request succeeds; on failure only the failure dialog
        // opens.
        NetworkService.APICoinShop(() =>
        {
            successeed.SafeInvoke();
        },
        () => {
            NetworkService.OpenFailed(null);
        });
    }
}
