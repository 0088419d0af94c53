//====================================================================================
// File: HardwareService.cs
// Desc: A hardware support service class library.
// Data: 2012/03/02
//
// [EN]
// This library helps to access to the platform hardware.
//
// [JP]
// プラットフォーム・ハードウェア向けの機能を提供します。
//
//====================================================================================

using UnityEngine;

//====================================================================================
// 機能
//====================================================================================
/// <summary>
/// ハードウェア補助機能が集約されているクラスです。
/// </summary>
/// <remarks>
/// このクラスは、入力デバイスへのアクセスとプラットフォーム固有の情報収集、操作補助機能を提供する。
/// </remarks>
public static class HardwareService
{
	//================================================================================
	// 機能
	//================================================================================
	/// <summary>
	/// 現在のプラットフォームがスマートフォンかどうかを検出します。
	/// </summary>
	/// <returns>true の場合スマートフォンです。それ以外は false を返します。</returns>
	public static bool IsPhone()
	{
		// Only Android and iOS players count; on those, anything that IsPad does not report as a
		// tablet is treated as a phone, so Android tablets come back as phones.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return !IsPad();
		}
		return false;
	}
	/// <summary>
	/// 現在のプラットフォームがタブレットかどうかを検出します。
	/// </summary>
	/// <returns>true の場合タブレットです。それ以外は false を返します。</returns>
	public static bool IsPad()
	{
		// Tablet detection is iOS only and relies on the device model string containing "iPad"; no
		// Android device is ever reported as a tablet.
		if (Application.platform == RuntimePlatform.IPhonePlayer && SystemInfo.deviceModel.Contains("iPad"))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// 終了キー(ESC)が押されているかどうか。
	/// </summary>
	/// <returns>押されていれば true、それ以外は false。</returns>
	public static bool IsQuitKeyPressed()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// メニューキーが押されているかどうか
	/// </summary>
	/// <returns>押されていれば true、それ以外は false。</returns>
	public static bool IsMenuPressed()
	{
		if (Input.GetKeyDown(KeyCode.Menu))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// 押しているかどうかを返します。
	/// </summary>
	/// <returns>押していれば true、それ以外は false。</returns>
	public static bool InputPush()
	{
		// Mouse button 0 or any active touch counts as pressed, so one call covers both editor and
		// device input.
		return (Input.GetMouseButton(0) || Input.touchCount > 0);
	}
	/// <summary>
	/// 離しているかどうかを返します。
	/// </summary>
	/// <returns>離していれば true、それ以外は false。</returns>
	public static bool InputPull()
	{
		return !(InputPush());
	}
	/// <summary>
	/// カーソルの位置を返します。
	/// </summary>
	public static Vector2 InputCursor()
	{
		if (Input.touchCount > 0)
		{
			// With several touches, only the first touch position is reported.
			return Input.touches[0].position;
		}
		// Falls back to the mouse position when there is no touch, dropping z to get screen
		// coordinates.
		return ExtensionsVector.ToVector2(Input.mousePosition);
	}
	/// <summary>
	/// カーソルの位置を返します。
	/// </summary>
	/// <param name="cursor">カーソルが存在している場合の位置情報が返されます。</param>
	/// <returns>カーソルが存在していれば true、それ以外は false。</returns>
	public static bool InputCursor(ref Vector2 cursor)
	{
		// Unlike the overload without a parameter, this one ignores the mouse and reports a cursor
		// only while a touch exists; cursor is left untouched otherwise.
		if (Input.touchCount > 0)
		{
			cursor = Input.touches[0].position;
			return true;
		}
		return false;
	}
	/// <summary>
	/// スクロールの増減を返します。
	/// </summary>
	public static float InputScroll()
	{
		// Always returns 0.
		return 0;
	}

	/// <summary>
	/// アプリケーションを終了させます。
	/// </summary>
	public static void ApplicationQuit()
	{
		Application.Quit();
	}
	/// <summary>
	/// アプリケーションをポーズ状態にします。
	/// </summary>
	public static void ApplicationPause()
	{
	}
	/// <summary>
	/// アプリケーションの更新頻度（フレームレート）を設定します。
	/// </summary>
	/// <param name="framerate">30、60などのフレームレート値</param>
	/// <remarks>
	/// framerateは欲求値です。実際にどのくらいの値で動作するかはプラットフォーム毎に依存するため任意の値が指定ができるわけではない。
	/// </remarks>
	public static void FrameRate(int framerate)
	{
		Application.targetFrameRate = framerate;
	}
	/// <summary>
	/// バイブレーションを呼び出します。
	/// </summary>
	/// <remarks>対応するプラットフォームでのみ機能します。</remarks>
	public static void Vibration()
	{
	}
	/// <summary>
	/// アプリケーションから外部にURL起動を行います。
	/// </summary>
	/// <param name="url">URL</param>
	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}
	//================================================================================
	// プラットフォームから情報を取得する
	//================================================================================
	/// <summary>
	/// データドライブの空き領域について返します
	/// </summary>
	/// <returns>データドライブの空き領域（byte単位）が返します。</returns>
	public static long DriveSpace()
	{
		// Always returns 0 regardless of the device.
		return 0;
	}
	/// <summary>
	/// アプリケーションが動作している環境のCPU情報値を返します。
	/// </summary>
	/// <param name="core">CPUコア数</param>
	/// <param name="clock">CPUクロック数</param>
	public static void CpuInfo(out int core, out int clock)
	{
		core = SystemInfo.processorCount;
		clock = SystemInfo.processorFrequency;
	}
	/// <summary>
	/// アプリケーションが動作している環境のメモリ情報値を返します。
	/// </summary>
	/// <param name="usedheap">ヒープ。このアプリケーションが使用しているメモリ量（mono + 管理ヒープ上のUnityのメモリ）</param>
	/// <param name="usedmemory">使用メモリ。このアプリケーションで実際に使用中のメモリ</param>
	/// <param name="totalmemory">総メモリ。アプリケーションが使用できるメモリ量</param>
	public static void MemoryInfo(out long usedheap, out long usedmemory, out long totalmemory)
	{
		// usedheap is always reported as 0.
		usedheap = 0;
		// Passing false returns the current managed estimate without forcing a collection first.
		usedmemory = System.GC.GetTotalMemory(false);
		// systemMemorySize is in megabytes; multiplying by 1000 twice gives decimal bytes, for
		// example 2048 MB becomes 2,048,000,000.
		totalmemory = SystemInfo.systemMemorySize * 1000L * 1000L;
	}
	/// <summary>
	/// メモリ解放呼び出し
	/// </summary>
	public static void MemoryCollect()
	{
		// Unused assets are released first so that the collection and finalizer wait that follow
		// can reclaim what they referenced.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
	}
	//================================================================================
	/// <summary>
	/// 端末で使用されているロケール情報を設定します。例）ja-JP
	/// </summary>
	/// <param name="localize">"言語-地域" 形式のロケール文字列</param>
	public static void Localize(string localize)
	{
		HardwareService.localize = localize;
		// The string must hold a '-' or a '_' (the hint list writes both, "ja-JP" and "en_US"); "ja"
		// alone leaves a single item and items[1] throws IndexOutOfRangeException, and null throws
		// before splitting.
		string[] items = localize.Split(new string[] { "-", "_" }, System.StringSplitOptions.None);
		// For "ja-JP" or "ja_JP" the locale becomes "JP" and the language becomes "ja"; anything
		// after a second separator is dropped.
		lc_locale = items[1];
		lc_language = items[0];
	}
	/// <summary>
	/// 端末で使用されているロケール情報を返します。例）ja-JP
	/// </summary>
	/// <returns>未指定の場合、日本語環境では"ja-JP"、それ以外は"en-US"を返します。</returns>
	public static string Localize()
	{
		// The first call fixes the default from the system language, and the result is cached, so
		// later changes to the system language are not picked up.
		if (string.IsNullOrEmpty(localize))
		{
			if (Application.systemLanguage == SystemLanguage.Japanese)
			{
				Localize("ja-JP");
			}
			else
			{
				Localize("en-US");
			}
		}
		return localize;
	}
	/// <summary>
	/// 端末で使用されているロケール文字列を返します。例）JP
	/// </summary>
	/// <returns>未指定の場合は既定のロケールから求めます。</returns>
	public static string LocalizeLocale()
	{
		// Calling Localize() here fills lc_locale as a side effect before it is read.
		if (string.IsNullOrEmpty(localize))
		{
			Localize();
		}
		return lc_locale;
	}
	/// <summary>
	/// 端末で使用されている言語文字列を返します。例）en
	/// </summary>
	/// <returns>未指定の場合は既定のロケールから求めます。</returns>
	public static string LocalizeLanguage()
	{
		if (string.IsNullOrEmpty(localize))
		{
			Localize();
		}
		return lc_language;
	}
	private static string localize; // ロケール文字列
	private static string lc_locale; // ロケール
	private static string lc_language; // 言語
}
