/// <summary>
/// ゲームパッド入力
/// Registered only when the "gamepad" hint is on (Control leaves it off); nothing in the game reads
/// a gamepad, so it holds nothing, and the Awake/Update names it is registered with are skipped.
/// </summary>
public static class GamepadService
{
}
