/*
 * Runs a daily gold purchase in three server steps around the Android billing calls. STEP1 gets a
 * developer payload from the server and starts the store purchase with it. STEP2 sends the
 * purchase signature and JSON to the server and, if they are accepted, consumes the item. STEP3
 * returns the payload so the server can finish the sale. PurchaseCheckProcessor can re-enter at
 * STEP2 or STEP3 through the PurchaseCheck_ methods, and then the outcome goes to
 * FinishCurrentCheck instead of the caller's callback.
 */
using UnityEngine;

public class HtPurchase_daily_gold_buy {

    /// <summary>
    /// Replaced by every Request or PurchaseCheck call, and used later by Purchase and consume.
    /// </summary>
    private static string _buyingPID = string.Empty;
    private static OnBuyResult _onBuyResult = null;

    public enum BuyResult {
        Success,
        Fail,
        Fail_reduplication_receipt,
    }

    public delegate void OnBuyResult(BuyResult result);

    // STEP1, デイリーゴールド購入を申請するリクエストをサーバに送る
    public static void Request_daily_gold_buy(HtPID.Name productName, OnBuyResult onBuyResult) {
        _onBuyResult = onBuyResult;
        _buyingPID = HtPID.GetPID(productName);

        // When purchases are unavailable, no request is sent: the callback gets Fail at once and
        // message 137 is shown.
        if (PurchaseCheckProcessor._isPurchaseAvailable) {
            Pj1.RequestWww("daily_gold_buy_step1", Protocol.DailyGoldBuyStep.MakeInput_Step1(_buyingPID), true);
        } else {
            _onBuyResult(BuyResult.Fail);
            CommonUi._basicMsgBox.Activate(null, 137);
        }
    }

    // STEP1, デイリーゴールド購入を申請するリクエストのレスポンス
    public static void Handle_daily_gold_buy_step1(bool success, string developerPayload) {
        if (success) {
            CommonUi._waitingPopup.SetActive(true);
            HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.daily_gold_buy;
            HtPurchase.Purchase(_buyingPID, developerPayload);
        } else {
            _onBuyResult(BuyResult.Fail);
        }
    }

    // STEP2, クライアント側のアプリ内課金（Google側と対話するフェーズ）が成功した
    public static void Handle_daily_gold_buy_purchased(BillingResult billingResult) {
        CommonUi._waitingPopup.SetActive(false);
        if (billingResult.isSuccess) {
            Send_daily_gold_buy_step2(billingResult.purchase);
        } else {
            _onBuyResult(BuyResult.Fail);
            return;
        }
    }

    // STEP2, 途中で失敗した申請を再送信
    public static void PurchaseCheck_daily_gold_buy_step2(GooglePurchaseTemplate purchase) {
        Util.Assert(PurchaseCheckProcessor._isPurchaseChecking);
        _buyingPID = purchase.SKU;
        Send_daily_gold_buy_step2(purchase);
    }


    // STEP2, 購入結果をサーバに送る
    //        レスポンス後の処理は関数 Handle_daily_gold_buy_step2 にある
    public static void Send_daily_gold_buy_step2(GooglePurchaseTemplate purchase) {
        Pj1.RequestWww("daily_gold_buy_step2", Protocol.DailyGoldBuyStep.MakeInput_Step2(purchase.signature, purchase.originalJson), true);
    }

    // STEP2, 購入結果を送った後のレスポンス
    public static void Handle_daily_gold_buy_step2(string result) {
        // Asserts that no earlier STEP2 result is still pending. Only the consume handler clears
        // the slot.
        Util.Assert(_step2_result == string.Empty);
        _step2_result = result;
        // invalid_developer_payload still consumes the item. The consume handler goes on to STEP3
        // only for "success", so this case ends as Fail.
        if ((result == "success") || (result == "invalid_developer_payload")) { // 正常時
            CommonUi._waitingPopup.SetActive(true);
            HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.daily_gold_buy;
            SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(_buyingPID);
        } else {
            Util.Assert(false);
            if (PurchaseCheckProcessor._isPurchaseChecking) {
                HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_daily_gold_buy_step2"));
                PurchaseCheckProcessor.FinishCurrentCheck(false);
            } else {
                _onBuyResult((result == "reduplication_receipt") ? BuyResult.Fail_reduplication_receipt : BuyResult.Fail);
            }
        }
    }

    /// <summary>
    /// Holds the STEP2 answer until the consume callback, which needs it to decide whether to run
    /// STEP3.
    /// </summary>
    private static string _step2_result = string.Empty;

    // STEP3, クライアント側の商品消費が終わった
    public static void Handle_daily_gold_buy_comsumed(BillingResult billingResult) {
        CommonUi._waitingPopup.SetActive(false);

        if (billingResult.isSuccess && (_step2_result == "success")) {
            Send_daily_gold_buy_step3(billingResult.purchase.developerPayload, _buyingPID);
        } else {
            if (PurchaseCheckProcessor._isPurchaseChecking) {
                PurchaseCheckProcessor.FinishCurrentCheck(false);
            } else {
                _onBuyResult(BuyResult.Fail);
            }
        }

        // Cleared on both paths, so that the next STEP2 passes its assertion.
        _step2_result = string.Empty;
    }

    public static void PurchaseCheck_daily_gold_buy_step3(string developer_payload, string pid) {
        Util.Assert(PurchaseCheckProcessor._isPurchaseChecking);
        // Takes the PID from the purchase being checked, since the static value may belong to
        // another purchase.
        _buyingPID = pid;
        Send_daily_gold_buy_step3(developer_payload, pid);
    }

    // STEP3, 購入商品を消費したらサーバにSTEP1で渡した情報を提示し処理を完了する
    public static void Send_daily_gold_buy_step3(string developer_payload, string pid) {
        Pj1.RequestWww("daily_gold_buy_step3", Protocol.DailyGoldBuyStep.MakeInput_Step3(developer_payload, pid), true);
    }

    // STEP3, サーバが処理を完了した
    public static void Handle_daily_gold_buy_step3(bool success) {
        Util.Assert(success);
        // During a purchase check the result goes only to PurchaseCheckProcessor, and the caller's
        // callback is not used.
        if (PurchaseCheckProcessor._isPurchaseChecking) {
            if (!success) {
                HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_daily_gold_buy_step3"));
            }
            PurchaseCheckProcessor.FinishCurrentCheck(success);
        } else {
            _onBuyResult(success ? BuyResult.Success : BuyResult.Fail);
        }
    }
}
