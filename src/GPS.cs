/// <summary>
/// 位置情報
/// Registered only when the "gps" hint is on (Control leaves it off); nothing in the game reads a
/// position. frequency is the reading interval in seconds; -1 with frequencyOnce is one reading on demand.
/// </summary>
public static class GPS
{
	public static float frequency { get; set; }
	public static bool frequencyOnce { get; set; }
}
