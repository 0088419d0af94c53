using System;
using System.Collections.Generic;

public static class ExtensionsArray
{
	// Returns a new array with item appended; a null array counts as empty.
	public static T[] SafeAdd<T>(this T[] array, T item)
	{
		int __size = SafeSize(array);
		T[] __result = new T[__size + 1];
		if (__size > 0)
		{
			Array.Copy(array, __result, __size);
		}
		__result[__size] = item;
		return __result;
	}

	// Loops by index over the array as it is at each step, so a callback may write array[i].
	public static void SafeIterate<T>(this T[] array, Action<int, T> callback)
	{
		if (array == null || callback == null)
		{
			return;
		}
		for (int i = 0; i < array.Length; ++i)
		{
			callback(i, array[i]);
		}
	}

	// Loops by index over the list as it is at each step, so a callback may write list[i].
	public static void SafeIterate<T>(this List<T> list, Action<int, T> callback)
	{
		if (list == null || callback == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			callback(i, list[i]);
		}
	}

	// The first element that matches, or default(T).
	public static T SafeFind<T>(this T[] array, Func<T, bool> match)
	{
		int __index = SafeFindIndex(array, match);
		return (__index >= 0) ? array[__index] : default(T);
	}

	// The index of the first element that matches, or -1.
	public static int SafeFindIndex<T>(this T[] array, Func<T, bool> match)
	{
		if (array == null || match == null)
		{
			return -1;
		}
		for (int i = 0; i < array.Length; ++i)
		{
			if (match(array[i]))
			{
				return i;
			}
		}
		return -1;
	}

	// array[index], or fallback when the array is null or the index lies outside it.
	public static int SafeIndex(int[] array, int index, int fallback)
	{
		if (array == null || index < 0 || index >= array.Length)
		{
			return fallback;
		}
		return array[index];
	}

	public static int SafeSize<T>(this T[] array)
	{
		return (array == null) ? 0 : array.Length;
	}

	public static int SafeSum(this int[] array)
	{
		int __sum = 0;
		for (int i = 0; i < SafeSize(array); ++i)
		{
			__sum += array[i];
		}
		return __sum;
	}

	// Zeroes every element and keeps the array.
	public static void SafeClear(this int[] array)
	{
		if (array != null)
		{
			Array.Clear(array, 0, array.Length);
		}
	}

	// symbol -> index; the first element wins when a symbol repeats.
	public static Dictionary<string, int> SafeHashTable<T>(this T[] array, Func<T, string> symbol)
	{
		Dictionary<string, int> __hash = new Dictionary<string, int>();
		for (int i = 0; i < SafeSize(array); ++i)
		{
			string __symbol = symbol(array[i]);
			if (__symbol != null && !__hash.ContainsKey(__symbol))
			{
				__hash[__symbol] = i;
			}
		}
		return __hash;
	}

	public static KeyValuePair<K, V>[] ToArray<K, V>(this Dictionary<K, V> dictionary)
	{
		KeyValuePair<K, V>[] __pairs = new KeyValuePair<K, V>[dictionary.Count];
		int __index = 0;
		foreach (KeyValuePair<K, V> pair in dictionary)
		{
			__pairs[__index++] = pair;
		}
		return __pairs;
	}
}
