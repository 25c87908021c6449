/*
 * Runs one iOS StoreKit purchase at a time, using static state that every method here shares. Init
 * registers the product IDs and subscribes to StoreKit events. Once settings and the store load,
 * product info goes to HtPID and HtPurchase is told that initialization finished. A
 * RequestProductBuy overload records the product, its ID and the caller's callback, then starts
 * the buy. A Purchased transaction sends the receipt to the game server on an endpoint chosen by
 * product. ProductPayment then hands the outcome to the stored callback and clears the state. Both
 * later steps switch on the stored product name, so a RequestProductBuy call must come first.
 */
using UnityEngine;
using System;


public class HtPurchaseIOS
{
    /// <summary>
    /// Product of the purchase in flight, or kInvalid when there is none. ProductPayment, the
    /// Failed branch and the receipt sender all read it to decide what to do.
    /// </summary>
    private static HtPID.Name productName = HtPID.Name.kInvalid;
    /// <summary>
    /// Store product ID looked up from productName. ProductPayment sends it to IGAW on success,
    /// then resets it to empty.
    /// </summary>
    private static string              buyingPID       = string.Empty;
    /// <summary>
    /// One result callback per product family. Each RequestProductBuy overload sets only its own,
    /// and ProductPayment picks which one to call from productName. None of them is cleared when a
    /// purchase ends.
    /// </summary>
    private static HtPurchase_gold_buy.OnGoldBuyResult onGoldBuyResult = null;
    private static HtPurchase_limited_sale_buy.OnBuyResult onLimitedBuyResult = null;
    private static HtPurchase_gechard_buy.OnBuyResult  ongechardBuyResult = null;
    private static HtPurchase_daily_gold_buy.OnBuyResult onDailyGoldBuyResult = null;
    private static HtPurchase_loser_pack_buy.OnBuyResult onLoserPackBuyResult = null;
    private static HtPurchase_starter_pack_buy.OnBuyResult onStarterPackBuyResult = null;
    /// <summary>
    /// Gold amount and first-purchase flag for the server request. Only the gold overload sets it,
    /// the gold branch of the receipt sender refuses to continue without it, and ProductPayment
    /// clears it.
    /// </summary>
    private static GoldStruct goldParms = null;


    // 購入をしているかのフラグ.
    public static bool IsPurchasing { get; set; }


    // ストアキットを初期化し購入準備をします.
    public static void Init()
    {
        // 先にプロダクトIDをリストに登録しないと、ストアに問い合わせされません.
        for (int i = 0; i < HtPID.kApplePIDList.Length; i ++){
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.addProductId(HtPID.kApplePIDList[i]);
        }

        // The settings and store-init handlers remove themselves after one call. The transaction
        // and restore handlers are never removed in this class, so each further call of Init would
        // attach them once more.
        IOSInAppPurchaseManager.OnStoreKitInitComplete       += IOSInAppPurchaseManager_OnStoreKitInitComplete;
        IOSInAppPurchaseManager.OnTransactionComplete        += IOSInAppPurchaseManager_OnTransactionComplete;
        IOSInAppPurchaseManager.OnPurchasesStateSettingsLoaded  += IOSInAppPurchaseManager_OnPurchasesStateSettingsLoaded;
        IOSInAppPurchaseManager.OnRestoreComplete               += IOSInAppPurchaseManager_OnRestoreComplete;

        //インアプ設定を問い合わせる.
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.RequestInAppSettingState();
    }


    // ゴールド購入用　iOS.
    public static void RequestProductBuy(HtPID.Name _productName, GoldStruct _goldParms, HtPurchase_gold_buy.OnGoldBuyResult _onBuyResult)
    {
        // The popup stays up while StoreKit and then the server work. Within this class it is
        // hidden only in the Failed branch of the transaction handler.
        if (CommonUi._waitingPopup != null) {
            CommonUi._waitingPopup.SetActive(true);
        }

        // Only one purchase can be tracked at a time. A second call before ProductPayment
        // overwrites productName, buyingPID and the callback of its own overload.
        IsPurchasing = true;
        productName   = _productName;
        buyingPID     = HtPID.GetPID(_productName);
        goldParms     = _goldParms;
        onGoldBuyResult = _onBuyResult;

        if (BuildConfig._config == BuildConfig.Config.DEV){
            Debug.Log(string.Format("try buy product id : {0}", buyingPID));
        }

        // The outcome arrives later, through IOSInAppPurchaseManager_OnTransactionComplete.
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.buyProduct(buyingPID);
    }
    // デイリーゴールド購入用　iOS.
    public static void RequestProductBuy(HtPID.Name _productName, HtPurchase_daily_gold_buy.OnBuyResult _onBuyResult)
    {
        if (CommonUi._waitingPopup != null) {
            CommonUi._waitingPopup.SetActive(true);
        }

        IsPurchasing = true;
        productName   = _productName;
        buyingPID     = HtPID.GetPID(_productName);
        // Unlike the gold overload, this one leaves goldParms as it was, because no non-gold
        // server request reads it.
        onDailyGoldBuyResult = _onBuyResult;

        if (BuildConfig._config == BuildConfig.Config.DEV){
            Debug.Log(string.Format("try buy product id : {0}", buyingPID));
        }

        ISN_Singleton<IOSInAppPurchaseManager>.Instance.buyProduct(buyingPID);
    }
    // 限定セール購入用　iOS.
    public static void RequestProductBuy(HtPID.Name _productName, HtPurchase_limited_sale_buy.OnBuyResult _onBuyResult)
    {
        if (CommonUi._waitingPopup != null) {
            CommonUi._waitingPopup.SetActive(true);
        }

        IsPurchasing = true;
        productName   = _productName;
        buyingPID     = HtPID.GetPID(_productName);
        onLimitedBuyResult = _onBuyResult;

        if (BuildConfig._config == BuildConfig.Config.DEV){
            Debug.Log(string.Format("try buy product id : {0}", buyingPID));
        }

        ISN_Singleton<IOSInAppPurchaseManager>.Instance.buyProduct(buyingPID);
    }
    // ゲチャードパック購入用　iOS.
    public static void RequestProductBuy(HtPID.Name _productName, HtPurchase_gechard_buy.OnBuyResult _onBuyResult)
    {
        if (CommonUi._waitingPopup != null) {
            CommonUi._waitingPopup.SetActive(true);
        }

        IsPurchasing = true;
        productName   = _productName;
        buyingPID     = HtPID.GetPID(_productName);
        // For this family, ProductPayment later expects two extra arguments, which it passes on to
        // this callback.
        ongechardBuyResult = _onBuyResult;

        if (BuildConfig._config == BuildConfig.Config.DEV){
            Debug.Log(string.Format("try buy product id : {0}", buyingPID));
        }

        ISN_Singleton<IOSInAppPurchaseManager>.Instance.buyProduct(buyingPID);
    }
    // 負け犬パック購入用　iOS.
    public static void RequestProductBuy(HtPID.Name _productName, HtPurchase_loser_pack_buy.OnBuyResult _onBuyResult)
    {
        if (CommonUi._waitingPopup != null) {
            CommonUi._waitingPopup.SetActive(true);
        }

        IsPurchasing = true;
        productName  = _productName;
        buyingPID    = HtPID.GetPID(_productName);
        onLoserPackBuyResult = _onBuyResult;

        if (BuildConfig._config == BuildConfig.Config.DEV){
            Debug.Log(string.Format("try buy product id : {0}", buyingPID));
        }

        ISN_Singleton<IOSInAppPurchaseManager>.Instance.buyProduct(buyingPID);
    }
    // スタートパック購入用　iOS.
    public static void RequestProductBuy(HtPID.Name _productName, HtPurchase_starter_pack_buy.OnBuyResult _onBuyResult)
    {
        if (CommonUi._waitingPopup != null) {
            CommonUi._waitingPopup.SetActive(true);
        }

        IsPurchasing = true;
        productName  = _productName;
        buyingPID    = HtPID.GetPID(_productName);
        // ProductPayment calls this callback for gechardpackage1. The loser pack callback is used
        // for gechardpackage2.
        onStarterPackBuyResult = _onBuyResult;

        if (BuildConfig._config == BuildConfig.Config.DEV){
            Debug.Log(string.Format("try buy product id : {0}", buyingPID));
        }

        ISN_Singleton<IOSInAppPurchaseManager>.Instance.buyProduct(buyingPID);
    }


    /// <summary>
    /// Reports the server's verdict for the stored product. The string "success" counts as success;
    /// any other value counts as failure. For the gechardshady family, args must hold a uint then
    /// an int, because unboxing needs those exact types. Another numeric type, or fewer than two
    /// arguments, throws before the callback runs, and the state reset below is then skipped.
    /// </summary>
    public static void ProductPayment(string result, params object[] args)
    {
        bool bSuccess = (result == "success");
        // kInvalid, or any product not listed here, matches no case. No callback runs, but the
        // state is still reset.
        switch (productName) {
        // ゴールド購入は１種.
        case HtPID.Name.gold30:
        case HtPID.Name.gold50:
        case HtPID.Name.gold110:
        case HtPID.Name.gold340:
        case HtPID.Name.gold580:
        case HtPID.Name.gold1200:
        case HtPID.Name.gold30x2:
        case HtPID.Name.gold50x2:
        case HtPID.Name.gold110x2:
        case HtPID.Name.gold340x2:
        case HtPID.Name.gold580x2:
        case HtPID.Name.gold1200x2: {
                // The first-gold-buy flag is cleared on failure as well as on success.
                if (GameData._userData.FirstGoldBuy) {
                    GameData._userData.FirstGoldBuy = false;
                }
                if (onGoldBuyResult != null) {
                    onGoldBuyResult(bSuccess ? HtPurchase_gold_buy.GoldBuyResult.Success : HtPurchase_gold_buy.GoldBuyResult.Fail);
                }
        } break;
        // デイリーゴールド.
        case HtPID.Name.specialpackage30: {
                if (onDailyGoldBuyResult != null) {
                    onDailyGoldBuyResult(bSuccess ? HtPurchase_daily_gold_buy.BuyResult.Success : HtPurchase_daily_gold_buy.BuyResult.Fail);
                }
        } break;
        // 限定セール
        case HtPID.Name.specialpackage3:
        case HtPID.Name.specialpackage5:
        case HtPID.Name.specialpackage6:
        case HtPID.Name.specialpackage7:
        case HtPID.Name.specialpackage8:
        case HtPID.Name.specialpackage9: {
                if (onLimitedBuyResult != null) {
                    onLimitedBuyResult(bSuccess ? HtPurchase_limited_sale_buy.BuyResult.Success : HtPurchase_limited_sale_buy.BuyResult.Fail);
                }
        } break;
        // スタートパック.
        case HtPID.Name.gechardpackage1: {
                if (onStarterPackBuyResult != null) {
                    onStarterPackBuyResult(bSuccess ? HtPurchase_starter_pack_buy.BuyResult.Success : HtPurchase_starter_pack_buy.BuyResult.Fail);
                }
        } break;
        // 負け犬パック.
        case HtPID.Name.gechardpackage2: {
                if (onLoserPackBuyResult != null) {
                    onLoserPackBuyResult(bSuccess ? HtPurchase_loser_pack_buy.BuyResult.Success : HtPurchase_loser_pack_buy.BuyResult.Fail);
                }
        } break;
        case HtPID.Name.gechardshady_gradepics:
        case HtPID.Name.gechardshady_gradepica:
        case HtPID.Name.gechardshady_expcherry:
        case HtPID.Name.gechardshady_foodcontract:
        case HtPID.Name.gechardshady_piccontract:
        case HtPID.Name.gechardshady_skin_12_1:
        case HtPID.Name.gechardshady_skin_21_1:
        case HtPID.Name.gechardshady_skin_33_1:
        case HtPID.Name.gechardshady_skin_37_1:
        case HtPID.Name.gechardshady_skin_51_1:
        case HtPID.Name.gechardshady_skin_64_1:
        case HtPID.Name.gechardshady_skin_84_1:
        case HtPID.Name.gechardshady_skin_87_1:
        case HtPID.Name.gechardshady_skin_88_1: {
                uint skinEquipPersonId = (uint)args[0];
                int  skinEquipId = (int)args[1];
                if (ongechardBuyResult != null) {
                   ongechardBuyResult(bSuccess ? HtPurchase_gechard_buy.BuyResult.Success : HtPurchase_gechard_buy.BuyResult.Fail, skinEquipPersonId, skinEquipId);
                }
                // Requested after every gechard sale result, whether or not it succeeded and even
                // when no callback is stored.
                ForegroundMgr.Instance.RequestEventInfo();
        } break;
        }

        // Only successful payments go to IGAW. buyingPID is used here before it is cleared below.
        if (bSuccess) {
            // igawを送金に設定,こちらから送る.
            Util.IGAW_sendPayment(buyingPID);
        }

        // Reset after the callbacks so that they still see the purchase in flight. Apart from a
        // Failed transaction, this is the only place IsPurchasing goes back to false.
        productName = HtPID.Name.kInvalid;
        buyingPID = string.Empty;
        goldParms = null;
        IsPurchasing = false;
    }


    #region StoreKit のイベント系 メソッド.
    // インアプ設定読み込み.
    private static void IOSInAppPurchaseManager_OnPurchasesStateSettingsLoaded(bool isInAppPurchases) {
        // Only the first settings answer is handled. The isInAppPurchases argument is only logged;
        // the decision uses the manager's IsInAppPurchasesEnabled. When purchases are disabled,
        // loadStore is never called, so neither the store-init handler nor HtPurchase's
        // init-finished call follows from here.
        IOSInAppPurchaseManager.OnPurchasesStateSettingsLoaded -= IOSInAppPurchaseManager_OnPurchasesStateSettingsLoaded;

        Util._customErrorLog += string.Format("\nOnPurchasesStateSettings_{0}", isInAppPurchases);

        // インアプ許可.
        if (ISN_Singleton<IOSInAppPurchaseManager>.Instance.IsInAppPurchasesEnabled) {
            //ストアキットを準備する.
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.loadStore();
        }
    }
    // ストアキット準備.
    private static void IOSInAppPurchaseManager_OnStoreKitInitComplete(ISN_Result result)
    {
        // Detaching here means HtPurchase is told of initialization just once.
        IOSInAppPurchaseManager.OnStoreKitInitComplete -= IOSInAppPurchaseManager_OnStoreKitInitComplete;

        // This local holds only this step's log line. It is appended to Util._customErrorLog and
        // also passed to HtPurchase.
        string _customErrorLog = string.Empty;
        // Both branches give HtPID a product list, so product info is filled in even when StoreKit
        // fails to load.
        if (result.IsSucceeded){
            _customErrorLog = string.Format("\nloadStore_success_AvailableProductCount_{0}", ISN_Singleton<IOSInAppPurchaseManager>.Instance.products.Count);

            HtPID.HandleInappDescriptionResult(ISN_Singleton<IOSInAppPurchaseManager>.Instance.products);
        } else {
            _customErrorLog = string.Format("\nloadStore_fail_ErrorCode_{0}_ErrorDescription_{1}", result.Error.Code, result.Error.Description);

            // Inapp情報をダウンロードしているテーブルから読み出し.
            HtPID.HandleInappDescriptionResult(OptionConfig.GetIOSproductInfo());
        }

        if (BuildConfig._config == BuildConfig.Config.DEV) {
            Debug.Log(_customErrorLog);
        }

        // エラーログ用情報.
        Util._customErrorLog += _customErrorLog;

        // The flag passed is StoreKit's own result. On failure it is false even though HtPID has
        // already been filled from the stored table.
        HtPurchase.OnInitFinished_callHtPurchaseInitFinished(result.IsSucceeded, _customErrorLog);
    }
    #endregion


    #region USEインアプ 毎の 決済成功時の 処理.
    // リストア完了.
    private static void IOSInAppPurchaseManager_OnRestoreComplete(IOSStoreKitRestoreResult result) {
        // リストアは無いよ.
    }
    // アイテム購入完了.
    private static void IOSInAppPurchaseManager_OnTransactionComplete(IOSStoreKitResult result)
    {
        #region OWN_SERVER_TRANSACTION_VALIDATION.
        // Shown for every transaction event. Deferred and Restored leave it as it is.
        if ((CommonUi._waitingPopup != null)) {
            CommonUi._waitingPopup.SetActive(true);
        }

        // エラーログ用情報.
        Util._customErrorLog += string.Format("\nOnTransactionComplete_ProductId_{0}", result.ProductIdentifier);
        Util._customErrorLog += string.Format("\nOnTransactionComplete_State_{0}", result.State);

        if (BuildConfig._config == BuildConfig.Config.DEV){
            Debug.Log(string.Format("Receipt__________________\n{0}", result.Receipt));
        }

        // Deferred and Restored do nothing more, so IsPurchasing, productName and the callbacks
        // keep their values.
        switch(result.State) {
            case InAppPurchaseState.Deferred: // 保留 親の承認待ち等.
                break;
            case InAppPurchaseState.Restored: // リストア.
                break;
            case InAppPurchaseState.Failed: // 失敗.
                Util._customErrorLog += string.Format("\nOnTransactionComplete_Fail_ErrorCode_{0}_ErrorDescription_{1}", result.Error.Code, result.Error.Description);

                if (CommonUi._waitingPopup != null) {
                    CommonUi._waitingPopup.SetActive(false);
                }

                // A store failure never reaches ProductPayment: of the result callbacks only the gechard
                // sale's is told (it unlocks the event icons); productName and buyingPID keep their old values.
                IsPurchasing = false; // フラグを折っておきます.
                // The gechard family is recognised by the enum name prefix, and 0 is passed for
                // both the person ID and the equip ID.
                if (productName.ToString().StartsWith("gechardshady") && ongechardBuyResult != null) ongechardBuyResult(HtPurchase_gechard_buy.BuyResult.Fail, 0, 0);
                break;
            case InAppPurchaseState.Purchased: // 成功.
                // A charge reported by the App Store is then sent to the game server with its
                // receipt.
                IOSInAppPurchaseOwnServerTransactionComplete(result);
                break;
        }
        #endregion
    }
    // 独自サーバとのトランザクション検証用.
    private static void IOSInAppPurchaseOwnServerTransactionValidation(IOSStoreKitResult result)
    {
        switch(productName){
            case HtPID.Name.gold30: break;
            case HtPID.Name.gold30x2: break;
            case HtPID.Name.gold50: break;
            case HtPID.Name.gold50x2: break;
            case HtPID.Name.gold110: break;
            case HtPID.Name.gold110x2: break;
            case HtPID.Name.gold340: break;
            case HtPID.Name.gold340x2: break;
            case HtPID.Name.gold580: break;
            case HtPID.Name.gold580x2: break;
            case HtPID.Name.gold1200: break;
            case HtPID.Name.gold1200x2: break;
            case HtPID.Name.specialpackage30: break;
            case HtPID.Name.specialpackage3: break;
            case HtPID.Name.specialpackage5: break;
            case HtPID.Name.specialpackage6: break;
            case HtPID.Name.specialpackage7: break;
            case HtPID.Name.specialpackage8: break;
            case HtPID.Name.specialpackage9: break;
            case HtPID.Name.gechardpackage1: break;
            case HtPID.Name.gechardpackage2: break;
            case HtPID.Name.gechardshady_expcherry: break;
            case HtPID.Name.gechardshady_foodcontract: break;
            case HtPID.Name.gechardshady_gradepica: break;
            case HtPID.Name.gechardshady_gradepics: break;
            case HtPID.Name.gechardshady_piccontract: break;
            case HtPID.Name.gechardshady_skin_12_1: break;
            case HtPID.Name.gechardshady_skin_21_1: break;
            case HtPID.Name.gechardshady_skin_33_1: break;
            case HtPID.Name.gechardshady_skin_37_1: break;
            case HtPID.Name.gechardshady_skin_51_1: break;
            case HtPID.Name.gechardshady_skin_64_1: break;
            case HtPID.Name.gechardshady_skin_84_1: break;
            case HtPID.Name.gechardshady_skin_87_1: break;
            case HtPID.Name.gechardshady_skin_88_1: break;
        }
    }

    // 独自サーバとのトランザクションは完了.
    private static void IOSInAppPurchaseOwnServerTransactionComplete(IOSStoreKitResult result)
    {
        // Uses the product StoreKit reported, not buyingPID, to get the currency the user paid in.
        string currencyCode = ISN_Singleton<IOSInAppPurchaseManager>.Instance.GetProductById(result.ProductIdentifier).currencyCode;
        // The price sent along is read from the db_product table, keyed by the enum name and the
        // currency code. For example, gold30 paid in JPY reads ("db_product", "gold30", "JPY").
        string db_price = TableData.GetStr("db_product", productName.ToString(), currencyCode);

        // Each family has its own Protocol builder and endpoint, and only the gold one also sends
        // goldParms. A productName with no case, such as kInvalid, sends nothing.
        switch(productName){
            // ゴールド購入.
            case HtPID.Name.gold30:
            case HtPID.Name.gold50:
            case HtPID.Name.gold110:
            case HtPID.Name.gold340:
            case HtPID.Name.gold580:
            case HtPID.Name.gold1200:
            case HtPID.Name.gold30x2:
            case HtPID.Name.gold50x2:
            case HtPID.Name.gold110x2:
            case HtPID.Name.gold340x2:
            case HtPID.Name.gold580x2:
            case HtPID.Name.gold1200x2: {
                    // Without goldParms the receipt is never sent. The error is logged and
                    // reported, and the method returns with IsPurchasing and productName still
                    // set.
                    if (goldParms == null) {
                        Util._customErrorLog += string.Format("\nHtPurchaseIOS.cs/IOSInAppPurchaseOwnServerTransactionComplete()/goldParms ? null");

                        // ゴールド周り
                        ErrorReport.SendErrorReportBugSnap(new Exception(), false);
                        return;
                    }
                    var par = Protocol.GoldBuyiOS.MakeInput(result.ProductIdentifier, goldParms.Gold, goldParms.IsFirst, currencyCode, db_price, result.Receipt);
                    Pj1.RequestWww ("gold_buy_for_apple", par, true);
            } break;
            // デイリーゴールド購入.
            case HtPID.Name.specialpackage30: {
                    var par = Protocol.DailyGoldBuyiOS.MakeInput(result.ProductIdentifier, currencyCode, db_price, result.Receipt);
                    Pj1.RequestWww ("daily_gold_buy_for_apple", par, true);
            } break;
            // 限定セール購入
            case HtPID.Name.specialpackage3:
            case HtPID.Name.specialpackage5:
            case HtPID.Name.specialpackage6:
            case HtPID.Name.specialpackage7:
            case HtPID.Name.specialpackage8:
            case HtPID.Name.specialpackage9: {
                    var par = Protocol.LimitedSaleBuyiOS.MakeInput(result.ProductIdentifier, currencyCode, db_price, result.Receipt);
                    Pj1.RequestWww ("limited_sale_buy_for_apple", par, true);
            } break;
            // スタートパック.
            case HtPID.Name.gechardpackage1: {
                    var par = Protocol.StarterPackBuyiOS.MakeInput(result.ProductIdentifier, currencyCode, db_price, result.Receipt);
                    Pj1.RequestWww ("starter_pack_buy_for_apple", par, true);
            } break;
            // 負け犬パック.
            case HtPID.Name.gechardpackage2: {
                    var par = Protocol.LoserPackBuyiOS.MakeInput(result.ProductIdentifier, currencyCode, db_price, result.Receipt);
                    Pj1.RequestWww ("loser_pack_buy_for_apple", par, true);
            } break;
            // ギフトゲチャード
            case HtPID.Name.gechardshady_gradepics:
            case HtPID.Name.gechardshady_gradepica:
            case HtPID.Name.gechardshady_expcherry:
            case HtPID.Name.gechardshady_foodcontract:
            case HtPID.Name.gechardshady_piccontract:
            case HtPID.Name.gechardshady_skin_12_1:
            case HtPID.Name.gechardshady_skin_21_1:
            case HtPID.Name.gechardshady_skin_33_1:
            case HtPID.Name.gechardshady_skin_37_1:
            case HtPID.Name.gechardshady_skin_51_1:
            case HtPID.Name.gechardshady_skin_64_1:
            case HtPID.Name.gechardshady_skin_84_1:
            case HtPID.Name.gechardshady_skin_87_1:
            case HtPID.Name.gechardshady_skin_88_1: {
                    var par = Protocol.GechardBuyiOS.MakeInput(result.ProductIdentifier, currencyCode, db_price, result.Receipt);
                    Pj1.RequestWww ("gechard_buy_for_apple", par, true);
            } break;
        }
    }

    /// <summary>
    /// Carries the two gold-purchase values, both as strings, from RequestProductBuy to
    /// Protocol.GoldBuyiOS.MakeInput. Nothing here checks their content.
    /// </summary>
    public class GoldStruct {
        public GoldStruct(string _gold, string _first) {
            Gold    = _gold;
            IsFirst = _first;
        }

        public string Gold {
            get;
            set;
        }

        public string IsFirst {
            get;
            set;
        }
    }
    #endregion
}
