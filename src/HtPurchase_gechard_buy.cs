/*
 * Runs a gechard purchase in the same three server steps used for daily gold, around the Android
 * billing calls. The callback also carries the equipped skin's person ID and equip ID. Those IDs
 * come only from the STEP3 server response, and every failure path passes 0 for both. A request
 * first records the callback and the PID, then STEP1 gets a payload and starts Purchase. STEP2
 * sends the purchase and consumes the item on acceptance, and STEP3 completes the sale on the
 * server. PurchaseCheckProcessor re-enters at STEP2 or STEP3, in which case results go to
 * FinishCurrentCheck instead.
 */
using UnityEngine;

public class HtPurchase_gechard_buy {

    /// <summary>
    /// Overwritten by every request or purchase check, then used by Purchase and consume, so only
    /// one gechard purchase can be in progress at once.
    /// </summary>
    private static string _buyingPID = string.Empty;
    private static OnBuyResult _onBuyResult = null;

    public enum BuyResult {
        Success,
        Fail,
        Fail_reduplication_receipt,
    }

    public delegate void OnBuyResult(BuyResult result, uint skinEquipPersonId, int skinEquipId);

    // STEP1, ゲチャード購入を申請するリクエストをサーバに送る
    public static void Request_gechard_buy(HtPID.Name productName, OnBuyResult onBuyResult) {
        _onBuyResult = onBuyResult;
        _buyingPID = HtPID.GetPID(productName);

        if (PurchaseCheckProcessor._isPurchaseAvailable) {
            Pj1.RequestWww("gechard_buy_step1", Protocol.GechardBuyStep.MakeInput_Step1(_buyingPID), true);
        } else {
            // With purchases unavailable, no server request is made: the callback gets Fail with
            // zero IDs, and message 137 is shown.
            _onBuyResult(BuyResult.Fail, 0, 0);
            CommonUi._basicMsgBox.Activate(null, 137);
        }
    }

    // STEP1, ゲチャード購入を申請するリクエストのレスポンス
    public static void Handle_gechard_buy_step1(bool success, string developerPayload) {
        if (success) {
            CommonUi._waitingPopup.SetActive(true);
            HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.gechard_buy;
            HtPurchase.Purchase(_buyingPID, developerPayload);
        } else {
            _onBuyResult(BuyResult.Fail, 0, 0);
        }
    }

    // STEP2, クライアント側のアプリ内課金（Google側と対話するフェーズ）が成功した
    public static void Handle_gechard_buy_purchased(BillingResult billingResult) {
        CommonUi._waitingPopup.SetActive(false);
        if (billingResult.isSuccess) {
            Send_gechard_buy_step2(billingResult.purchase);
        } else {
            _onBuyResult(BuyResult.Fail, 0, 0);
            return;
        }
    }

    // STEP2, 途中で失敗した申請を再送信
    public static void PurchaseCheck_gechard_buy_step2(GooglePurchaseTemplate purchase) {
        Util.Assert(PurchaseCheckProcessor._isPurchaseChecking);
        _buyingPID = purchase.SKU;
        Send_gechard_buy_step2(purchase);
    }


    // STEP2, 購入結果をサーバに送る
    //        レスポンス後の処理は関数 Handle_gechard_buy_step2 にある
    public static void Send_gechard_buy_step2(GooglePurchaseTemplate purchase) {
        Pj1.RequestWww("gechard_buy_step2", Protocol.GechardBuyStep.MakeInput_Step2(purchase.signature, purchase.originalJson), true);
    }

    // STEP2,レスポンス
    public static void Handle_gechard_buy_step2(string result) {
        // The previous STEP2 result must already have been cleared, which happens only in
        // Handle_gechard_buy_comsumed.
        Util.Assert(_step2_result == string.Empty);
        _step2_result = result;
        // invalid_developer_payload is consumed like success, but STEP3 later runs only for
        // "success", so the caller ends up with Fail.
        if ((result == "success") || (result == "invalid_developer_payload")) { // 正常時
            CommonUi._waitingPopup.SetActive(true);
            HtPurchase._curPurchaseProtocol = HtPurchase.PurchaseProtocol.gechard_buy;
            SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(_buyingPID);
        } else {
            Util.Assert(false);
            if (PurchaseCheckProcessor._isPurchaseChecking) {
                HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_gechard_buy_step2"));
                PurchaseCheckProcessor.FinishCurrentCheck(false);
            } else {
                // Only the reduplication_receipt answer maps to its own result; any other string
                // becomes Fail.
                _onBuyResult((result == "reduplication_receipt") ? BuyResult.Fail_reduplication_receipt : BuyResult.Fail, 0, 0);
            }
        }
    }

    /// <summary>
    /// Bridges the STEP2 response and the consume callback, which checks it before sending STEP3.
    /// </summary>
    private static string _step2_result = string.Empty;

    // STEP3, クライアント側の商品消費が終わった
    public static void Handle_gechard_buy_comsumed(BillingResult billingResult) {
        CommonUi._waitingPopup.SetActive(false);

        if (billingResult.isSuccess && (_step2_result == "success")) {
            Send_gechard_buy_step3(billingResult.purchase.developerPayload, _buyingPID);
        } else {
            if (PurchaseCheckProcessor._isPurchaseChecking) {
                PurchaseCheckProcessor.FinishCurrentCheck(false);
            } else {
                _onBuyResult(BuyResult.Fail, 0, 0);
            }
        }

        // Emptied whatever the outcome, so the next STEP2 passes its assertion.
        _step2_result = string.Empty;
    }

    public static void PurchaseCheck_gechard_buy_step3(string developer_payload, string pid) {
        Util.Assert(PurchaseCheckProcessor._isPurchaseChecking);
        // Restores the SKU of the purchase being checked, because the static PID may be left over
        // from another purchase.
        _buyingPID = pid;
        Send_gechard_buy_step3(developer_payload, pid);
    }

    // STEP3, 購入商品を消費したらサーバにSTEP1で渡した情報を提示し処理を完了する
    public static void Send_gechard_buy_step3(string developer_payload, string pid) {
        Pj1.RequestWww("gechard_buy_step3", Protocol.GechardBuyStep.MakeInput_Step3(developer_payload, pid), true);
    }

    // STEP3, サーバが処理を完了した
    public static void Handle_gechard_buy_step3(bool success, uint skinEquipPersonId, int skinEquipId) {
        Util.Assert(success);
        // During a purchase check the skin IDs are dropped and only success or failure reaches
        // PurchaseCheckProcessor.
        if (PurchaseCheckProcessor._isPurchaseChecking) {
            if (!success) {
                HtLog.Log(string.Format("[PurchaseCheck Failed] Handle_gechard_buy_step3"));
            }
            PurchaseCheckProcessor.FinishCurrentCheck(success);
        } else {
            _onBuyResult(success ? BuyResult.Success : BuyResult.Fail, skinEquipPersonId, skinEquipId);
        }
    }
}
