using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A row of the jewel shop (PopupItemJemBuy): one store product with its title and price; a tap on it tells
/// the popup which row was chosen.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Jem Buy Item")]
public class JemBuyItem : MonoBehaviour
{
	[SerializeField]
	private LabelText2D		m_Title;
	[SerializeField]
	private LabelText2D		m_Price;

	/// <summary>
	/// The row, the index of the product in the popup's list.
	/// </summary>
	public int identity { get; set; }

	public UnityAction<GameObject> clicked { get; set; }

	private void OnClickItem(GameObject item)
	{
		clicked.SafeInvoke(gameObject);
	}

	public void SetItem(string title, string price)
	{
		m_Title.text = title;
		m_Price.text = price;
	}
}
