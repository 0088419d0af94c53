/*
 * Collects the client notice kinds for the footer and the header, the extra modes, the ad
 * situations, and timing and count constants held as enums.
 */
using UnityEngine;

/// <summary>
/// Members take implicit values from 0, so inserting one shifts the value of every member after it.
/// </summary>
public enum FooterNotice {
	Appear,
	Disappear,
	MyroomNotice,
	KawaiiFound,
	KawaiiFavorite,
	DecorateStart,
	Decoration,
	RouletteAwake,
	RouletteRotate,
	RouletteFixed,
	RouletteFixedTrial,
	RouletteIsRetry,
	RoulettePrice,
	GachaPrice,
	GachaStart,
	LadyCapture,
	LadyBack,
}

public enum HeaderNotice {
	Appear,
	Disappear,
	Lock,
	Pause,
	Refresh,
	ExpStart,
	ExpGain,
	ExpEnd,
}

/// <summary>
/// Only None is declared, so any other DecoResID value comes from a cast.
/// </summary>
public enum DecoResID {
	None = 0,
}

public enum ExtraMode {
	None = 0,
	MaidRed = 1,
	MaidBlue = 2,
	MaidGreen = 3,
	MaidYellow = 4,
	Trial = 5,
	Witch = 6,
}

public enum AdsSituation {
	EndOfResult = 0,
	BackFromMaid = 1,
	BackFromGacha = 2,
}

/// <summary>
/// Each duration is in seconds: MadePriItem is 60 * 60 * 6 = 21600, MadeMaidrop is 7200 and
/// HeartTime is 1800.
/// </summary>
public enum ConstTime {
	None = 0,

	MadePriItem = 60 * 60 * 6,	// 6:00:00
	MadeMaidrop = 60 * 60 * 2,	// 2:00:00
	HeartTime = 60 * 30,		// 0:30:00
}

public enum ConstValue {
	None = 0,

	/// <summary>
	/// The largest number of hearts that can be held.
	/// </summary>
	HeartMax = 5,				// 最大所持
}
