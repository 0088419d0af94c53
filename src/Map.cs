using System.Collections.Generic;

//! Core/Map
/*!
 * \class Map<K,V>
 * A dictionary whose entries can also be read by their insertion index (get). An absent key
 * reads as default(V).
 */
public class Map<K, V>
{
	private Dictionary<K, V> m_Values = new Dictionary<K, V>();
	private List<K> m_Keys = new List<K>();

	public int Count
	{
		get { return m_Keys.Count; }
	}

	public V this[K key]
	{
		get
		{
			V __value;
			return m_Values.TryGetValue(key, out __value) ? __value : default(V);
		}
		set
		{
			if (!m_Values.ContainsKey(key))
			{
				m_Keys.Add(key);
			}
			m_Values[key] = value;
		}
	}

	public bool ContainsKey(K key)
	{
		return m_Values.ContainsKey(key);
	}

	public void Clear()
	{
		m_Values.Clear();
		m_Keys.Clear();
	}

	// The value of the index-th entry, in insertion order.
	public bool get(int index, out V value)
	{
		if (index < 0 || index >= m_Keys.Count)
		{
			value = default(V);
			return false;
		}
		value = m_Values[m_Keys[index]];
		return true;
	}
}

//! Core/Map
/*!
 * \class Map<K>
 * A set of flags: a key never set reads false.
 */
public class Map<K> : Map<K, bool>
{
}
