/// <summary>
/// The puzzle's names for the maid colours' drops, as DropBehaviour.Identity numbers: the plain drop of each maid
/// (fire = red, water = blue, earth = green, wind = yellow) and her maidrop (red burns, blue pierces, green explodes,
/// yellow flashes, as ServerTypes.FromMaidrop pairs them).
/// </summary>
public enum DropIdentity
{
	DROP_WATER = 1,		// Identity.Blue
	DROP_EARTH = 2,		// Identity.Green
	DROP_FIRE = 5,		// Identity.Red
	DROP_WIND = 6,		// Identity.Yellow

	MAIDROP_WATER = 10,	// Identity.Pierce
	MAIDROP_EARTH = 11,	// Identity.Explode
	MAIDROP_FIRE = 12,	// Identity.Burn
	MAIDROP_WIND = 13,	// Identity.Flash
}
