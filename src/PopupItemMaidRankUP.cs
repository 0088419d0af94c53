/*
 * Shows a maid rank-up popup with the maid picture, a rank text from rank-1 to rank, and bonus
 * lines, then closes on the first touch push once half a second has passed. m_State is 1 while
 * waiting for that touch and 0 after closing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Maid RankUP")]
public class PopupItemMaidRankUP : PopupItem
{
    private Int32  m_State;
    private Single m_Timer;
    
    // Images
    [SerializeField]
    private Sprite[] m_Images;
    
	[SerializeField]
    private SpriteRenderer m_Maid;
	[SerializeField]
    private LabelText2D m_Rankup;
	[SerializeField]
    private LabelText2D m_RankupOption;
    
    private void Update()
    {
        if (m_State == 1)
        {
            m_Timer += TimeService.deltaTime;
            // Touches during the first 0.5 seconds are ignored.
            if (m_Timer >= 0.5f)
            {
                if (TouchpadService.state == InputState.Push)
                {
                    PopupController.Hide();
                    m_State = 0;
                }
            }
        }
    }
    public void Ready(MaidType maid, Int32 rank)
	{
        m_State = 1;
        m_Timer = 0.0f;

        // m_Images is indexed by the maid's offset from MaidType.Red.
        m_Maid.sprite = m_Images[maid - MaidType.Red];
		m_Rankup.text = ContentService.Utility.Text("POP_MAIDRANKUP_OK", rank - 1, rank);
        m_RankupOption.text = String.Empty;
        m_RankupOption.text += ContentService.Utility.Text("POP_MAIDRANKUP_BONUS1") + "\n";
        // The second bonus line is added only when MaidProfIsRenew holds for this maid and rank.
        if (AssetBundleService.Utility.MaidProfIsRenew(maid, rank))
        {
            m_RankupOption.text += ContentService.Utility.Text("POP_MAIDRANKUP_BONUS2") + "\n";
        }
	}
}
