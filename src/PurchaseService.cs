/*
 * Wraps the InAppPurchase plugin as static calls. Ready hooks Android activity results and starts
 * the plugin with the license key, product ids and trace flag. Purchase, Receipt and Consume then
 * drive a purchase, and each is paired with a status query for polling. Destroy stops the plugin
 * and then the listener. The SKU list is fetched on the first read of sku and cached after that.
 */
using UnityEngine;

/// <summary>
/// パーチェスAPIラッパー
/// </summary>
public static class PurchaseService
{
	/// <summary>
	/// プロファイラ利用
	/// </summary>
	public static bool trace
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// パーチェスAPI対応デバイスであるかを取得
	/// </summary>
	public static bool isSupport
	{
		get
		{
			return InAppPurchase.Supported();
		}
	}

	/// <summary>
	/// パーチェスサーバから商品情報を取得済みであるか
	/// </summary>
	public static bool isAvailable
	{
		get
		{
			return InAppPurchase.Available();
		}
	}

	/// <summary>
	/// 商品情報
	/// </summary>
	private static IAPSKU[] _sku = null;
	public static IAPSKU[] sku
	{
		get
		{
			if(_sku == null) {
				// The result is cached only when it is non-null; a null result means the next read
				// calls GetSKU again.
				_sku = InAppPurchase.Utility.GetSKU();
			}
			return _sku;
		}
	}

	/// <summary>
	/// もぎり準備
	/// </summary>
	public static void Ready()
	{
		InAppPurchase.Initialize initialize = new InAppPurchase.Initialize();

		// Passes Android activity results on to the plugin. The lambda is added on each Ready
		// call, so calling Ready twice forwards each result twice.
		AndroidEventListener.onActivityResult += (int requestCode, int resultCode, AndroidJavaObject data) =>
		{
			InAppPurchase.ActivityResult(requestCode, resultCode, data);
		};
		AndroidEventListener.StartListening();

		initialize.android.base64encodingkey = _b64key;
		initialize.android.products = _products;
		initialize.android.profiling = trace;
		// Start comes last because it takes the initialize object after the key, products and
		// profiling fields are filled.
		InAppPurchase.Start(initialize);
	}

	/// <summary>
	/// もぎり終了
	/// </summary>
	public static void Destroy()
	{
		InAppPurchase.Destroy();

		AndroidEventListener.Destroy();
	}

	/// <summary>
	/// 購入
	/// </summary>
	public static void Purchase(IAPSKU sku)
	{
		InAppPurchase.Purchase(sku.product);
	}

	/// <summary>
	/// 購入進捗
	/// </summary>
	public static IAPStatus PurchaseStatus()
	{
		return InAppPurchase.PurchaseStatus();
	}

	/// <summary>
	/// 領収書
	/// </summary>
	public static IAPReceipt Receipt()
	{
		return InAppPurchase.Receipt();
	}

	/// <summary>
	/// 消費
	/// </summary>
	public static void Consume(IAPReceipt receipt)
	{
		// Pass the receipt from Receipt here after a purchase, then poll ConsumeStatus.
		InAppPurchase.Consume(receipt);
	}

	/// <summary>
	/// 消費進捗
	/// </summary>
	/// <returns></returns>
	public static IAPStatus ConsumeStatus()
	{
		return InAppPurchase.ConsumeStatus();
	}

	// ライセンスキー
	private static string _b64key = "YOUR_BASE64_LICENSE_KEY";
	private static string[] _products = {
		"com.example.game.jewel1",
		"com.example.game.jewel2",
		"com.example.game.jewel3",
		"com.example.game.jewel4",
		"com.example.game.jewel5",
		"com.example.game.jewel6",
	};
}
