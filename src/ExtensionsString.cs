using System;
using System.Globalization;
using System.Text;

public static class ExtensionsString
{
	public static int ToInt(this string text)
	{
		return ToInt(text, 0);
	}

	// def when the text is not an integer.
	public static int ToInt(this string text, int def)
	{
		int __value;
		return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out __value) ? __value : def;
	}

	public static float ToFloat(this string text)
	{
		return ToFloat(text, 0f);
	}

	// def when the text is not a number.
	public static float ToFloat(this string text, float def)
	{
		float __value;
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out __value) ? __value : def;
	}

	public static bool IsInt(this string text)
	{
		int __value;
		return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out __value);
	}

	public static bool IsFloat(this string text)
	{
		float __value;
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out __value);
	}

	// Splits on "\r\n", "\n" and "\r".
	public static string[] SplitLines(this string text, StringSplitOptions options)
	{
		return text.Split(new string[] { "\r\n", "\n", "\r" }, options);
	}

	// The number of characters as a reader counts them (a surrogate pair or a combined sequence is one).
	public static int Count(this string text)
	{
		return new StringInfo(text).LengthInTextElements;
	}

	// Substring counted in characters as Count() counts them.
	public static string SubstringCharacters(this string text, int start, int count)
	{
		StringInfo __info = new StringInfo(text);
		int __length = __info.LengthInTextElements;
		if (start >= __length)
		{
			return string.Empty;
		}
		return __info.SubstringByTextElements(start, Math.Min(count, __length - start));
	}

	// Removes emoji: characters outside the basic plane (surrogate pairs), the symbol blocks
	// U+2600-U+27BF, and the variation selector and joiner that join them.
	public static string RemoveEmoticon(this string text)
	{
		StringBuilder __builder = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			char __c = text[i];
			if (char.IsSurrogate(__c))
			{
				continue;
			}
			if ((__c >= '\u2600' && __c <= '\u27BF') || __c == '\uFE0F' || __c == '\u200D')
			{
				continue;
			}
			__builder.Append(__c);
		}
		return __builder.ToString();
	}

	// Removes every white space, the full-width space included.
	public static string RemoveSpace(this string text)
	{
		StringBuilder __builder = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			if (!char.IsWhiteSpace(text[i]))
			{
				__builder.Append(text[i]);
			}
		}
		return __builder.ToString();
	}
}
