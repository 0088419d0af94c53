/*
 * Exposes debug switches for server, download, verify skipping, stage and event as static
 * properties. Each property passes its own fixed tag string to a private get or set helper for
 * flags, integers or strings. The helpers keep no state, so flags read false, values read 0 and
 * strings read empty, whatever was set before. BeginSample and EndSample are kept only when
 * UNITY_PROFILE is defined; otherwise the compiler removes their call sites, arguments included.
 */
using UnityEngine;

/// <summary>
/// パフォーマンス計測
/// </summary>
public static class ProfilingService
{
	/// <summary>
	/// サーバ関係
	/// </summary>
	public static bool testserver
	{
		get
		{
			// The tag must match the one the setter passes to SetFlag, since that string is the
			// only key linking the two.
			return GetFlag("testserver");
		}
		set
		{
			SetFlag("testserver", value);
		}
	}

	/// <summary>
	/// ダウンロード関係
	/// </summary>
	public static bool testdownload
	{
		get
		{
			return GetFlag("testdownload");
		}
		set
		{
			SetFlag("testdownload", value);
		}
	}

	/// <summary>
	/// 整合性チェック省略
	/// </summary>
	public static bool skipverify
	{
		get
		{
			return GetFlag("skipverify");
		}
		set
		{
			SetFlag("skipverify", value);
		}
	}

	// ステージ
	public static bool teststage
	{
		get
		{
			return GetFlag("teststage");
		}
		set
		{
			SetFlag("teststage", value);
		}
	}
	public static int teststagerank
	{
		get
		{
			// Read through GetValue, so this gives 0 for any earlier set.
			return GetValue("teststagerank");
		}
		set
		{
			SetValue("teststagerank", value);
		}
	}
	public static int teststagenumber
	{
		get
		{
			return GetValue("teststagenumber");
		}
		set
		{
			SetValue("teststagenumber", value);
		}
	}

	public static int testevent
	{
		get
		{
			return GetValue("testevent");
		}
		set
		{
			SetValue("testevent", value);
		}
	}

	// 許可フラグ取得
	private static bool GetFlag(string tag)
	{
		// Returns false for any tag, so every bool property above reads false.
		return false;
	}

	// 許可フラグ設定
	private static void SetFlag(string tag, bool value)
	{
	}

	// 設定値取得
	private static int GetValue(string tag)
	{
		return 0;
	}

	// 設定値設定
	private static void SetValue(string tag, int value)
	{
	}

	// 文字列取得
	private static string GetString(string tag)
	{
		return string.Empty;
	}

	// 文字列設定
	private static void SetString(string tag, string value)
	{
	}

	/// <summary>
	/// いろいろな初期化
	/// </summary>
	public static void Start()
	{
	}

	/// <summary>
	/// プロファイルの開始
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_PROFILE")]
	public static void BeginSample(string sample)
	{
	}

	/// <summary>
	/// プロファイルの終了
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_PROFILE")]
	public static void EndSample()
	{
	}
}
