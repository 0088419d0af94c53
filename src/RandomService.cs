//====================================================================================
// File: RandomService.cs
// Desc: A random service class library.
// Data: 2012/09/25
//
// [EN]
// This library helps to number a generated.
//
// [JP]
// ランダム向けの機能を提供します。
//
//====================================================================================

using UnityEngine;

using System;
using System.Collections.Generic;

//====================================================================================
// 機能
//====================================================================================
/// <summary>
/// ランダム機能が集約されているクラスです。
/// </summary>
/// <remarks>
/// このクラスは、乱数機能を提供する。
/// </remarks>
internal static class RandomService
{
	//================================================================================
	// 機能
	//================================================================================
	/// <summary>
	/// シードします。
	/// </summary>
	/// <param name="seed">シード値</param>
	public static void Seed(int seed)
	{
		// Replaces the shared generator, so every later call, including those in Utility, follows
		// this seed's sequence. The same seed repeats the same values.
		m_sRandom = new System.Random(seed);
	}
	public static int Next()
	{
		return GetInstance().Next();
	}
	public static int Next(int max)
	{
		// The upper bound is exclusive: Next(6) gives 0 to 5, and Next(1, 7) gives 1 to 6.
		return GetInstance().Next(max);
	}
	public static int Next(int min, int max)
	{
		return GetInstance().Next(min, max);
	}
	public static float NextFloat()
	{
		// The result lies in [0, 1).
		return (float)GetInstance().NextDouble();
	}
	public static float NextFloat(float max)
	{
		return max * NextFloat();
	}
	public static float NextFloat(float min, float max)
	{
		// A linear map: min 2, max 5 and a draw of 0.5 give 3.5. The result never reaches max.
		return min + ((max - min) * NextFloat());
	}
	public static int Range(int max)
	{
		// Range includes max by drawing from max + 1 values: Range(3) gives 0 to 3, and Range(1,
		// 6) gives 1 to 6.
		return Mathf.Clamp(GetInstance().Next(max + 1), 0, max + 1);
	}
	public static int Range(int min, int max)
	{
		return Mathf.Clamp(GetInstance().Next(min, max + 1), min, max + 1);
	}
	public static float RangeFloat()
	{
		// 0～1000000の範囲の値を取ることで1.0も結果に含める。
		float rand = GetInstance().Next(1000001);
		// Results step by 0.000001 from 0 to 1 inclusive, so RangeFloat(min, max) can return max
		// exactly.
		return Mathf.Clamp01(rand / 1000000.0f);
	}
	public static float RangeFloat(float max)
	{
		return max * RangeFloat();
	}
	public static float RangeFloat(float min, float max)
	{
		return min + ((max - min) * RangeFloat());
	}
	//================================================================================
	// 機能
	//================================================================================
	public static class Utility
	{
		/// <summary>
		/// Bogo redraws until it gets an acceptable value. Heap builds the candidate list
		/// explicitly and draws an index into it.
		/// </summary>
		public enum Algorism
		{
			/// <summary>
			/// 力技。決めた範囲内の総当たり。
			/// </summary>
			Bogo,
			Heap,
		}
		/// <summary>
		/// 除外値を除いた範囲からランダムで１つ抽選し、その結果を返します。
		/// </summary>
		public static int Next(Algorism algorism, int min, int max, params int[] ignore)
		{
			// max is exclusive here. With no ignore values, this is plain Next(min, max).
			if (ignore == null || ignore.Length == 0)
			{
				return RandomService.Next(min, max);
			}
			if (algorism == Algorism.Bogo)
			{
				// At least one value in [min, max) must be outside ignore, because the loop ends
				// only on a value that is not listed.
				for (; ; )
				{
					bool continued = false;
					int result = RandomService.Next(min, max);
					for (int i = 0; i < ignore.Length; ++i)
					{
						if (result == ignore[i])
						{
							continued = true;
							break;
						}
					}
					if (!continued)
					{
						return result;
					}
				}
			}
			// Heap path example: min 0, max 5 and ignore {2} leave 0, 1, 3, 4, and one of the four
			// is picked by index. Ignore values outside the range are simply not found by Remove.
			// The list must not end up empty.
			int length = max - min;
			List<int> array = new List<int>(length);
			for (int i = 0; i < length; ++i)
			{
				array.Add(min + i);
			}
			for (int i = 0; i < ignore.Length; ++i)
			{
				array.Remove(ignore[i]);
			}
			return array[RandomService.Next(array.Count)];
		}
		/// <summary>
		/// 指定された回数分、ランダムでインデックスの抽選をし、配列で結果を返します。
		/// </summary>
		public static int[] Nexts(Algorism algorism, int num, int min, int max)
		{
			// Returns null when more distinct values are asked for than [min, max) holds.
			if (num > (max - min))
			{
				return null;
			}
			if (algorism == Algorism.Bogo)
			{
				List<int> indexes = new List<int>(num);
				// The dictionary records drawn values, and repeated draws are discarded, so the
				// results are distinct. Draws get slower as num nears max - min.
				Dictionary<int, bool> overlap = new Dictionary<int, bool>(num);
				for (int step = 0; ;)
				{
					int index = RandomService.Next(min, max);
					if (!overlap.ContainsKey(index))
					{
						indexes.Add(index);
						overlap.Add(index, true);
						step++;
						if (step >= num)
						{
							break;
						}
					}
				}
				return indexes.ToArray();
			}
			else
			{
				List<int> indexes = new List<int>(num);
				List<int> source = new List<int>(num);
				for (int i = 0; i < max - min; ++i)
				{
					source.Add(min + i); // 昇順
				}
				// Each pick removes its value from source. So min 10, max 15, num 2 yields two
				// distinct values from 10 to 14, in random order.
				while (indexes.Count < num)
				{
					int index = RandomService.Next(source.Count);
					indexes.Add(source[index]);
					source.RemoveAt(index);
				}
				return indexes.ToArray();
			}
		}
		/// <summary>
		/// 指定された確率から１回抽選し、その当選配列のインデックスを返します。
		/// </summary>
		public static int Lot(int[] lots)
		{
			if ((lots != null) && (lots.Length > 0))
			{
				// SafeSum of the weights becomes the draw range.
				return Lot(lots.SafeSum(), lots);
			}
			return -1;
		}
		/// <summary>
		/// 指定された確率から１回抽選し、その当選配列のインデックスを返します。
		/// </summary>
		public static int Lot(int source, int[] lots)
		{
			if ((lots != null) && (lots.Length > 0))
			{
				// With weights {50, 30, 20}, source 100 and a draw of 65: 65 is not below 50, so
				// it drops to 15; 15 is below 30, so index 1 wins. -1 comes back when the draw
				// passes every weight, which happens when source exceeds their sum.
				source = RandomService.Next(source);
				for (int i = 0; i < lots.Length; ++i)
				{
					if (source < lots[i])
					{
						return i;
					}
					source -= lots[i];
				}
			}
			return -1;
		}
	}
	//================================================================================
	/// <summary>
	/// ランダムオブジェクト
	/// </summary>
	private static System.Random m_sRandom = null;
	//================================================================================
	/// <summary>
	/// ランダムオブジェクトを取得
	/// </summary>
	/// <remarks>初期化されていなかったら既定のシードで初期化します。</remarks>
	private static System.Random GetInstance()
	{
		// The generator is created with a default seed on first use, unless Seed ran first.
		if (m_sRandom == null)
		{
			m_sRandom = new System.Random();
		}
		return m_sRandom;
	}
}
