/*
 * Runs an in-app purchase popup through a state machine that Update polls every frame. On open it
 * checks for a receipt still held by PurchaseService and resumes it before the user may pick
 * anything; otherwise it waits for a product click to set m_SKU. The purchase state polls the
 * store until success, cancel or failure. The consume state sends each pending receipt to the
 * server, saves the returned parameter and consumes the receipt, then refreshes the header and
 * returns to waiting. Ready must run Build before Start, so m_Items exists when rows are filled
 * and clicked.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item JemBuy")]
public class PopupItemJemBuy : PopupItem
{
    // state machine
    private StateMachine	m_State;
    // element
    private Item[]          m_Items;
    // product
    private IAPSKU          m_SKU;

	[SerializeField]
	private HUDContext		m_Context;
	// Products
	[SerializeField]
	private GridAnchor	 	m_Products;
	[SerializeField]
    private ScrollArea      m_Scroll;
    [SerializeField]
    private ClippingMask    m_Clipping;

	private void Start()
	{
        // The handlers are registered only once, because Ready calls Start again after Build and
        // that call just restarts state 0 on the existing machine.
        if (m_State == null)
        {
            m_State = new StateMachine();
            m_State.Regist(0, UpdateStart); // Open
            m_State.Regist(1, UpdateWait); // Wait Selecting
            m_State.Regist(2, UpdatePurchase); // Purchase
            m_State.Regist(3, UpdateConsume); // Consume Common
            m_State.Regist(-1, UpdateError); // Failed
        }
        m_State.Start(0);
	}

    private void Update()
    {
		// m_State stays null until Start has run, so Update does nothing before the popup is set
		// up.
		if (m_State != null) m_State.Invoke();
	}
    
    private void UpdateStart()
    {
        // 구매의 성공을 확인후 성공 처리 시도
        if (m_State.step == 0)
        {
            // A receipt that is still held means an earlier purchase was not consumed, so it is
            // delivered through the consume state instead of letting the user buy again.
            IAPReceipt receipt = PurchaseService.Receipt();
            if (receipt == null)
            {
                m_State.Start(1);
            }
            else
            {
                // Step 1 parks this state so the restart dialog opens only once; its callback
                // moves on to consume.
                m_State.step = 1;
                NetworkService.OpenPurchaseRestart(()=> { m_State.Start(3); });
            }
        }
    }
    private void UpdateWait()
    {
        if (m_State.step == 0)
        {
            // Step 1 limits the reset to the first pass, so a click that arrives in a later frame
            // is not wiped out.
            m_State.step = 1;
            m_SKU = null;
            NetworkService.busyAuto = true;
        }
        if (m_SKU != null)
        {
            // If a receipt showed up meanwhile, Start(3) overrides the purchase; re-entering the
            // wait state afterwards clears m_SKU, so the user has to pick again.
            m_State.Start(2);

            // 구매 프로세스가 시작될 수도 있기에 재확인.
            IAPReceipt receipt = PurchaseService.Receipt();
            if (receipt != null)
            {
                // 이전 처리가 끝나지 않은 경우 구매 처리로 진입하지 않는다.
                m_State.Start(3);
            }
        }
    }
    private void UpdatePurchase()
    {
        if (m_State.step == 0)
        {
            m_State.step = 1;
            NetworkService.busyManual = true;
            // The purchase is requested once, and step 1 then polls every frame; any status other
            // than the three checked keeps the state waiting.
            PurchaseService.Purchase(m_SKU);
        }
        if (m_State.step == 1)
        {
            var status = PurchaseService.PurchaseStatus();

            if (status == IAPStatus.SUCCESSED)
            {
                m_State.Start(3);
            }
            else if (status == IAPStatus.CANCELED)
            {
                // A cancel goes straight back to waiting, with no error dialog.
                m_State.Start(1);
            }
            else if (status == IAPStatus.FAILED)
            {
                m_State.Start(-1);
            }
            // 취소와 실패의 경우도 복구원이 필요하므로 처리 분리
        }

    }
    private void UpdateConsume()
    {
        if (m_State.step == 0)
        {
            NetworkService.busyManual = true;
            IAPReceipt receipt = PurchaseService.Receipt();
            if (receipt != null)
            {
                // Step -1 matches none of the branches below, so the state idles while the server
                // call runs; success sets step 1 and failure jumps to the error state.
                m_State.step = -1;
                NetworkService.APIInAppPurchase(receipt, () =>
                {
                    var parameter = NetworkService.GetParameter<NetworkService.ParamInAppPurchase>();
                    // COIN 관련
                    SaveService.Utility.Save(parameter);
                    PurchaseService.Consume(receipt);
                    m_State.step = 1;
                },
                () =>
                {
                    m_State.Start(-1);
                });
            }
            else
            {
                // With no receipt left, step 2 runs in this same frame because its check follows
                // below.
                m_State.step = 2;
            }
        }
        if (m_State.step == 1)
        {
            var status = PurchaseService.ConsumeStatus();
            if (status == IAPStatus.SUCCESSED)
            {
                // Going back to step 0 reads the receipt again, so several pending receipts are
                // handled one after another until none remain.
                m_State.step = 0;
            }
            else if (status == IAPStatus.FAILED)
            {
                m_State.Start(-1);
            }
        }
        // 연동 일반
        if (m_State.step == 2)
        {
            NetworkService.busyAuto = true;
			UIController.Notificate(HeaderNotice.Refresh);
            m_State.Start(1);

        }
    }
    private void UpdateError()
    {
        if (m_State.step == 0)
        {
            m_State.step = 1;
            NetworkService.busyAuto = true;
            // Once the failure dialog is closed, the popup returns to waiting for a selection.
            NetworkService.OpenFailed(()=> { m_State.Start(1); });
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
        // target.identity is the row set in OnScrollItems, which equals Item.id from Build.
        JemBuyItem target = item.GetComponent<JemBuyItem>();
        // 대상 찾기.
        Item sel = m_Items.SafeFind(c => c.id == target.identity);
        if (sel != null)
        {
            m_SKU = sel.sku;
        }
        else
        {
            // A click whose identity matches no item shows the purchase error dialog and leaves
            // m_SKU unchanged.
            NetworkService.OpenPurchaseError(null);
        }
	}
	private void OnScrollItems( GridAnchor grid, GameObject item, Int32 column, Int32 row )
    {
        // The grid can call back for rows past the item count; those rows are left untouched.
        if (row >= m_Items.Length)
        {
            // 끝부분 대한 예외 방지.
            return;
        }

        JemBuyItem component = item.GetComponent<JemBuyItem>();
        IAPSKU sku = m_Items[row].sku;

        component.identity = row;
		component.clicked = OnClickProducts;
        component.SetItem(sku.title, sku.price);
    }

    #endregion

    private void Build()
    {
        Int32 count = 10;
        IAPSKU[] skus = PurchaseService.sku;
        count = skus.SafeSize();

        // 엘리먼트 값 복제하고 기록해서 좌표 맞추기.
        m_Items = new Item[count];
        for (Int32 i=0;i < count; i++)
        {
            m_Items[i] = new Item();
            m_Items[i].id = i;
            m_Items[i].sku = skus[i];
        }

        // 5개 이상부터 스크롤 처리
        m_Scroll.control.verticalTo = 0f;
        if (count >= 5)
        {
            // Up to 4 items there is no scroll range, and exactly 5 gives 88; with 8 items and a
            // vertical spacing of -100 the range is 3 * 100 + 88 = 388.
            m_Scroll.control.verticalTo = (count - 5) * Mathf.Abs(m_Products.vertical) + 88f;
        }
        
        m_Products.item.SetActive(false);
        m_Products.row = count;
        m_Products.column = 1;
        m_Products.ResizeWithScrollAndClip(6, m_Scroll, m_Clipping, OnScrollItems);
    }

    public void Ready()
    {
        // Build fills m_Items before the state machine restarts, so clicks and row callbacks have
        // data.
        Build();

        Start();
    }
    public static void ReadyAsync(UnityAction successeed)
    {
        // No data needs loading here, so the callback runs at once.
        successeed.SafeInvoke();
    }
    /// <summary>
    /// Item를 제작하기 위한 Element
    /// </summary>
    private class Item
    {
        public Int32 id;
        public IAPSKU sku;
    }
}
