using System.Collections.Generic;

//! Core/PeekList
/*!
 * \class PeekList<T>
 * A read-only view of a live list: it shows the list's current contents, never a copy.
 */
public class PeekList<T>
{
	private List<T> m_List;

	public PeekList(List<T> list)
	{
		m_List = list;
	}

	public int Count
	{
		get { return m_List.Count; }
	}

	public T this[int index]
	{
		get { return m_List[index]; }
	}
}
