/*
 * Gives typed reads over MiniJSON output. JsonParse deserializes text whose root is a JSON object
 * and wraps each looked-up value in a JsonItem. JsonItem reads a value as a number, a string, an
 * array or a nested member, and it can split a string into more items. JsonItem.Stream queues
 * those items so that each typed read consumes the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class JsonItem
{
	private object m_Item;

	// Constructor: 
	public JsonItem(object item)
	{
		m_Item = item;
	}

	// True: 不为空
	public static bool operator true(JsonItem a)
	{
		// This lets a JsonItem stand as a condition, as in if (item). A null reference or a
		// wrapped null counts as false.
		return a != null && a.m_Item != null;
	}

	// False: 为空
	public static bool operator false(JsonItem a)
	{
		return a == null || a.m_Item == null;
	}

	// This: 返回一个成员
	public JsonItem this[string key]
	{
		get
		{
			IDictionary item = m_Item as IDictionary;
			// A missing key or a value that is not an object yields null, so chained lookups need
			// a null check at each step.
			if (item != null && item.Contains(key))
			{
				return new JsonItem(item[key]);
			}
			return null;
		}
	}

	// Property: 返回整型值
	public int intValue
	{
		get
		{
			// A value that is not a boxed int, such as a long or a numeric string, is parsed from
			// its text. A fraction or an out-of-range number makes int.Parse throw.
			return m_Item is int ? (int)m_Item : int.Parse(m_Item.ToString());
		}
	}

	// Property: 返回整型值
	public uint uintValue
	{
		get
		{
			return m_Item is uint ? (uint)m_Item : uint.Parse(m_Item.ToString());
		}
	}

	// Property: 返回长型值
	public long longValue
	{
		get
		{
			return m_Item is long ? (long)m_Item : long.Parse(m_Item.ToString());
		}
	}

	// Property: 返回字符值
	public string stringValue
	{
		get
		{
			if (m_Item is IDictionary)
			{
				throw new InvalidCastException();
			}
			return m_Item.ToString();
		}
	}

	// Property: 解析集合
	public JsonItem[] arrayValue
	{
		get
		{
			IList item = m_Item as IList;
			if (item != null)
			{
				JsonItem[] itemArray = new JsonItem[item.Count];
				for (int i = 0; i < item.Count; ++i)
				{
					itemArray[i] = new JsonItem(item[i]);
				}
				return itemArray;
			}
			throw new InvalidCastException();
		}
	}

	// Method: 内容转字符
	public override string ToString()
	{
		return m_Item.ToString();
	}

	// Method: 分隔并解析
	public JsonItem[] Split(string word)
	{
		// For example, "1,,3" split on "," yields three items, "1", "" and "3", because
		// StringSplitOptions.None keeps empty tokens.
		string[] tokenArray = stringValue.Split(new string[] { word }, StringSplitOptions.None);
		JsonItem[] itemArray = new JsonItem[tokenArray.Length];
		for (int i = 0; i < tokenArray.Length; ++i)
		{
			itemArray[i] = new JsonItem(tokenArray[i]);
		}
		return itemArray;
	}

	// Method: 分隔并解析
	public T Split<T>(string word) where T : IEnumerable<JsonItem>, new()
	{
		// T needs a public constructor that accepts a JsonItem[]; Activator throws if T has none.
		return (T)Activator.CreateInstance(typeof(T), new object[] { Split(word) });
	}

	// Method: 转流式对象
	public Stream SplitStream(string word)
	{
		return new Stream(Split(word));
	}

	// Class: 数据流
	public class Stream
	{
		private Queue<JsonItem> stream;

		// Constructor: 
		public Stream(JsonItem[] items)
		{
			stream = new Queue<JsonItem>(items);
		}

		// Property: 数据个数
		public int Count
		{
			get
			{
				return stream.Count;
			}
		}

		// Method: 到下一项
		public void Next()
		{
			// Next skips one item, and each typed read below also dequeues one. Reads must
			// therefore follow token order, and reading past the end makes Dequeue throw
			// InvalidOperationException.
			stream.Dequeue();
		}

		// This: 返回一个成员
		public JsonItem this[string key]
		{
			get
			{
				return stream.Dequeue()[key];
			}
		}

		// Property: 返回整型值
		public int intValue
		{
			get
			{
				return stream.Dequeue().intValue;
			}
		}

		// Property: 返回整型值
		public uint uintValue
		{
			get
			{
				return stream.Dequeue().uintValue;
			}
		}

		// Property: 返回长型值
		public long longValue
		{
			get
			{
				return stream.Dequeue().longValue;
			}
		}

		// Property: 返回字符值
		public string stringValue
		{
			get
			{
				return stream.Dequeue().stringValue;
			}
		}

		// Property: 解析集合
		public JsonItem[] arrayValue
		{
			get
			{
				return stream.Dequeue().arrayValue;
			}
		}
	}
}

public class JsonParse
{
	private string m_Text;
	private IDictionary m_Json;

	// Constructor: 
	public JsonParse(string text)
	{
		m_Text = text;
		// A root that is not a JSON object makes the cast throw. A null result leaves m_Json null,
		// which the indexer and Contains treat as empty.
		m_Json = (IDictionary)Json.Deserialize(text);
	}

	// Property: 源数据
	public string text
	{
		get
		{
			return m_Text;
		}
	}

	// Property: 源Json
	public IDictionary json
	{
		get
		{
			return m_Json;
		}
	}

	// This: 返回一个成员
	public JsonItem this[string key]
	{
		get
		{
			if (m_Json != null)
			{
				object result = m_Json[key];
				// An absent key and a JSON null both return null; only Contains tells them apart.
				if (result != null)
				{
					return new JsonItem(result);
				}
			}
			return null;
		}
	}

	// Method: 内容转字符
	public override string ToString()
	{
		return string.Format("[JsonParse: json={0}]", text);
	}

	// Method: 是否存在值
	public bool Contains(string key)
	{
		return m_Json != null && m_Json.Contains(key);
	}
}
