using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A row of the costume picker (PopupItemPrincessChange): a princess form with its dress icon and name, marked
/// when it is the one worn and when it is new; a tap on it picks that form.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Priform Item")]
public class PriformItem : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer	m_Background;
	[SerializeField]
	private SpriteRenderer	m_Icon;
	[SerializeField]
	private LabelText2D		m_Name;
	[SerializeField]
	private GameObject		m_Select;
	[SerializeField]
	private GameObject		m_Notice;

	/// <summary>
	/// The row, counted from 1.
	/// </summary>
	public int identity { get; set; }

	/// <summary>
	/// The form shown (a server form id).
	/// </summary>
	public int form { get; private set; }

	public UnityAction<GameObject> clicked { get; set; }

	/// <summary>
	/// Marks the form worn now.
	/// </summary>
	public bool select { set { m_Select.SetActive(value); } }

	/// <summary>
	/// Marks a form not seen yet.
	/// </summary>
	public bool notice { set { m_Notice.SetActive(value); } }

	private void OnClickItem(GameObject item)
	{
		clicked.SafeInvoke(gameObject);
	}

	/// <summary>
	/// The dress icon and name come from the packages loaded before the popup opened (built-in ones otherwise).
	/// </summary>
	public void SetItem(int form, Sprite background)
	{
		this.form = form;
		m_Background.sprite = background;
		m_Icon.sprite = AssetBundleService.Utility.PriformDressIcon(form);
		m_Name.text = AssetBundleService.Utility.PriformDressName(form);
	}
}
