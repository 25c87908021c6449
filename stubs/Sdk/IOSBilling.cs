// Stands in for the iOS StoreKit plug-in (IOSInAppPurchaseManager and its results): the store answers unpaid, so every transaction fails.
using System;
using System.Collections.Generic;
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

	// Product details the store returned: it holds none.
	public readonly List<IOSProductTemplate> products = new List<IOSProductTemplate>();

	// The store holds no product details, so the id is not kept.
	public void addProductId(string productId) { }

	public void RequestInAppSettingState()
	{
		IsInAppPurchasesEnabled = true;
		OnPurchasesStateSettingsLoaded(IsInAppPurchasesEnabled);
	}

	public void loadStore()
	{
		OnStoreKitInitComplete(new ISN_Result(null));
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
			OnTransactionComplete(new IOSStoreKitResult(productId, InAppPurchaseState.Failed, "", new ISN_Error(2, "Payment not made.")));
			return;
		}
		PaidAnswerForTest = false;
		string receipt = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new Dictionary<string, object> {
			{ "product_id", productId }, { "transaction_id", "local." + (++_lastTransaction) }, { "purchase_date_ms", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } })));
		OnTransactionComplete(new IOSStoreKitResult(productId, InAppPurchaseState.Purchased, receipt, null));
	}
}
