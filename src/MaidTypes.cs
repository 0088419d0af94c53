using UnityEngine;

/// <summary>
/// Red to Yellow are 1 to 4, the same numbers as the server maid codes.
/// </summary>
public enum MaidType {
	None = 0,

	Red,
	Blue,
	Green,
	Yellow,

	// the puzzle's names for the same maids
	MAID_FIRE = Red, MAID_WATER = Blue, MAID_EARTH = Green, MAID_WIND = Yellow,
}

public enum MaidDrop {
	None = 0,

	Burn,
	Pierce,
	Explode,
	Flash,
}
