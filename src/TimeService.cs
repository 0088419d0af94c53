using UnityEngine;

public static class TimeService
{
	static float _scale = 1.0f;

	static bool _sleep;
	/// <summary>
	/// 取得或指定 暫停
	/// </summary>
	public static bool sleep
	{
		get
		{
			return _sleep;
		}
		set
		{
			_sleep = value;
			// Pausing forces timeScale to 0 but keeps the stored scale, so unpausing restores it.
			Time.timeScale = (value) ? 0 : _scale;
		}
	}
	/// <summary>
	/// 取得或指定 時間尺度
	/// </summary>
	public static float scale
	{
		get
		{
			return _scale;
		}
		set
		{
			_scale = value;
			// While paused, a new scale is only stored; it takes effect when the pause ends.
			Time.timeScale = (_sleep) ? 0 : value;
		}
	}
	/// <summary>
	/// 取得 繞過暫停 Ticks
	/// </summary>
	public static long tick
	{
		get
		{
			// Converts seconds to 100 ns ticks: 1.5 s gives 15,000,000.
			return (long)(Time.realtimeSinceStartup * 10000000.0);
		}
	}
	/// <summary>
	/// 取得 繞過暫停 毫秒(千分之一秒)
	/// </summary>
	public static int millisecond
	{
		get
		{
			return (int)(Time.realtimeSinceStartup * 1000);
		}
	}
	/// <summary>
	/// 自訂 amt(繞過預設的 Time.deltaTime)
	/// </summary>
	public static float elapse
	{
		get;
		set;
	}
	/// <summary>
	/// 取得 下一影格所經過的時間(根據目前的畫面更新速率，每影格都不一樣)
	/// </summary>
	public static float deltaTime
	{
		get
		{
			// An elapse of zero or less falls back to Unity's delta, which is 0 while paused.
			return (elapse > 0.0f) ? elapse : Time.deltaTime;
		}
	}
	/// <summary>
	/// 取得 下一影格所經過的時間
	/// </summary>
	public static int deltaTimeMS
	{
		get
		{
			return Mathf.RoundToInt(deltaTime * 1000);
		}
	}

	[UnityEngine.Scripting.Preserve]
	static void Awake()
	{
	}
	[UnityEngine.Scripting.Preserve]
	static void Update()
	{
	}
}
