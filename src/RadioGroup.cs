/*
 * Treats sets of GameObjects as mutually exclusive groups. Setting activate deactivates every item
 * of the other groups and activates the chosen group's items. Reading activate returns the first
 * group whose first item is active in itself, so that item stands for its whole group. Awake keeps
 * a group that is already active in the scene, or otherwise selects group 0.
 */
using UnityEngine;

[AddComponentMenu("GameFramework/Module/RadioGroup")]
public class RadioGroup : MonoBehaviour
{
	[System.Serializable]
	public class Group
	{
		[SerializeField]
		public string symbol;

		[SerializeField]
		public GameObject[] items;
	}

	[SerializeField]
	private int m_Count;

	[SerializeField]
	private Group[] m_Group;

	private bool isAwaked;

	// Property: 当前节点，获取当前激活的节点对象数组
	public GameObject[] current { get { int index = activate; return (m_Group != null && index >= 0) ? m_Group[index].items : null; } }

	// Property: 激活节点，设置/获取激活的节点对象
	public int activate
	{
		get
		{
			if (m_Group != null)
			{
				for (int e = 0; e < m_Group.Length; ++e)
				{
					if (m_Group[e] != null && m_Group[e].items.Length >= 1 && m_Group[e].items[0] != null && m_Group[e].items[0].activeSelf)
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
				for (int k = 0; k < m_Group.Length; ++k)
				{
					if (k == value)
					{
						continue;
					}

					if (m_Group[k] == null)
					{
						continue;
					}

					for (int m = 0; m < m_Group[k].items.Length; ++m)
					{
						if (m_Group[k].items[m] != null)
						{
							m_Group[k].items[m].SetActive(false);
						}
					}
				}

				// An out-of-range value such as -1 leaves every group inactive, because the loop
				// above has already switched them all off.
				if (m_Group.Length > value && value >= 0 && m_Group[value] != null)
				{
					for (int o = 0; o < m_Group[value].items.Length; ++o)
					{
						if (m_Group[value].items[o] != null)
						{
							m_Group[value].items[o].SetActive(true);
						}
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

		activate = (activate != -1) ? activate : 0;
		isAwaked = true;
	}
}
