/*
 * Lists mail from a ParamMailInfo in a scrolling grid, filling each row from parallel arrays
 * indexed by row. Opening a mail marks it read in both the parameter and the row. The mail popup's
 * delete callback marks it deleted and lowers the global mail notice count, which is kept from
 * going below zero. Because row state lives in the shared parameter, a row that is refilled on
 * scroll shows the updated flags.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Mail")]
public class PopupItemMail : PopupItem
{
    // parameter
    private NetworkService.ParamMailInfo m_Parameter;
    
	[SerializeField]
	private HUDContext		m_Context;
	// Items
	[SerializeField]
	private GridAnchor	 	m_Items;
	[SerializeField]
    private ScrollArea      m_Scroll;
    [SerializeField]
    private ClippingMask    m_Clipping;
    
    private void OnClickMail(GameObject item)
    {
        // The click arrives on a child object of the row, so the row component sits on the parent.
        PopupItemMailItem target = item.transform.parent.GetComponent<PopupItemMailItem>();
        // target.index is the row into the parameter arrays; writing there keeps the read state
        // when the row is refilled.
        m_Parameter.mailread[target.index] = 1;
        target.read = true;

        // 팝업 제어.
        PopupController.UndoPoint();
        // The first callback does nothing; the second runs when the mail is deleted.
        PopupController.ShowMail(target.identity, () => {  }, 
            () => {
                m_Parameter.maildelete[target.index] = true;
                target.delete = true;
                GlobalInstance.notice.mail--;
                if (GlobalInstance.notice.mail < 0)
                {
                    GlobalInstance.notice.mail = 0;
                }
            });
    }
    private void OnScrollItems(GridAnchor grid, GameObject item, Int32 column, Int32 row)
    {
        // Rows at or past the mail count are skipped.
        if (m_Parameter.mail <= row)
        {
            // 끝부분 대한 예외 방지.
            return;
        }

        PopupItemMailItem component = item.GetComponent<PopupItemMailItem>();

        component.identity = m_Parameter.mailid[row];
        component.index = row;
        component.delete = m_Parameter.maildelete[row];
        component.type = m_Parameter.mailtype[row];
        component.read = m_Parameter.mailread[row] != 0;
        component.time = m_Parameter.mailtime[row];
    }
    private void Build(NetworkService.ParamMailInfo param)
	{
        // reset
        m_Parameter = param;

        // default value
        Int32 count = m_Parameter.mail;

        // 5개 이상부터 스크롤 처리
        m_Scroll.control.verticalTo = 0f;
        if (count >= 5)
        {
            // The list offset here is 125; with 7 mails and a spacing of 120 the range is 2 * 120
            // + 125 = 365.
            m_Scroll.control.verticalTo = (count - 5) * Mathf.Abs(m_Items.vertical) + 125f;
        }

        m_Items.item.SetActive(false);
		m_Items.row = count;
		m_Items.column = 1;
        m_Items.ResizeWithScrollAndClip(6, m_Scroll, m_Clipping, OnScrollItems);

    }

    public void Ready(NetworkService.ParamMailInfo param)
    {
        Build(param);
    }
}
