/*
 * Holds one text per locale and returns the entry for the current default locale, optionally
 * filling in placeholders. The locale is chosen by exact match, then by its language part, and
 * otherwise falls back to entry 0. The chosen index is cached in static fields shared by every
 * instance, so only the label that last looked one up can hit the cache. GetText(args) replaces
 * @{key} through registered token functions and each bare @ with the next argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LabelResource : ScriptableObject
{
	private static Dictionary<string, Func<string>> s_Replace;
	private static string _defaultLocale = null;
	
	[SerializeField]
	private Items[] m_Items;

	// Property: 默认区域
	public static string defaultLocale { get { return !string.IsNullOrEmpty(_defaultLocale) ? _defaultLocale : HardwareService.Localize(); } set { _defaultLocale = value; } }

	// Method: 查找区域
	private int FindLocale(string locale)
	{
		for (int i = 0; i < m_Items.Length; ++i)
		{
			if (m_Items[i].locale == locale)
			{
				return i;
			}
		}
		return -1;
	}

	// Method: 包含区域
	private int ContainLocale(string locale)
	{
		for (int i = 0; i < m_Items.Length; ++i)
		{
			if (m_Items[i].locale.Contains(locale))
			{
				return i;
			}
		}
		return -1;
	}

	// Method: 获取区域索引
	private int GetLocaleIndex(string locale)
	{
		if (string.IsNullOrEmpty(locale))
		{
			return 0;
		}
		
		int index = FindLocale(locale);
		if (index != -1)
		{
			return index;
		}

		// For example, with entries "zh-CN" and "en-US", a request for "en-GB" has no exact match.
		// It splits to "en", and ContainLocale's substring test picks "en-US".
		string[] parts = locale.Split(new string[] { "-" }, StringSplitOptions.None);
		string language = (parts.Length >= 1) ? parts[0] : null;

		if (!string.IsNullOrEmpty(language))
		{
			int keyindex = ContainLocale(language);
			if (keyindex != -1)
			{
				return keyindex;
			}
		}
		
		return 0;
	}

	// 地区缓存标记
	private static string _localizelocale;

	private static string _cachedlocale;

	private static int _cachedindex;

	private static LabelResource _cachedowner;

	private string GetLocaleText()
	{
		if (m_Items.Length == 0)
		{
			return null;
		}
		
		if (m_Items.Length == 1)
		{
			return m_Items[0].text;
		}

		// The cache serves only the label that wrote it, and only while its entry still exists.
		if (_cachedlocale != null && _cachedowner == this && _cachedindex < m_Items.Length)
		{
			// A hit also needs the default locale unchanged since the cache was written, and the
			// cached index still naming the same locale.
			if (defaultLocale == _localizelocale && _cachedlocale == m_Items[_cachedindex].locale)
			{
				return m_Items[_cachedindex].text;
			}
		}
		
		_localizelocale = defaultLocale;
		
		int index = GetLocaleIndex(defaultLocale);
		_cachedindex = index;
		_cachedowner = this;
		_cachedlocale = m_Items[index].locale;
		return m_Items[index].text;
	}

	// 通用方法
	public string GetText()
	{
		return GetLocaleText();
	}

	// 通用方法
	public string GetText(params object[] args)
	{
		string result = GetLocaleText();
		if (!string.IsNullOrEmpty(result))
		{
			if (result.IndexOf('@') >= 0)
			{
				string temp = result;
				int argindex = 0;

				// For example, "@ has @{n}" with args {3} and token n returning "5" gives "3 has
				// 5". An unknown @{key} is left as written and uses no argument.
				for (int i = -1; (i = temp.IndexOf('@', i + 1)) >= 0; )
				{
					// 寻找扩展替换定义
					if (s_Replace != null && i + 3 <= temp.Length && temp[i + 1] == '{')
					{
						int endIndex = temp.IndexOf('}', i + 2);
						if (endIndex >= i + 2)
						{
							string key = temp.Substring(i + 2, endIndex - i - 2);
							if (s_Replace.ContainsKey(key))
							{
								temp = temp.Remove(i, endIndex - i + 1);
								temp = temp.Insert(i, s_Replace[key]());
							}
							
							continue;
						}
					}

					// 寻找参数替换定义
					if (args != null && argindex < args.Length)
					{
						temp = temp.Remove(i, 1);
						temp = temp.Insert(i, args[argindex].ToString());
						argindex++;
					}
				}
				
				// new value
				result = temp;
			}
		}
		return result;
	}

	// Class: 文本
	[System.Serializable]
	public class Items
	{
		public string locale;
		public string text;
	}

	// Class: 工具集
	public static class Utility
	{
		// Method: 缓存替换方法
		public static void TokenReplace(string token, Func<string> func)
		{
			if (s_Replace == null)
			{
				s_Replace = new Dictionary<string, Func<string>>();
			}
			s_Replace[token] = func;
		}
	}
}
