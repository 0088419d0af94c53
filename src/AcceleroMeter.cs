/// <summary>
/// 加速度センサー
/// Registered by default (the "accelmeter" hint) with Awake/Update; nothing in the game reads the
/// sensor, so it holds nothing, and the names it is registered with are skipped.
/// </summary>
public static class AcceleroMeter
{
}
