/*
 * Shows download progress as a gauge and a percent label, and readies or releases its help popup
 * as the panel is shown or hidden.
 */
using UnityEngine;
using InfinityCode;

[AddComponentMenu("Scripts/Game Main/Title Scene/Title Download")]
public class TitleDownload : MonoBehaviour
{
	[SerializeField] PopupItemHelp m_Help;
	[SerializeField] LabelText2D m_ProgressValue;
	[SerializeField] GaugeSprite2D m_ProgressGauge;

	public float amount
	{
		set
		{
			m_ProgressGauge.amount = value;
			// The label is clamped, so 0.456 shows 45% and 1.2 shows 100%.
			m_ProgressValue.text = Mathf.Clamp((int)(value * 100), 0, 100) + "%";
		}

		get
		{
			return m_ProgressGauge.amount;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		m_Help.Ready(0);
	}

	public void Hide()
	{
		m_Help.Release();
		gameObject.SetActive(false);
	}
}
