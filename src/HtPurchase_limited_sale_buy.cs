/*
 * Buys a limited-sale product through a store purchase wrapped in three server requests.
 * Request_limited_sale_buy sends step1 with the product id, and the reply's developer payload goes
 * into HtPurchase.Purchase. The store result's signature and original JSON are sent as step2, a
 * passing step2 triggers a store consume, and step3 carries the consumed purchase's developer
 * payload and the product id. PurchaseCheckProcessor can join the chain at step2 or step3 through
 * the PurchaseCheck methods; while _isPurchaseChecking is set, the end points call
 * FinishCurrentCheck rather than the caller's callback. All fields are static and shared by every
 * call in the chain.
 */
using System;

public class HtPurchase_limited_sale_buy
{
	public enum BuyResult
	{
		Success,
		Fail,
		Fail_reduplication_receipt
	}

	public delegate void OnBuyResult(HtPurchase_limited_sale_buy.BuyResult result);

	/// <summary>
	/// Product id used by consume and by step3. It is set by the request, or by the check entry
	/// points from the SKU or the given pid.
	/// </summary>
	private static string _buyingPID = string.Empty;

	private static HtPurchase_limited_sale_buy.OnBuyResult _onBuyResult = null;

	private static string _step2_result = string.Empty;

	public static void Request_limited_sale_buy(HtPID.Name productName, HtPurchase_limited_sale_buy.OnBuyResult onBuyResult)
	{
		HtPurchase_limited_sale_buy._onBuyResult = onBuyResult;
		HtPurchase_limited_sale_buy._buyingPID = HtPID.GetPID(productName);
		if (PurchaseCheckProcessor._isPurchaseAvailable)
		{
			Pj1.RequestWww("limited_sale_buy_step1", Protocol.LimitedSaleBuyStep.MakeInput_Step1(HtPurchase_limited_sale_buy._buyingPID), true);
		}
		else
		{
			HtPurchase_limited_sale_buy._onBuyResult(HtPurchase_limited_sale_buy.BuyResult.Fail);
			CommonUi._basicMsgBox.Activate((BasicMsgBox.ResultHandler)null, 137, (string[])null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
		}
	}

	public static void Handle_limited_sale_buy_step1(bool success, string developerPayload)
	{
		if (success)
		{
			CommonUi._waitingPopup.SetActive(true);
			// Set right before the store call, and set again before consume, so HtPurchase's
			// current protocol names this flow during each store call.
			HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.limited_sale_buy;
			HtPurchase.Purchase(HtPurchase_limited_sale_buy._buyingPID, developerPayload);
		}
		else
		{
			HtPurchase_limited_sale_buy._onBuyResult(HtPurchase_limited_sale_buy.BuyResult.Fail);
		}
	}

	public static void Handle_limited_sale_buy_purchased(BillingResult billingResult)
	{
		CommonUi._waitingPopup.SetActive(false);
		// A store failure ends the flow with Fail and sends nothing to the server.
		if (billingResult.isSuccess)
		{
			HtPurchase_limited_sale_buy.Send_limited_sale_buy_step2(billingResult.purchase);
		}
		else
		{
			HtPurchase_limited_sale_buy._onBuyResult(HtPurchase_limited_sale_buy.BuyResult.Fail);
		}
	}

	public static void PurchaseCheck_limited_sale_buy_step2(GooglePurchaseTemplate purchase)
	{
		Util.Assert(PurchaseCheckProcessor._isPurchaseChecking, string.Empty);
		HtPurchase_limited_sale_buy._buyingPID = purchase.SKU;
		HtPurchase_limited_sale_buy.Send_limited_sale_buy_step2(purchase);
	}

	public static void Send_limited_sale_buy_step2(GooglePurchaseTemplate purchase)
	{
		Pj1.RequestWww("limited_sale_buy_step2", Protocol.LimitedSaleBuyStep.MakeInput_Step2(purchase.signature, purchase.originalJson), true);
	}

	public static void Handle_limited_sale_buy_step2(string result)
	{
		Util.Assert(HtPurchase_limited_sale_buy._step2_result == string.Empty, string.Empty);
		HtPurchase_limited_sale_buy._step2_result = result;
		// Only these two answers lead to consume. The saved _step2_result then decides whether
		// Handle_limited_sale_buy_comsumed goes on to step3, and only "success" does.
		if (result == "success" || result == "invalid_developer_payload")
		{
			CommonUi._waitingPopup.SetActive(true);
			HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.limited_sale_buy;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(HtPurchase_limited_sale_buy._buyingPID);
		}
		else
		{
			Util.Assert(false, string.Empty);
			// During a check, the rejected item is logged and finished with false, so
			// PurchaseCheckProcessor moves on to the next one.
			if (PurchaseCheckProcessor._isPurchaseChecking)
			{
				HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_limited_sale_buy_step2", new object[0]));
				PurchaseCheckProcessor.FinishCurrentCheck(false);
			}
			else
			{
				HtPurchase_limited_sale_buy._onBuyResult((!(result == "reduplication_receipt")) ? HtPurchase_limited_sale_buy.BuyResult.Fail : HtPurchase_limited_sale_buy.BuyResult.Fail_reduplication_receipt);
			}
		}
	}

	public static void Handle_limited_sale_buy_comsumed(BillingResult billingResult)
	{
		CommonUi._waitingPopup.SetActive(false);
		// Both conditions are needed. A consumed item whose step2 answer was
		// "invalid_developer_payload" ends as Fail, or as a failed check item, and no step3 is
		// sent.
		if (billingResult.isSuccess && HtPurchase_limited_sale_buy._step2_result == "success")
		{
			HtPurchase_limited_sale_buy.Send_limited_sale_buy_step3(billingResult.purchase.developerPayload, HtPurchase_limited_sale_buy._buyingPID);
		}
		else if (PurchaseCheckProcessor._isPurchaseChecking)
		{
			PurchaseCheckProcessor.FinishCurrentCheck(false);
		}
		else
		{
			HtPurchase_limited_sale_buy._onBuyResult(HtPurchase_limited_sale_buy.BuyResult.Fail);
		}
		HtPurchase_limited_sale_buy._step2_result = string.Empty;
	}

	public static void PurchaseCheck_limited_sale_buy_step3(string developer_payload, string pid)
	{
		Util.Assert(PurchaseCheckProcessor._isPurchaseChecking, string.Empty);
		HtPurchase_limited_sale_buy._buyingPID = pid;
		HtPurchase_limited_sale_buy.Send_limited_sale_buy_step3(developer_payload, pid);
	}

	public static void Send_limited_sale_buy_step3(string developer_payload, string pid)
	{
		Pj1.RequestWww("limited_sale_buy_step3", Protocol.LimitedSaleBuyStep.MakeInput_Step3(developer_payload, pid), true);
	}

	public static void Handle_limited_sale_buy_step3(bool success)
	{
		Util.Assert(success, string.Empty);
		if (PurchaseCheckProcessor._isPurchaseChecking)
		{
			if (!success)
			{
				HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_limited_sale_buy_step3", new object[0]));
			}
			PurchaseCheckProcessor.FinishCurrentCheck(success);
		}
		else
		{
			HtPurchase_limited_sale_buy._onBuyResult((!success) ? HtPurchase_limited_sale_buy.BuyResult.Fail : HtPurchase_limited_sale_buy.BuyResult.Success);
		}
	}
}
