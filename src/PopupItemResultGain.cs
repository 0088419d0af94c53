/*
 * Shows an item's sprite with its owned count, and a gained count that appears only when the gain
 * is positive.
 */
using UnityEngine;

using static ContentService;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Result Gain")]
public class PopupItemResultGain : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer m_Image;
	[SerializeField]
	private NumberSprite2D m_Have;
	[SerializeField]
	private NumberSprite2D m_Gain;
	[SerializeField]
	private GameObject m_Plus;

	public Sprite image {
		set {
			m_Image.sprite = value;
		}
	}

	public int have {
		set {
			m_Have.value = value;
			m_Have.Apply ();
		}
	}

	public int gain {
		set {
			// A gain of zero or less hides the number and, where one is assigned, the plus sign;
			// unlike have, no Apply call follows.
			m_Gain.value = value;
			m_Gain.gameObject.SetActive (value > 0);
			if (null != m_Plus) {
				m_Plus.SetActive (value > 0);
			}
		}
	}
}
