/// <summary>
/// マーケットストア
/// </summary>
public static class MarketStore
{
	const string Package = "jp.example.game";
	const string AppID = "YOUR_APP_STORE_ID";

	/// <summary>
	/// 	マーケットロビーを開きます。
	/// </summary>
	public static void Open()
	{
		// Platform.StoreURI chooses between the package name and the App ID.
		HardwareService.OpenURL(Platform.StoreURI(Package, AppID));
	}
}
