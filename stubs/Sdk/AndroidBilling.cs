// Stands in for the Android in-app billing plug-in (AndroidInAppPurchaseManager and its templates): the store answers unpaid, so every purchase fails and nothing is owned.
using System;
using System.Collections.Generic;
using System.Text.Json;

public abstract class SA_Singleton<T> where T : SA_Singleton<T>, new()
{
	static T _instance;
	public static T instance { get { return _instance ?? (_instance = new T()); } }
}

public class GoogleProductTemplate
{
	public string SKU;
	public string priceAmountMicros;
	public string priceCurrencyCode;
}

public class GooglePurchaseTemplate
{
	public string SKU;
	public string orderId;
	public string developerPayload;
	public string originalJson;
	public string signature;
}

public class AndroidInventory
{
	public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
	public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
}

public class BillingResult
{
	// Google Play billing response codes.
	public const int OK = 0, BILLING_UNAVAILABLE = 3, ERROR = 6, ITEM_NOT_OWNED = 8;

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}

	public readonly int response;
	public readonly string message;
	public readonly GooglePurchaseTemplate purchase;
	public bool isSuccess { get { return response == OK; } }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public static Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static Action<BillingResult> ActionRetrieveProducsFinished = delegate { };
	public static Action<BillingResult> ActionProductPurchased = delegate { };
	public static Action<BillingResult> ActionProductConsumed = delegate { };

	// Only a test's own call sets this: the next purchase is then paid (one purchase per call).
	public static bool PaidAnswerForTest;

	bool _connected;
	int _lastOrder;
	readonly List<GooglePurchaseTemplate> _owned = new List<GooglePurchaseTemplate>();

	// Inventory as the last retrieveProducDetails answered it; null before.
	public AndroidInventory inventory { get; private set; }

	// The store holds no product details, so the SKU is not kept.
	public void addProduct(string sku) { }

	/// <summary>
	/// The public key is ignored and setup is reported successful at once, whereas the plug-in
	/// connects to Google Play billing and can fail to set up.
	/// </summary>
	public void loadStore(string base64EncodedPublicKey)
	{
		_connected = true;
		ActionBillingSetupFinished(new BillingResult(BillingResult.OK, "Setup successful."));
	}

	public void retrieveProducDetails()
	{
		if (!_connected)
		{
			ActionRetrieveProducsFinished(new BillingResult(BillingResult.BILLING_UNAVAILABLE, "Billing service is not connected."));
			return;
		}
		inventory = new AndroidInventory { purchases = new List<GooglePurchaseTemplate>(_owned) };
		ActionRetrieveProducsFinished(new BillingResult(BillingResult.OK, "Inventory refresh successful."));
	}

	public void purchase(string sku, string developerPayload)
	{
		if (!PaidAnswerForTest)
		{
			ActionProductPurchased(new BillingResult(BillingResult.ERROR, "Purchase failed: payment not made."));
			return;
		}
		PaidAnswerForTest = false;
		// The signature is left empty, unlike Google Play, which signs each purchase's JSON so
		// that the app can check it with its public key.
		var p = new GooglePurchaseTemplate { SKU = sku, orderId = "local." + (++_lastOrder), developerPayload = developerPayload, signature = "" };
		p.originalJson = JsonSerializer.Serialize(new Dictionary<string, object> {
			{ "orderId", p.orderId }, { "productId", sku }, { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
			{ "purchaseState", 0 }, { "developerPayload", developerPayload }, { "purchaseToken", p.orderId } });
		_owned.Add(p);
		ActionProductPurchased(new BillingResult(BillingResult.OK, "Success", p));
	}

	public void consume(string sku)
	{
		GooglePurchaseTemplate p = _owned.Find(o => o.SKU == sku);
		if (p == null)
		{
			ActionProductConsumed(new BillingResult(BillingResult.ITEM_NOT_OWNED, "Item not owned: " + sku));
			return;
		}
		_owned.Remove(p);
		ActionProductConsumed(new BillingResult(BillingResult.OK, "Successful consume of sku " + sku, p));
	}
}
