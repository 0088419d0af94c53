using System;
using UnityEngine;

/// <summary>
/// プリドロップ情報.
/// </summary>
[AddComponentMenu("Scripts/GameMain/MyroomPriItem")]
public class MyroomPriItem : MonoBehaviour
{
	/// <summary>
	/// 表示のモード.
	/// </summary>
	private int m_Mode;

	/// <summary>
	/// 1サイクルの時間.
	/// </summary>
	private long m_TickTime;

	/// <summary>
	/// プリドロップ.
	/// </summary>
	private PriItem m_Item;

	/// <summary>
	/// プリドロップ.
	/// </summary>
	private PriItemSozai m_Sozai;

	/// <summary>
	/// プリドロップ換金額.
	/// </summary>
	private int m_Price;

	/// <summary>
	/// 画像.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_Image;

	/// <summary>
	/// いっぱいゲージ.
	/// </summary>
	[SerializeField]
	private GaugeSprite2D m_Gauge;

	/// <summary>
	/// いっぱいラベル.
	/// </summary>
	[SerializeField]
	private GameObject m_Count;

	/// <summary>
	/// いっぱい数字.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_CountValue;

	/// <summary>
	/// ドロップラベル.
	/// </summary>
	[SerializeField]
	private GameObject m_Time;
	
	/// <summary>
	/// ドロップ時間.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_TimeHour;

	/// <summary>
	/// ドロップ時間.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_TimeMinute;

	/// <summary>
	/// 更新処理.
	/// </summary>
	private void Update()
	{
		// 時間表示の場合.
		if (m_Mode == 1)
		{
			var endtime = GlobalInstance.factory.priitemtime[(int)m_Item - 1];
			var leftseconds = endtime - UnixEpoch.nowSeconds;
			// When the time runs out, the widget switches back to count mode, which also stops
			// this branch.
			if (leftseconds > 0)
			{
				// 残り時間表示.
				var span = new TimeSpan(0, 0, (int)leftseconds);
				// The gauge and digits are redrawn only when the hour or minute shown changes, not
				// every frame.
				if (m_TimeHour.value != span.Hours || m_TimeMinute.value != span.Minutes)
				{
					m_Gauge.value = (int)leftseconds;
					m_Gauge.max = (int)m_TickTime;
					m_TimeHour.value = span.Hours;
					m_TimeMinute.value = span.Minutes;
				}
			}
			else
			{
				SetCount(m_Item, m_Price);
			}
		}
	}

	/// <summary>
	/// ゲージの設定.
	/// </summary>
	/// <param name="item">プリドロップの種類.</param>
	public void SetCount(PriItem item, int price)
	{
		m_Item = item;
		m_Sozai = (PriItemSozai)item;
		m_Price = price;
		m_Mode = 0;
		m_TickTime = 0L;

		var count = GlobalInstance.Utility.InventoryGetItem(m_Sozai);
		m_Image.sprite = ContentService.Utility.DropsImage(m_Sozai);
		m_Gauge.value = count;
		m_Gauge.max = price;
		m_Count.SetActive(true);
		m_CountValue.value = count;
		m_Time.SetActive(false);
	}
	
	/// <summary>
	/// ゲージの設定.
	/// </summary>
	/// <param name="item">プリドロップの種類.</param>
	public void SetTime(PriItem item, int price, long rest)
	{
		// One cycle is 6 hours, or 21600 seconds, and it sets the gauge maximum; span.Hours has no
		// days part, so a remaining time of 25h shows as 1h.
		var tick = (long)ConstTime.MadePriItem;
		m_Item = item;
		m_Sozai = (PriItemSozai)item;
		m_Price = price;
		m_Mode = 1;
		m_TickTime = tick;

		m_Image.sprite = ContentService.Utility.DropsImage(item);
		m_Gauge.value = (int)rest;
		m_Gauge.max = (int)tick;
		m_Count.SetActive(false);
		// The seconds are cast to int, which bounds the value TimeSpan can show.
		var span = new TimeSpan(0, 0, (int)rest);
		m_Time.SetActive(true);
		m_TimeHour.value = span.Hours;
		m_TimeMinute.value = span.Minutes;
	}
}
