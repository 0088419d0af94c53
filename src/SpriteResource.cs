/*
 * A serialized list of symbol and sprite pairs, read by position or by symbol. Symbol reads go
 * through a symbol-to-index dictionary that is built on first use and kept.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteResource : ScriptableObject
{
	[SerializeField]
	private Items[] m_Items;

	private Dictionary<string, int> _hash;

	// This: 返回一个索引
	public Sprite this[int index] { get { return m_Items[index].sprite; } }

	// This: 返回一个键值
	public Sprite this[string symbol] { get { HashLoad(); return m_Items[HashFind(symbol)].sprite; } }

	// Method: 查找数据，失败返回默认值
	public Sprite find(string symbol, Sprite defaultvalue = null)
	{
		HashLoad();
		// The string indexer lets the dictionary throw on an unknown symbol, while this checks
		// first and returns defaultvalue, which is null unless given.
		return HashContains(symbol) ? m_Items[HashFind(symbol)].sprite : defaultvalue;
	}

	// Method: 返回一个键值
	public string symbol(int index) { return m_Items[index].symbol; }

	// Method: 资源总数
	public int count { get { return m_Items.Length; } }

	// 加载内部哈希表
	private void HashLoad()
	{
		// The map is built only while _hash is null, so later changes to m_Items never rebuild it.
		if (_hash == null) { _hash = m_Items.SafeHashTable(it => it.symbol); }
	}

	// 根据名称查找内部哈希表
	private int HashFind(string symbol) { return _hash[symbol]; }

	// 判断是否存在
	private bool HashContains(string symbol) { return _hash.ContainsKey(symbol); }

	[System.Serializable]
	public class Items
	{
		public string symbol;
		public Sprite sprite;
	}
}
