/*
 * Keeps one GameObject of a list active. Setting activate enables the object at that index and
 * disables the rest, and reading it returns the first active one or -1.
 */
using UnityEngine;

[AddComponentMenu("GameFramework/Module/RadioObject")]
public class RadioObject : MonoBehaviour
{
	[SerializeField]
	private int m_Count;

	[SerializeField]
	private GameObject[] m_Group;

	private bool isAwaked;

	// Property: 当前节点，获取当前激活的节点对象
	public GameObject current { get { int index = activate; return (m_Group != null && index >= 0) ? m_Group[index] : null; } }

	// Property: 激活节点，设置/获取激活的节点对象
	public int activate
	{
		get
		{
			if (m_Group != null)
			{
				for (int e = 0; e < m_Group.Length; ++e)
				{
					if (m_Group[e] != null && m_Group[e].activeSelf)
					{
						return e;
					}
				}
			}
			return -1;
		}

		set
		{
			if (m_Group != null)
			{
				for (int f = 0; f < m_Group.Length; ++f)
				{
					if (m_Group[f] != null)
					{
						m_Group[f].SetActive(f == value);
					}
				}
			}
		}
	}

	private void Awake()
	{
		if (isAwaked)
		{
			return;
		}

		// This keeps whichever object the scene already had active, or else activates index 0.
		activate = (activate != -1) ? activate : 0;
		isAwaked = true;
	}
}
