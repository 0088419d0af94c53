// Stand-in for the in-app purchase plug-in (the store billing bridge: InAppPurchase, IAPSKU, IAPStatus,
// IAPReceipt, AndroidEventListener). There is no store here: the SKUs are the products the game passes
// at Start, and every purchase ends unpaid (CANCELED, no receipt). Only a test's own call to
// InAppPurchase.Testing.PayNextPurchase() makes the next purchase paid (SUCCESSED with a receipt);
// nothing in the game or the player calls it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum IAPStatus
{
	NONE = 0,
	PROCESSING,
	SUCCESSED,
	CANCELED,
	FAILED,
}

/// <summary>A product as the store lists it.</summary>
public class IAPSKU
{
	public string product;
	public string title;
	public string price;
}

/// <summary>A paid, not yet consumed purchase: its product, the purchase data and its signature.</summary>
public class IAPReceipt
{
	public string product;
	public string data;
	public string signature;
}

public static class InAppPurchase
{
	public class Initialize
	{
		public Android android = new Android();

		public class Android
		{
			public string base64encodingkey;
			public string[] products;
			public bool profiling;
		}
	}

	private static string[] s_Products;
	private static IAPStatus s_Purchase = IAPStatus.NONE;
	private static IAPStatus s_Consume = IAPStatus.NONE;
	private static readonly List<IAPReceipt> s_Receipts = new List<IAPReceipt>();
	private static bool s_PayNext;

	public static bool Supported() { return true; }

	/// <summary>True once Start has handed the products over.</summary>
	public static bool Available() { return s_Products != null; }

	public static void Start(Initialize initialize)
	{
		s_Products = initialize.android.products ?? new string[0];
		s_Purchase = IAPStatus.NONE;
		s_Consume = IAPStatus.NONE;
	}

	public static void Destroy()
	{
		s_Products = null;
	}

	public static void Purchase(string product)
	{
		if (!Available() || Array.IndexOf(s_Products, product) < 0)
		{
			s_Purchase = IAPStatus.FAILED;
			return;
		}
		if (s_PayNext)
		{
			s_PayNext = false;
			var order = Guid.NewGuid().ToString("N");
			s_Receipts.Add(new IAPReceipt
			{
				product = product,
				data = "{\"orderId\":\"" + order + "\",\"productId\":\"" + product + "\"}",
				signature = "stand-in",
			});
			s_Purchase = IAPStatus.SUCCESSED;
			return;
		}
		// Unpaid: the store answers as if the buyer backed out.
		s_Purchase = IAPStatus.CANCELED;
	}

	public static IAPStatus PurchaseStatus() { return s_Purchase; }

	/// <summary>The oldest paid purchase not yet consumed, or null.</summary>
	public static IAPReceipt Receipt() { return s_Receipts.Count > 0 ? s_Receipts[0] : null; }

	public static void Consume(IAPReceipt receipt)
	{
		s_Consume = s_Receipts.Remove(receipt) ? IAPStatus.SUCCESSED : IAPStatus.FAILED;
	}

	public static IAPStatus ConsumeStatus() { return s_Consume; }

	/// <summary>The store screen's result; no store screen opens here, so no purchase waits on it.</summary>
	public static void ActivityResult(int requestCode, int resultCode, AndroidJavaObject data)
	{
	}

	public static class Utility
	{
		/// <summary>The products given at Start, or null before Start.</summary>
		public static IAPSKU[] GetSKU()
		{
			if (!Available()) return null;
			var skus = new IAPSKU[s_Products.Length];
			for (int i = 0; i < skus.Length; ++i)
			{
				skus[i] = new IAPSKU { product = s_Products[i], title = s_Products[i], price = string.Empty };
			}
			return skus;
		}
	}

	/// <summary>For tests only: the billing answers unpaid unless a test asks otherwise.</summary>
	public static class Testing
	{
		/// <summary>The next purchase of a listed product is paid and leaves a receipt.</summary>
		public static void PayNextPurchase() { s_PayNext = true; }

		/// <summary>Back to the state before Start: no products, no receipts, unpaid.</summary>
		public static void Reset()
		{
			s_Products = null;
			s_Purchase = IAPStatus.NONE;
			s_Consume = IAPStatus.NONE;
			s_Receipts.Clear();
			s_PayNext = false;
		}
	}
}

/// <summary>Forwards Android activity results to whoever listens; no activity runs here, so none come.</summary>
public static class AndroidEventListener
{
	public delegate void ActivityResultHandler(int requestCode, int resultCode, AndroidJavaObject data);

	public static event ActivityResultHandler onActivityResult;

	public static void StartListening() { }

	public static void Destroy()
	{
		onActivityResult = null;
	}
}
