/*
 * Handles a starter-pack purchase in three server steps around the store. The request stores the
 * callback and product id and sends step1, and the step1 developer payload goes to
 * HtPurchase.Purchase. The resulting receipt signature and original JSON are checked as step2, an
 * accepted step2 is followed by a store consume, and the consumed purchase's developer payload is
 * sent as step3 along with the product id. When PurchaseCheckProcessor is checking, it enters
 * through the PurchaseCheck methods at step2 or step3, and results go to FinishCurrentCheck, one
 * item at a time. Static fields hold the flow's state between the separate handler calls.
 */
using System;

public class HtPurchase_starter_pack_buy
{
	public enum BuyResult
	{
		Success,
		Fail,
		Fail_reduplication_receipt
	}

	public delegate void OnBuyResult(HtPurchase_starter_pack_buy.BuyResult result);

	private static string _buyingPID = string.Empty;

	/// <summary>
	/// Set by each request. The step2 and step3 handlers call it only outside a purchase check,
	/// while the request, step1 and purchased handlers call it on failure without looking at that
	/// flag.
	/// </summary>
	private static HtPurchase_starter_pack_buy.OnBuyResult _onBuyResult = null;

	private static string _step2_result = string.Empty;

	public static void Request_starter_pack_buy(HtPID.Name productName, HtPurchase_starter_pack_buy.OnBuyResult onBuyResult)
	{
		HtPurchase_starter_pack_buy._onBuyResult = onBuyResult;
		HtPurchase_starter_pack_buy._buyingPID = HtPID.GetPID(productName);
		if (PurchaseCheckProcessor._isPurchaseAvailable)
		{
			Pj1.RequestWww("starter_pack_buy_step1", Protocol.StarterPackBuyStep.MakeInput_Step1(HtPurchase_starter_pack_buy._buyingPID), true);
		}
		else
		{
			HtPurchase_starter_pack_buy._onBuyResult(HtPurchase_starter_pack_buy.BuyResult.Fail);
			CommonUi._basicMsgBox.Activate((BasicMsgBox.ResultHandler)null, 137, (string[])null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
		}
	}

	public static void Handle_starter_pack_buy_step1(bool success, string developerPayload)
	{
		if (success)
		{
			CommonUi._waitingPopup.SetActive(true);
			HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.starter_pack_buy;
			// The protocol is recorded in HtPurchase right ahead of each store call, both here
			// before the purchase and before consume.
			HtPurchase.Purchase(HtPurchase_starter_pack_buy._buyingPID, developerPayload);
		}
		else
		{
			HtPurchase_starter_pack_buy._onBuyResult(HtPurchase_starter_pack_buy.BuyResult.Fail);
		}
	}

	public static void Handle_starter_pack_buy_purchased(BillingResult billingResult)
	{
		CommonUi._waitingPopup.SetActive(false);
		if (billingResult.isSuccess)
		{
			HtPurchase_starter_pack_buy.Send_starter_pack_buy_step2(billingResult.purchase);
		}
		else
		{
			HtPurchase_starter_pack_buy._onBuyResult(HtPurchase_starter_pack_buy.BuyResult.Fail);
		}
	}

	public static void PurchaseCheck_starter_pack_buy_step2(GooglePurchaseTemplate purchase)
	{
		Util.Assert(PurchaseCheckProcessor._isPurchaseChecking, string.Empty);
		// No request ran during a check, so the SKU of the pending store purchase fills _buyingPID
		// for the later consume.
		HtPurchase_starter_pack_buy._buyingPID = purchase.SKU;
		HtPurchase_starter_pack_buy.Send_starter_pack_buy_step2(purchase);
	}

	public static void Send_starter_pack_buy_step2(GooglePurchaseTemplate purchase)
	{
		Pj1.RequestWww("starter_pack_buy_step2", Protocol.StarterPackBuyStep.MakeInput_Step2(purchase.signature, purchase.originalJson), true);
	}

	public static void Handle_starter_pack_buy_step2(string result)
	{
		Util.Assert(HtPurchase_starter_pack_buy._step2_result == string.Empty, string.Empty);
		HtPurchase_starter_pack_buy._step2_result = result;
		// For example, answer "success" stores "success", consumes the item, and step3 follows.
		// Answer "invalid_developer_payload" also consumes the item, but the consume handler then
		// ends with Fail.
		if (result == "success" || result == "invalid_developer_payload")
		{
			CommonUi._waitingPopup.SetActive(true);
			HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.starter_pack_buy;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(HtPurchase_starter_pack_buy._buyingPID);
		}
		else
		{
			Util.Assert(false, string.Empty);
			if (PurchaseCheckProcessor._isPurchaseChecking)
			{
				HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_starter_pack_buy_step2", new object[0]));
				PurchaseCheckProcessor.FinishCurrentCheck(false);
			}
			else
			{
				HtPurchase_starter_pack_buy._onBuyResult((!(result == "reduplication_receipt")) ? HtPurchase_starter_pack_buy.BuyResult.Fail : HtPurchase_starter_pack_buy.BuyResult.Fail_reduplication_receipt);
			}
		}
	}

	public static void Handle_starter_pack_buy_comsumed(BillingResult billingResult)
	{
		CommonUi._waitingPopup.SetActive(false);
		// Step3 is sent only when the consume worked and step2 said "success".
		if (billingResult.isSuccess && HtPurchase_starter_pack_buy._step2_result == "success")
		{
			HtPurchase_starter_pack_buy.Send_starter_pack_buy_step3(billingResult.purchase.developerPayload, HtPurchase_starter_pack_buy._buyingPID);
		}
		else if (PurchaseCheckProcessor._isPurchaseChecking)
		{
			PurchaseCheckProcessor.FinishCurrentCheck(false);
		}
		else
		{
			HtPurchase_starter_pack_buy._onBuyResult(HtPurchase_starter_pack_buy.BuyResult.Fail);
		}
		HtPurchase_starter_pack_buy._step2_result = string.Empty;
	}

	public static void PurchaseCheck_starter_pack_buy_step3(string developer_payload, string pid)
	{
		Util.Assert(PurchaseCheckProcessor._isPurchaseChecking, string.Empty);
		HtPurchase_starter_pack_buy._buyingPID = pid;
		HtPurchase_starter_pack_buy.Send_starter_pack_buy_step3(developer_payload, pid);
	}

	public static void Send_starter_pack_buy_step3(string developer_payload, string pid)
	{
		Pj1.RequestWww("starter_pack_buy_step3", Protocol.StarterPackBuyStep.MakeInput_Step3(developer_payload, pid), true);
	}

	public static void Handle_starter_pack_buy_step3(bool success)
	{
		// Outside a check, true maps to Success and false maps to Fail.
		Util.Assert(success, string.Empty);
		if (PurchaseCheckProcessor._isPurchaseChecking)
		{
			if (!success)
			{
				HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_starter_pack_buy_step3", new object[0]));
			}
			PurchaseCheckProcessor.FinishCurrentCheck(success);
		}
		else
		{
			HtPurchase_starter_pack_buy._onBuyResult((!success) ? HtPurchase_starter_pack_buy.BuyResult.Fail : HtPurchase_starter_pack_buy.BuyResult.Success);
		}
	}
}
