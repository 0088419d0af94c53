/*
 * Converts between the current UTC time and whole seconds counted from the Unix epoch. The Diff
 * methods return target minus now, positive for a future time, and an optional sign clamps the
 * unwanted direction to zero. The Elapsed methods turn epoch seconds back into a DateTime, either
 * UTC, shifted by a fixed nine hours, or shifted by the machine's local offset.
 */
using System;

/// <summary>
/// UnixEpoch（1970年1月1日00:00:00 UTC）からの経過時間を処理するユーティリティ。
/// </summary>
public static class UnixEpoch
{
	static readonly DateTime UNIXEPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);//!< UNIXEOPCH（UTC)
	static readonly long UNIXEPOCHTICKS = UNIXEPOCH.Ticks;//!< UNIXEPOCH（UTC）からのTick

	public static DateTime now { get { return System.DateTime.UtcNow; } } ///< 現時刻
	public static TimeSpan nowSpan { get { return System.DateTime.UtcNow - UNIXEPOCH; } }	///< 現時刻からUNIXEPOCH（UTC)までの経過時間
	public static long nowSeconds				///< 現時刻からUNIXEPOCH（UTC)までの秒数
	{
		// The cast truncates toward zero, so 12.9 seconds becomes 12.
		get { return (long)nowSpan.TotalSeconds; }
	}

	public static TimeSpan DiffSpan(long unixtimeSeconds)///< 渡された時刻（UNIXEPOCH（UTC)から指定された秒数）から現時刻までの経過時間
	{
		return DiffSpan(unixtimeSeconds, 0);
	}

	public static TimeSpan DiffSpan(long unixtimeSeconds, int sign)///< 渡された時刻（UNIXEPOCH（UTC)から指定された秒数）から現時刻までの経過時間
	{
		long diff =
				(unixtimeSeconds * TimeSpan.TicksPerSecond)
				+ UNIXEPOCHTICKS
				- System.DateTime.UtcNow.Ticks;

		// sign above 0 turns a past target into zero, below 0 turns a future one into zero; 0
		// keeps either.
		if(sign > 0 && diff < 0)
			return TimeSpan.Zero;

		if(sign < 0 && diff > 0)
			return TimeSpan.Zero;

		return new TimeSpan(diff);
	}

	public static long DiffSeconds(long unixtimeSeconds)	///< 渡された時刻（UNIXEPOCH（UTC)から指定された秒数）から現時刻までの経過時間
	{
		return DiffSeconds(unixtimeSeconds, 0);
	}

	public static long DiffSeconds(long unixtimeSeconds, int sign) ///< 渡された時刻（UNIXEPOCH（UTC)から指定された秒数）から現時刻までの経過時間
	{
		long diff =
				unixtimeSeconds
				- (System.DateTime.UtcNow.Ticks - UNIXEPOCHTICKS) / TimeSpan.TicksPerSecond;

		if(sign > 0 && diff < 0)
			return 0;

		if(sign < 0 && diff > 0)
			return 0;

		return diff;
	}

	/**
	 * 経過秒数からDateTimeを計算する
	 *
	 * @param elapseSeconds 経過秒数
	 * @return DateTime
	 */
	public static DateTime ElapsedSeconds(long elapseSeconds)
	{
		return UNIXEPOCH.AddSeconds(elapseSeconds);
	}

	/**
	 * 経過秒数から日本時間のDateTimeを計算する
	 *
	 * @param elapseSeconds 経過秒数
	 * @return DateTime
	 */
	public static DateTime ElapsedSecondsJST( long elapseSeconds )
	{
		// The nine-hour shift is fixed with no daylight rule, and the result keeps Kind Utc.
		return UnixEpoch.ElapsedSeconds( elapseSeconds ) + new System.TimeSpan( 9, 0, 0 );
	}

	/**
	 * 経過秒数からローカル時間のDateTimeを計算する
	 *
	 * @param elapseSeconds 経過秒数
	 * @return DateTime
	 */
	public static DateTime ElapsedSecondsLocal( long elapseSeconds )
	{
		DateTime time = UnixEpoch.ElapsedSeconds( elapseSeconds );
		// The offset is looked up for that instant, so daylight saving applies; Kind stays Utc.
		return time + TimeZoneInfo.Local.GetUtcOffset( time );
	}
}
