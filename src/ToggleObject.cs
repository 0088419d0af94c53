/*
 * Keeps one of two objects, ON or OFF, active at a time. Setting either flag activates one object
 * and deactivates the other, and any unassigned object is skipped.
 */
using UnityEngine;

[AddComponentMenu("GameFramework/Module/ToggleObject")]
public class ToggleObject : BaseBehaviour
{
	[SerializeField]
	private GameObject m_ON;

	[SerializeField]
	private GameObject m_OFF;

	public GameObject current 
	{
		get
		{
			if (m_ON != null && m_ON.activeSelf)
				return m_ON;

			if (m_OFF != null && m_OFF.activeSelf)
				return m_OFF;

			return null;
		}
	}

	public GameObject on { get { return m_ON; } }
	public GameObject off { get { return m_OFF; } }

	public bool isON 
	{
		get	{ return m_ON != null ? m_ON.activeSelf : false; }

		set 
		{ 
			if (m_ON != null)
				m_ON.SetActive(value);

			if (m_OFF != null)
				m_OFF.SetActive(!value);
		}
	}

	public bool isOFF 
	{
		get	{ return m_OFF != null ? m_OFF.activeSelf : false; }

		set 
		{ 
			if (m_ON != null)
				m_ON.SetActive(!value);

			if (m_OFF != null)
				m_OFF.SetActive(value);
		}
	}

	protected override void OnAwake()
	{
		// Equal flags mean both are active or neither is. Reasserting isON keeps ON when both are
		// active and shows OFF when neither is, so exactly one stays active.
		if (isON == isOFF)
		{
			if (isON)
				isON = true;

			else isON = false;
		}
	}
}
