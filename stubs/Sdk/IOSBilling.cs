// Stands in for the iOS StoreKit plug-in (IOSInAppPurchaseManager and its results): the store lists the products the game
// registers at the prices of its US storefront, and answers unpaid, so every transaction fails.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public abstract class ISN_Singleton<T> where T : ISN_Singleton<T>, new()
{
	static T _instance;
	public static T Instance { get { return _instance ?? (_instance = new T()); } }
}

public class ISN_Error
{
	public ISN_Error(int code, string description)
	{
		Code = code;
		Description = description;
	}

	public readonly int Code;
	public readonly string Description;
}

public class ISN_Result
{
	public ISN_Result(ISN_Error error)
	{
		Error = error;
	}

	public readonly ISN_Error Error;
	public bool IsSucceeded { get { return Error == null; } }
}

public class IOSStoreKitRestoreResult : ISN_Result
{
	public IOSStoreKitRestoreResult(ISN_Error error) : base(error) { }
}

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class IOSStoreKitResult : ISN_Result
{
	public IOSStoreKitResult(string productIdentifier, InAppPurchaseState state, string receipt, ISN_Error error) : base(error)
	{
		ProductIdentifier = productIdentifier;
		State = state;
		Receipt = receipt;
	}

	public readonly string ProductIdentifier;
	public readonly InAppPurchaseState State;
	public readonly string Receipt;
}

public class IOSProductTemplate
{
	public string id;
	public string price;
	public string localizedPrice;
	public string currencyCode;
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
	public static Action<bool> OnPurchasesStateSettingsLoaded = delegate { };
	public static Action<ISN_Result> OnStoreKitInitComplete = delegate { };
	public static Action<IOSStoreKitResult> OnTransactionComplete = delegate { };
	public static Action<IOSStoreKitRestoreResult> OnRestoreComplete = delegate { };

	// Only a test's own call sets this: the next purchase is then paid (one purchase per call).
	public static bool PaidAnswerForTest;

	int _lastTransaction;

	public bool IsInAppPurchasesEnabled { get; private set; }

	static readonly CultureInfo UsStorefront = CultureInfo.GetCultureInfo("en-US");

	readonly List<string> _productIds = new List<string>();

	// Product details the store returned for the registered ids.
	public readonly List<IOSProductTemplate> products = new List<IOSProductTemplate>();

	// The ids go to the store as a set.
	public void addProductId(string productId)
	{
		if (!_productIds.Contains(productId)) _productIds.Add(productId);
	}

	public void RequestInAppSettingState()
	{
		IsInAppPurchasesEnabled = true;
		OnPurchasesStateSettingsLoaded(IsInAppPurchasesEnabled);
	}

	// Each registered id the storefront sells, with its price, the price in the storefront's currency format and the
	// currency code; an id it does not sell is left out.
	public void loadStore()
	{
		Dictionary<string, string> prices = StorefrontPrices();
		products.Clear();
		foreach (string id in _productIds)
			if (prices.TryGetValue(id, out string price))
				products.Add(new IOSProductTemplate { id = id, price = price, localizedPrice = decimal.Parse(price, CultureInfo.InvariantCulture).ToString("C", UsStorefront), currencyCode = "USD" });
		OnStoreKitInitComplete(new ISN_Result(null));
	}

	// The prices the developer set for the US storefront: the game's price table (Db/db_product), the USD cell of the
	// row whose pid_apple is the product id, read in its BinaryDBParser layout.
	static Dictionary<string, string> StorefrontPrices()
	{
		var prices = new Dictionary<string, string>();
		var table = (UnityEngine.TextAsset)UnityEngine.Resources.Load("Db/db_product", typeof(UnityEngine.TextAsset));
		var r = new BinaryReader(new MemoryStream(table.bytes));
		var cols = new List<string>();
		for (int n = r.ReadInt32(); n > 0; n--) cols.Add(r.ReadString());
		for (int n = r.ReadInt32(); n > 0; n--) r.ReadString();
		for (int n = r.ReadInt32(); n > 0; n--)
		{
			var row = new List<string>();
			for (int m = r.ReadInt32(); m > 0; m--) row.Add(r.ReadString());
			prices[row[cols.IndexOf("pid_apple")]] = row[cols.IndexOf("USD")];
		}
		return prices;
	}

	public IOSProductTemplate GetProductById(string productId)
	{
		return products.Find(p => p.id == productId);
	}

	public void buyProduct(string productId)
	{
		if (!PaidAnswerForTest)
		{
			// SKErrorPaymentCancelled
			UnityEngine.Debug.Log("[StoreKit] buyProduct " + productId + ": failed, payment not made");
			OnTransactionComplete(new IOSStoreKitResult(productId, InAppPurchaseState.Failed, "", new ISN_Error(2, "Payment not made.")));
			return;
		}
		PaidAnswerForTest = false;
		string receipt = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new Dictionary<string, object> {
			{ "product_id", productId }, { "transaction_id", "local." + (++_lastTransaction) }, { "purchase_date_ms", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } })));
		OnTransactionComplete(new IOSStoreKitResult(productId, InAppPurchaseState.Purchased, receipt, null));
	}
}
