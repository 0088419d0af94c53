using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A row of the coin shop (PopupItemJemTrade): a server product that trades a price in jewels for an exchange in
/// coins; a tap on it asks the popup to buy it.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Jem Trade Item")]
public class JemTradeItem : MonoBehaviour
{
	[SerializeField]
	private NumberSprite2D	m_Price;
	[SerializeField]
	private NumberSprite2D	m_Exchange;

	/// <summary>
	/// The row of the shop list.
	/// </summary>
	public int identity { get; set; }

	/// <summary>
	/// The server's product id sent by APICoinBuy.
	/// </summary>
	public int product { get; set; }

	/// <summary>
	/// Jewels paid.
	/// </summary>
	public int price { get; private set; }

	/// <summary>
	/// Coins got.
	/// </summary>
	public int exchange { get; private set; }

	public UnityAction<GameObject> clicked { get; set; }

	private void OnClickItem(GameObject item)
	{
		clicked.SafeInvoke(gameObject);
	}

	public void SetItem(int price, int exchange)
	{
		this.price = price;
		this.exchange = exchange;
		m_Price.value = price;
		m_Exchange.value = exchange;
	}
}
