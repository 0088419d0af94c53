/*
 * Row view for the mail list: write-only properties push values straight into the labels, the
 * button and the read icon, while identity and index are kept for the click handler.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Mail Item")]
public class PopupItemMailItem : MonoBehaviour
{
    public Int32 identity { set; get; }
    public Int32 index { set; get; }

    [SerializeField]
    private ButtonSprite2D m_Button;

    [SerializeField]
    private LabelText2D m_Category;

    [SerializeField]
    private LabelText2D m_Title;
    
    [SerializeField]
    private LabelText2D m_Date;

	[SerializeField]
	private ToggleObject m_ReadIcon;

    // Delete
    public Boolean delete { set { m_Button.disable = value; } }

    // MailType
    public Int32 type
    {
        set
        {
            m_Category.text = AssetBundleService.Utility.MailCategory(value);
            m_Title.text = AssetBundleService.Utility.MailTitle(value);
        }
    }

    public Boolean read
    {
		set { m_ReadIcon.isON = value; }
    }

    public Int64 time
    {
        set
        {
            // value is Unix seconds shown as a local year/month/day without zero padding.
            DateTime dt = UnixEpoch.ElapsedSecondsLocal(value);
            m_Date.text = dt.Year + "/" + dt.Month + "/" + dt.Day;
        }
    }
}
