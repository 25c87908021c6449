/*
 * Runs a gold purchase as three server rounds around one store purchase. Request_gold_buy sends
 * step1, and its reply's developer payload is passed to HtPurchase.Purchase. The store receipt's
 * signature and original JSON go out as step2; an accepted step2 leads to consuming the item, and
 * the consumed purchase's payload goes out as step3 together with the product id. The
 * PurchaseCheck methods let PurchaseCheckProcessor resume a pending purchase at step2 or step3,
 * and while it is checking, results go to FinishCurrentCheck instead of the stored callback. All
 * state is static, so a new request overwrites the callback and product id of any earlier one.
 */
using System;

public class HtPurchase_gold_buy
{
	public enum GoldBuyResult
	{
		Success,
		Fail,
		Fail_reduplication_receipt
	}

	public delegate void OnGoldBuyResult(HtPurchase_gold_buy.GoldBuyResult result);

	private static string _buyingPID = string.Empty;

	private static HtPurchase_gold_buy.OnGoldBuyResult _onGoldBuyResult = null;

	/// <summary>
	/// The server's step2 answer, kept until the consume result arrives so Handle_gold_buy_comsumed
	/// can tell "success" from "invalid_developer_payload". It is cleared there, and
	/// Handle_gold_buy_step2 asserts that it is empty on entry.
	/// </summary>
	private static string _step2_result = string.Empty;

	public static void Request_gold_buy(HtPID.Name productName, string buyGoldCount, string first, HtPurchase_gold_buy.OnGoldBuyResult onGoldBuyResult)
	{
		HtPurchase_gold_buy._onGoldBuyResult = onGoldBuyResult;
		HtPurchase_gold_buy._buyingPID = HtPID.GetPID(productName);
		// If purchasing is not available, no request is sent: the caller gets Fail and message box
		// 137 is shown.
		if (PurchaseCheckProcessor._isPurchaseAvailable)
		{
			Pj1.RequestWww("gold_buy_step1", Protocol.GoldBuyStep.MakeInput_Step1(HtPurchase_gold_buy._buyingPID, buyGoldCount, first), true);
		}
		else
		{
			HtPurchase_gold_buy._onGoldBuyResult(HtPurchase_gold_buy.GoldBuyResult.Fail);
			CommonUi._basicMsgBox.Activate((BasicMsgBox.ResultHandler)null, 137, (string[])null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
		}
	}

	public static void Handle_gold_buy_step1(bool success, string developerPayload)
	{
		if (success)
		{
			CommonUi._waitingPopup.SetActive(true);
			HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.gold_buy;
			HtPurchase.Purchase(HtPurchase_gold_buy._buyingPID, developerPayload);
		}
		else
		{
			HtPurchase_gold_buy._onGoldBuyResult(HtPurchase_gold_buy.GoldBuyResult.Fail);
		}
	}

	public static void Handle_gold_buy_purchased(BillingResult billingResult)
	{
		CommonUi._waitingPopup.SetActive(false);
		if (billingResult.isSuccess)
		{
			HtPurchase_gold_buy.Send_gold_buy_step2(billingResult.purchase);
		}
		else
		{
			HtPurchase_gold_buy._onGoldBuyResult(HtPurchase_gold_buy.GoldBuyResult.Fail);
		}
	}

	public static void PurchaseCheck_gold_buy_step2(GooglePurchaseTemplate purchase)
	{
		Util.Assert(PurchaseCheckProcessor._isPurchaseChecking, string.Empty);
		// A check makes no Request call, so the product id comes from the store purchase's SKU;
		// the consume in step2 relies on it.
		HtPurchase_gold_buy._buyingPID = purchase.SKU;
		HtPurchase_gold_buy.Send_gold_buy_step2(purchase);
	}

	public static void Send_gold_buy_step2(GooglePurchaseTemplate purchase)
	{
		Pj1.RequestWww("gold_buy_step2", Protocol.GoldBuyStep.MakeInput_Step2(purchase.signature, purchase.originalJson), true);
	}

	public static void Handle_gold_buy_step2(string result)
	{
		Util.Assert(HtPurchase_gold_buy._step2_result == string.Empty, string.Empty);
		HtPurchase_gold_buy._step2_result = result;
		// Both answers consume the item, but only "success" goes on. With
		// "invalid_developer_payload" the item is consumed, and the consume handler then reports
		// Fail or finishes the check item with false.
		if (result == "success" || result == "invalid_developer_payload")
		{
			CommonUi._waitingPopup.SetActive(true);
			HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.gold_buy;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(HtPurchase_gold_buy._buyingPID);
		}
		else
		{
			Util.Assert(false, string.Empty);
			if (PurchaseCheckProcessor._isPurchaseChecking)
			{
				HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_gold_buy_step2", new object[0]));
				PurchaseCheckProcessor.FinishCurrentCheck(false);
			}
			else
			{
				// "reduplication_receipt" maps to Fail_reduplication_receipt, and any other
				// rejected answer maps to Fail.
				HtPurchase_gold_buy._onGoldBuyResult((!(result == "reduplication_receipt")) ? HtPurchase_gold_buy.GoldBuyResult.Fail : HtPurchase_gold_buy.GoldBuyResult.Fail_reduplication_receipt);
			}
		}
	}

	public static void Handle_gold_buy_comsumed(BillingResult billingResult)
	{
		CommonUi._waitingPopup.SetActive(false);
		if (billingResult.isSuccess && HtPurchase_gold_buy._step2_result == "success")
		{
			HtPurchase_gold_buy.Send_gold_buy_step3(billingResult.purchase.developerPayload, HtPurchase_gold_buy._buyingPID);
		}
		else if (PurchaseCheckProcessor._isPurchaseChecking)
		{
			PurchaseCheckProcessor.FinishCurrentCheck(false);
		}
		else
		{
			HtPurchase_gold_buy._onGoldBuyResult(HtPurchase_gold_buy.GoldBuyResult.Fail);
		}
		// Cleared on every branch so that the next step2 answer passes the empty-state assert.
		HtPurchase_gold_buy._step2_result = string.Empty;
	}

	public static void PurchaseCheck_gold_buy_step3(string developer_payload, string pid)
	{
		Util.Assert(PurchaseCheckProcessor._isPurchaseChecking, string.Empty);
		HtPurchase_gold_buy._buyingPID = pid;
		HtPurchase_gold_buy.Send_gold_buy_step3(developer_payload, pid);
	}

	public static void Send_gold_buy_step3(string developer_payload, string pid)
	{
		Pj1.RequestWww("gold_buy_step3", Protocol.GoldBuyStep.MakeInput_Step3(developer_payload, pid), true);
	}

	public static void Handle_gold_buy_step3(bool success)
	{
		Util.Assert(success, string.Empty);
		if (PurchaseCheckProcessor._isPurchaseChecking)
		{
			if (!success)
			{
				HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_gold_buy_step3", new object[0]));
			}
			PurchaseCheckProcessor.FinishCurrentCheck(success);
		}
		else
		{
			HtPurchase_gold_buy._onGoldBuyResult((!success) ? HtPurchase_gold_buy.GoldBuyResult.Fail : HtPurchase_gold_buy.GoldBuyResult.Success);
		}
	}
}
