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
}

public enum MaidDrop {
	None = 0,

	Burn,
	Pierce,
	Explode,
	Flash,
}
