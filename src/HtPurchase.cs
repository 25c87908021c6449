/*
 * Drives Android in-app billing through static state shared by its handlers. Init records the
 * finish callback, subscribes four manager events once, registers product IDs, builds a string
 * from two digit constants and calls loadStore. A successful billing setup then requests product
 * details, and the retrieval handler stores the product and unconsumed purchase lists, sets
 * _initState and reports through the callback. Purchase keeps the product id and payload for later
 * use, and the purchase and consume events are routed by _curPurchaseProtocol, which the caller
 * must set before buying.
 */
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class HtPurchase
{
	//-----------------------------------------------------
	//
	public enum InitState
	{
		None,
		Init_Success,
		Init_Failed
	}
	/// <summary>
	/// Starts at None; Init sets Init_Failed at once off Android, and the setup and retrieval
	/// handlers later set Init_Success or Init_Failed.
	/// </summary>
	public static InitState _initState = InitState.None;
	
	public static List<GoogleProductTemplate> _products = new List<GoogleProductTemplate>();
	public static List<GooglePurchaseTemplate> _purchases = new List<GooglePurchaseTemplate>(); // 구매가 성공했으나 컨슘이 안된 애들
	
	/// <summary>
	/// Every Init call overwrites this, and the handlers invoke it later without a null check, so
	/// it must not be null, and a second Init replaces the callback that pending handlers will
	/// call.
	/// </summary>
	private static InitFinishCb _initFinishCb = null;
	
	/// <summary>
	/// Matches the InitFinishCb shape so it can be passed to Init; it ignores isSuccess and
	/// forwards only the debug text with the HtPurchaseInitFinished game event.
	/// </summary>
	public static void OnInitFinished_callHtPurchaseInitFinished(bool isSuccess, string resultDebugInfo){
		Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HtPurchaseInitFinished, resultDebugInfo);
	}

	public static void Init(InitFinishCb initFinishCb) // 구글스토어 초기화
	{
		_initFinishCb = initFinishCb;
		
		// Outside Android the callback runs synchronously with false and nothing else happens, so
		// callers see the result before Init returns.
		if (BuildConfig._platform != BuildConfig.Platform.Android) {
			_initState = InitState.Init_Failed;
			_initFinishCb(false, "not android");
			return;
		}
		
		// Only the None state subscribes handlers and adds products; after Init_Failed neither
		// branch runs, so a retry goes straight to loadStore without subscribing a second time,
		// and each handler still runs once per event.
		if (_initState == InitState.Init_Success) 
		{
			_initFinishCb(true, "already inited");
			return;
		}
		else
		if (_initState == InitState.None)
		{
			// 이벤트 붙이기
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;

			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;

			// 상품 항목들 추가하기
			string[] pIDList = BuildConfig._platform == BuildConfig.Platform.iPhone ? HtPID.kApplePIDList : HtPID.kGooglePIDList;
			for(int i=0; i<pIDList.Length; ++i ) {
				AndroidInAppPurchaseManager.instance.addProduct(pIDList[i]);
			}
		}
		
		// 로드
		var result = string.Empty;
		// Builds a string from two digit constants. Each digit of lenDesc, from 1 to 3, says how
		// many digits of zipped form the next number; that number is parsed, XORed with the
		// digit's position i and appended as a char. For made-up input with lenDesc digits 2 and 3
		// and zipped 65101, the chunks are 65 and 101, giving codes 65^0=65 and 101^1=100. The two
		// constants must change together, since a wrong length shifts every later chunk.
		var zipped = "77727565771117173741109712210010210372411023481856883818988858893763894109104107971036610910010512011110666251202972891121271124151410995116921211012212549256373419105436130192559821537364251961738225499116275943103567421533438202134858229523921058746773051378318521153575042208245243224232194196236163221187184207215227206228228223197206219230219171247217253212241245216231233236150246145208234135194219197198231222199225235232193141236157213254251243220218210245139244246165145163169163179158173225178157155136250145224165188151131163174171128182141174176232139178216174136133174212175185221175152133180193223136156188130141167196145128180209204202133171141323369315361355326368333316368317351327355320361371328343337354357313291375337371323376299337341328325320375331322354264350356361356281379320330320359259375347364343262338270367337333371365378375374266289306259295259289269285275295288383377310276311259356364311290313287311272293263311268331301272256318309318264344315265295265270297289275257289299288257335322305284341284324297332266474464459455453468455453";
		var lenDesc = "22222322232333322322222222222222333232333333223222331322323232332212223222222111212222222223222322222222122122212221222222222222333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333333";
		var curIdx = 0;
		for(var i=0; i<lenDesc.Length; ++i) {
			var sLen = lenDesc.Substring(i, 1);
			var len = System.Convert.ToInt32(sLen);
			var sPos = zipped.Substring(curIdx, len);
			result += (char)((System.Convert.ToInt32(sPos)) ^ (i));
			curIdx += len;
		}
		
		// Reached from both the None and the Init_Failed states, so every retry reloads the store.
		AndroidInAppPurchaseManager.instance.loadStore(result);
	}
	

	/// <summary>
	/// First step of the chain: success asks for product details, whose result arrives in
	/// OnRetriveProductsFinised, while failure ends init here.
	/// </summary>
	static void OnBillingConnected(BillingResult billingResult)
	{
		if(billingResult.isSuccess)
		{
			HtLog.Log("HtPurchase.OnBillingConnected success.");
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
		}
		else
		{
			HtLog.Log("HtPurchase.OnBillingConnected failed.");
			_initState = InitState.Init_Failed;
			_initFinishCb(false, "OnBillingConnected failed");
		}
	}

	static void OnRetriveProductsFinised(BillingResult billingResult)
	{
		// Checks each link that the success path dereferences; the message names the first null in
		// the order checked, and init is marked failed instead of throwing.
		if (billingResult == null || AndroidInAppPurchaseManager.instance == null || AndroidInAppPurchaseManager.instance.inventory == null || AndroidInAppPurchaseManager.instance.inventory.products == null || AndroidInAppPurchaseManager.instance.inventory.purchases == null)
		{
			// 2015.12.24. android.app.NotFoundException at com.android.vending.billing.IInAppBillingService$Stub$Proxy.getSkuDetails(IInAppBillingService.java:368)
			// 자이언트 스위치중인 기기에서 인앱구매 초기화 시도하다가 billingResult 널 참조되서 무조건 튕김..?
			
			HtLog.Log("HtPurchase.OnRetriveProductsFinised failed(null).");
			
			string msg = null;
			if (billingResult == null)
			{
				msg = string.Format("OnRetriveProductsFinised failed.\n billingResult is null.");
			}
			else
			if (AndroidInAppPurchaseManager.instance == null)
			{
				msg = string.Format("OnRetriveProductsFinised failed.\n instance is null.");
			}
			else
			if (AndroidInAppPurchaseManager.instance.inventory == null)
			{
				msg = string.Format("OnRetriveProductsFinised failed.\n inventory is null.");
			}
			else
			if (AndroidInAppPurchaseManager.instance.inventory.products == null)
			{
				msg = string.Format("OnRetriveProductsFinised failed.\n products is null.");
			}
			else
			if (AndroidInAppPurchaseManager.instance.inventory.purchases == null)
			{
				msg = string.Format("OnRetriveProductsFinised failed.\n purchases is null.");
			}
			else
			{
				msg = string.Format("OnRetriveProductsFinised failed.\n ??? is null.");
			}
			
			_initState = InitState.Init_Failed;
			_initFinishCb(false, msg);
			return;
		}
		
		if(billingResult.isSuccess)
		{
			HtLog.Log("HtPurchase.OnRetriveProductsFinised success.");
			
			// Both lists are taken from the manager's inventory only on success; until then they
			// stay the empty lists they were initialized with.
			_products = AndroidInAppPurchaseManager.instance.inventory.products;
			_purchases = AndroidInAppPurchaseManager.instance.inventory.purchases;
			
			HtPID.HandleInappDescriptionResult(_products);

			// Only DEV builds show this box, and only when unconsumed purchases exist; it shows
			// counts, not the items themselves.
			if (BuildConfig._config == BuildConfig.Config.DEV)
			{
				if (_purchases.Count > 0)
				{
					Util.MsgBox(
						string.Format("HtPurchase Init_Success.\n _products: {0}\n _purchases: {1}", _products.Count, _purchases.Count),
						null,
						Util.MsgBoxBtnType.OK);
				}
			}

			_initState = InitState.Init_Success;
			_initFinishCb(true, "success");
		}
		else
		{
			HtLog.Log("HtPurchase.OnRetriveProductsFinised failed.");
			_initState = InitState.Init_Failed;
			_initFinishCb(false, "OnRetriveProductsFinised failed");
		}
	}
	
	//-----------------------------------------------------
	//
	public static GoogleProductTemplate GetProductInfoByPID(string pid)
	{
		// Linear search by SKU that returns the first match, or null when none matches, including
		// before init has filled _products.
		for (int i=0;i<_products.Count;++i) {
			if (_products[i].SKU == pid) {
			    return _products[i];
			}
		}
		return null;
	}

	//-----------------------------------------------------
	//
	public delegate void InitFinishCb(bool isSuccess, string resultDebugInfo);
	
	//-----------------------------------------------------
	//
	public enum PurchaseProtocol
	{
		none,
		gold_buy,
		daily_gold_buy,
		limited_sale_buy,
		starter_pack_buy,
		loser_pack_buy,
		gechard_buy,
	}
	/// <summary>
	/// Selects which handler class receives the purchase and consume events; it stays at none until
	/// set elsewhere, and none reaches the assert in both dispatchers.
	/// </summary>
	public static PurchaseProtocol _curPurchaseProtocol = PurchaseProtocol.none;
	
	private static string _product_id = string.Empty;
	private static string _developer_payload = string.Empty;
	
	//
	public static void Purchase(string product_id, string developer_payload)
	{
		// The id and payload are kept so OnProductPurchased can send them in the cancel request
		// when the purchase fails; a later Purchase overwrites them.
		_product_id = product_id;
		_developer_payload = developer_payload;

		AndroidInAppPurchaseManager.instance.purchase(_product_id, _developer_payload);
	}

	static void OnProductPurchased(BillingResult billingResult)
	{
		// A failed purchase first sends the cancel request and then still falls through to the
		// dispatch below with the same failed result, so each handler has to check isSuccess
		// itself.
		if(!billingResult.isSuccess) { // 구매에 실패함. 오류가 발생했거나 유저가 의도적으로 구입을 취소함. 어쨌든 취소된거임.
			
			// 결국 취소처리 진행함.
			Pj1.RequestWww("purchase_cancel_step1", Protocol.PurchaseCancelStep1.MakeInput(_developer_payload, _product_id), true);
		}
	
		// 구매처리 담당 함수로 이관
		switch (_curPurchaseProtocol)
		{
		case PurchaseProtocol.gold_buy: 			HtPurchase_gold_buy.Handle_gold_buy_purchased(billingResult); break;
		case PurchaseProtocol.daily_gold_buy: 		HtPurchase_daily_gold_buy.Handle_daily_gold_buy_purchased(billingResult); break;
		case PurchaseProtocol.limited_sale_buy: 	HtPurchase_limited_sale_buy.Handle_limited_sale_buy_purchased(billingResult); break;
		case PurchaseProtocol.starter_pack_buy:		HtPurchase_starter_pack_buy.Handle_starter_pack_buy_purchased(billingResult); break;
		case PurchaseProtocol.loser_pack_buy: 		HtPurchase_loser_pack_buy.Handle_loser_pack_buy_purchased(billingResult); break;
		case PurchaseProtocol.gechard_buy: 			HtPurchase_gechard_buy.Handle_gechard_buy_purchased(billingResult); break;
		
		default:
			Util.Assert(false, string.Empty);
			break;
		}
	}
		
	static void OnProductConsumed(BillingResult billingResult)
	{
		// 소비처리 담당 함수로 이관
		switch (_curPurchaseProtocol)
		{
		// Consume results use the same routing as purchases, so _curPurchaseProtocol must stay
		// unchanged between a purchase and its consume.
		case PurchaseProtocol.gold_buy: 			HtPurchase_gold_buy.Handle_gold_buy_comsumed(billingResult); break;
		case PurchaseProtocol.daily_gold_buy: 		HtPurchase_daily_gold_buy.Handle_daily_gold_buy_comsumed(billingResult); break;
		case PurchaseProtocol.limited_sale_buy: 	HtPurchase_limited_sale_buy.Handle_limited_sale_buy_comsumed(billingResult); break;
		case PurchaseProtocol.starter_pack_buy:		HtPurchase_starter_pack_buy.Handle_starter_pack_buy_comsumed(billingResult); break;
		case PurchaseProtocol.loser_pack_buy: 		HtPurchase_loser_pack_buy.Handle_loser_pack_buy_comsumed(billingResult); break;
		case PurchaseProtocol.gechard_buy: 			HtPurchase_gechard_buy.Handle_gechard_buy_comsumed(billingResult); break;

		default:
			Util.Assert(false, string.Empty);
			break;
		}
	}
}
