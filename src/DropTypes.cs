/*
 * Declares the client enums for tiaras, drops and PriItems together with their material
 * counterparts; ServerTypes maps each of them to server item codes.
 */
using UnityEngine;

public enum PriTiara {
	None = 0,

	Red,
	Blue,
	Green,
	Yellow,
}

/// <summary>
/// Red through Yellow share the values 1 to 4 with PriTiara and MaidType; the colours after them,
/// and Coin, have no matching maid.
/// </summary>
public enum PriDrop {
	None = 0,

	Red,
	Blue,
	Green,
	Yellow,

	Purple,
	Pink,
	Orange,
	Cyan,
	White,

	Coin,
}

public enum PriItem {
	None = 0,

	LongGuide,
	PlusStock,
	SlowDown,
}

/// <summary>
/// Mirrors PriItem member for member and value for value, so ServerTypes can map either one to the
/// same PriItem code.
/// </summary>
public enum PriItemSozai {
	None = 0,

	LongGuide,
	PlusStock,
	SlowDown,
}
