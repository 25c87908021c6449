/*
 * Carries a loser-pack purchase from server approval through the store and back. Step1 asks the
 * server for a developer payload, and HtPurchase.Purchase buys the product with it. Step2 sends
 * the receipt signature and original JSON, a passing step2 consumes the item in the store, and
 * step3 reports the consumed purchase's payload and the product id. The PurchaseCheck entry points
 * let PurchaseCheckProcessor re-enter at step2 for a store purchase or at step3 for a
 * server-listed one, setting _buyingPID because no request ran. Each result ends either at the
 * stored callback or, while a check is running, at FinishCurrentCheck.
 */
using System;

public class HtPurchase_loser_pack_buy
{
	public enum BuyResult
	{
		Success,
		Fail,
		Fail_reduplication_receipt
	}

	public delegate void OnBuyResult(HtPurchase_loser_pack_buy.BuyResult result);

	private static string _buyingPID = string.Empty;

	private static HtPurchase_loser_pack_buy.OnBuyResult _onBuyResult = null;

	/// <summary>
	/// Holds the step2 answer across the consume call. Empty means no answer is pending, which
	/// Handle_loser_pack_buy_step2 asserts on entry.
	/// </summary>
	private static string _step2_result = string.Empty;

	public static void Request_loser_pack_buy(HtPID.Name productName, HtPurchase_loser_pack_buy.OnBuyResult onBuyResult)
	{
		HtPurchase_loser_pack_buy._onBuyResult = onBuyResult;
		HtPurchase_loser_pack_buy._buyingPID = HtPID.GetPID(productName);
		// When this is false, the caller hears Fail at once and message box 137 appears; no server
		// request is made.
		if (PurchaseCheckProcessor._isPurchaseAvailable)
		{
			Pj1.RequestWww("loser_pack_buy_step1", Protocol.LoserPackBuyStep.MakeInput_Step1(HtPurchase_loser_pack_buy._buyingPID), true);
		}
		else
		{
			HtPurchase_loser_pack_buy._onBuyResult(HtPurchase_loser_pack_buy.BuyResult.Fail);
			CommonUi._basicMsgBox.Activate((BasicMsgBox.ResultHandler)null, 137, (string[])null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
		}
	}

	public static void Handle_loser_pack_buy_step1(bool success, string developerPayload)
	{
		if (success)
		{
			CommonUi._waitingPopup.SetActive(true);
			HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.loser_pack_buy;
			HtPurchase.Purchase(HtPurchase_loser_pack_buy._buyingPID, developerPayload);
		}
		else
		{
			HtPurchase_loser_pack_buy._onBuyResult(HtPurchase_loser_pack_buy.BuyResult.Fail);
		}
	}

	public static void Handle_loser_pack_buy_purchased(BillingResult billingResult)
	{
		CommonUi._waitingPopup.SetActive(false);
		if (billingResult.isSuccess)
		{
			HtPurchase_loser_pack_buy.Send_loser_pack_buy_step2(billingResult.purchase);
		}
		else
		{
			HtPurchase_loser_pack_buy._onBuyResult(HtPurchase_loser_pack_buy.BuyResult.Fail);
		}
	}

	public static void PurchaseCheck_loser_pack_buy_step2(GooglePurchaseTemplate purchase)
	{
		Util.Assert(PurchaseCheckProcessor._isPurchaseChecking, string.Empty);
		HtPurchase_loser_pack_buy._buyingPID = purchase.SKU;
		HtPurchase_loser_pack_buy.Send_loser_pack_buy_step2(purchase);
	}

	public static void Send_loser_pack_buy_step2(GooglePurchaseTemplate purchase)
	{
		Pj1.RequestWww("loser_pack_buy_step2", Protocol.LoserPackBuyStep.MakeInput_Step2(purchase.signature, purchase.originalJson), true);
	}

	public static void Handle_loser_pack_buy_step2(string result)
	{
		Util.Assert(HtPurchase_loser_pack_buy._step2_result == string.Empty, string.Empty);
		HtPurchase_loser_pack_buy._step2_result = result;
		// Worked cases: "success" leads to consume and then step3; "invalid_developer_payload"
		// leads to consume and then Fail; "reduplication_receipt" gives Fail_reduplication_receipt
		// with no consume.
		if (result == "success" || result == "invalid_developer_payload")
		{
			CommonUi._waitingPopup.SetActive(true);
			HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.loser_pack_buy;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(HtPurchase_loser_pack_buy._buyingPID);
		}
		else
		{
			Util.Assert(false, string.Empty);
			if (PurchaseCheckProcessor._isPurchaseChecking)
			{
				HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_loser_pack_buy_step2", new object[0]));
				PurchaseCheckProcessor.FinishCurrentCheck(false);
			}
			else
			{
				HtPurchase_loser_pack_buy._onBuyResult((!(result == "reduplication_receipt")) ? HtPurchase_loser_pack_buy.BuyResult.Fail : HtPurchase_loser_pack_buy.BuyResult.Fail_reduplication_receipt);
			}
		}
	}

	public static void Handle_loser_pack_buy_comsumed(BillingResult billingResult)
	{
		CommonUi._waitingPopup.SetActive(false);
		if (billingResult.isSuccess && HtPurchase_loser_pack_buy._step2_result == "success")
		{
			// The product id comes from _buyingPID rather than from the consumed purchase, while
			// the developer payload comes from the consume result.
			HtPurchase_loser_pack_buy.Send_loser_pack_buy_step3(billingResult.purchase.developerPayload, HtPurchase_loser_pack_buy._buyingPID);
		}
		else if (PurchaseCheckProcessor._isPurchaseChecking)
		{
			PurchaseCheckProcessor.FinishCurrentCheck(false);
		}
		else
		{
			HtPurchase_loser_pack_buy._onBuyResult(HtPurchase_loser_pack_buy.BuyResult.Fail);
		}
		// Reset after every branch, leaving room for the next step2 answer to be stored.
		HtPurchase_loser_pack_buy._step2_result = string.Empty;
	}

	public static void PurchaseCheck_loser_pack_buy_step3(string developer_payload, string pid)
	{
		Util.Assert(PurchaseCheckProcessor._isPurchaseChecking, string.Empty);
		HtPurchase_loser_pack_buy._buyingPID = pid;
		HtPurchase_loser_pack_buy.Send_loser_pack_buy_step3(developer_payload, pid);
	}

	public static void Send_loser_pack_buy_step3(string developer_payload, string pid)
	{
		Pj1.RequestWww("loser_pack_buy_step3", Protocol.LoserPackBuyStep.MakeInput_Step3(developer_payload, pid), true);
	}

	public static void Handle_loser_pack_buy_step3(bool success)
	{
		Util.Assert(success, string.Empty);
		// During a check, the step3 outcome closes the current item and starts the next one.
		if (PurchaseCheckProcessor._isPurchaseChecking)
		{
			if (!success)
			{
				HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_loser_pack_buy_step3", new object[0]));
			}
			PurchaseCheckProcessor.FinishCurrentCheck(success);
		}
		else
		{
			HtPurchase_loser_pack_buy._onBuyResult((!success) ? HtPurchase_loser_pack_buy.BuyResult.Fail : HtPurchase_loser_pack_buy.BuyResult.Success);
		}
	}
}
