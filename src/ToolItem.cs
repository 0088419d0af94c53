using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 生産ツール.
/// The make widget of a maid panel (maidrops from pri-drops) and of a prince-item slot (prince items from their
/// material): the material side shows have/need or the time left, the made side the make or boost button with
/// the made item's image, or the made items held when nothing can be made.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Tool Item")]
public class ToolItem : MonoBehaviour
{
	/// <summary>
	/// 素材画像.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_DropImage;

	/// <summary>
	/// 素材ゲージ (have/need, or the time left of the whole time).
	/// </summary>
	[SerializeField]
	private GaugeSprite2D m_DropGauge;

	/// <summary>
	/// 所持数ラベル.
	/// </summary>
	[SerializeField]
	private GameObject m_Count;

	/// <summary>
	/// 所持数.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_CountHave;

	/// <summary>
	/// 必要数.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_CountNeed;

	/// <summary>
	/// 残り時間ラベル.
	/// </summary>
	[SerializeField]
	private GameObject m_Time;

	/// <summary>
	/// 残り時間 (時).
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_TimeHour;

	/// <summary>
	/// 残り時間 (分).
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_TimeMinute;

	/// <summary>
	/// 生産物画像.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_TargetImage;

	/// <summary>
	/// 生産物の所持数.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_TargetCount;

	/// <summary>
	/// 生産ボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_Make;

	/// <summary>
	/// 加速ボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_Boost;

	/// <summary>
	/// 素材がツールに置かれた通知.
	/// </summary>
	public UnityAction<GameObject> onDrop;

	/// <summary>
	/// 生産ボタンクリック通知.
	/// </summary>
	public UnityAction<GameObject> onMake;

	/// <summary>
	/// 加速ボタンクリック通知.
	/// </summary>
	public UnityAction<GameObject> onBoost;

	private void OnClickDrop(GameObject item)
	{
		onDrop.SafeInvoke(item);
	}

	private void OnClickMake(GameObject item)
	{
		onMake.SafeInvoke(item);
	}

	private void OnClickBoost(GameObject item)
	{
		onBoost.SafeInvoke(item);
	}

	/// <summary>
	/// 残り時間を反映する (a time past the end shows zero).
	/// </summary>
	public void TimeUpdate(long rest)
	{
		rest = Math.Max(rest, 0L);
		var span = new TimeSpan(0, 0, (int)rest);
		m_DropGauge.value = (int)rest;
		m_TimeHour.value = (int)span.TotalHours;
		m_TimeMinute.value = span.Minutes;
	}

	/// <summary>
	/// 素材の所持数と必要数を反映する.
	/// </summary>
	public void DropCount(PriDrop drop, int have, int need, bool disable)
	{
		DropCount(ContentService.Utility.DropsImage(drop), have, need, disable);
	}

	public void DropCount(PriItemSozai sozai, int have, int need, bool disable)
	{
		DropCount(ContentService.Utility.DropsImage(sozai), have, need, disable);
	}

	/// <summary>
	/// 生産中の素材と残り時間を反映する.
	/// </summary>
	public void DropTime(PriDrop drop, long rest, long max)
	{
		DropTime(ContentService.Utility.DropsImage(drop), rest, max);
	}

	public void DropTime(PriItemSozai sozai, long rest, long max)
	{
		DropTime(ContentService.Utility.DropsImage(sozai), rest, max);
	}

	/// <summary>
	/// 生産ボタンを表示する.
	/// </summary>
	public void MakeTarget(MaidType maid, bool disable)
	{
		Target(ContentService.Utility.DropsImage(maid), disable, false);
	}

	public void MakeTarget(PriItem item, bool disable)
	{
		Target(ContentService.Utility.DropsImage(item), disable, false);
	}

	/// <summary>
	/// 加速ボタンを表示する.
	/// </summary>
	public void MakeBoost(MaidType maid)
	{
		Target(ContentService.Utility.DropsImage(maid), false, true);
	}

	public void MakeBoost(PriItem item)
	{
		Target(ContentService.Utility.DropsImage(item), false, true);
	}

	/// <summary>
	/// 生産できない時、メイドロップの所持数を表示する.
	/// </summary>
	public void MaidropCount(MaidType maid, int count)
	{
		m_TargetImage.sprite = ContentService.Utility.DropsImage(maid);
		m_TargetCount.gameObject.SetActive(true);
		m_TargetCount.value = count;
		m_Make.gameObject.SetActive(false);
		m_Boost.gameObject.SetActive(false);
	}

	private void DropCount(Sprite image, int have, int need, bool disable)
	{
		m_DropImage.sprite = image;
		m_DropGauge.value = have;
		m_DropGauge.max = need;
		m_Count.SetActive(true);
		m_CountHave.value = have;
		m_CountNeed.value = need;
		m_Time.SetActive(false);
		m_Make.disable = disable;
	}

	private void DropTime(Sprite image, long rest, long max)
	{
		m_DropImage.sprite = image;
		m_DropGauge.max = (int)max;
		m_Count.SetActive(false);
		m_Time.SetActive(true);
		TimeUpdate(rest);
	}

	private void Target(Sprite image, bool disable, bool boost)
	{
		m_TargetImage.sprite = image;
		m_TargetCount.gameObject.SetActive(false);
		m_Make.gameObject.SetActive(!boost);
		m_Make.disable = disable;
		m_Boost.gameObject.SetActive(boost);
	}
}
