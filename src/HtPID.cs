/*
 * Maps the game's in-app products between the Name enum, the store product id string for the
 * current platform, and the purchase protocol, gold counts and package ids used elsewhere in the
 * game. A Name's integer value indexes kApplePIDList or kGooglePIDList, picked by
 * BuildConfig._platform, and GetNameFromPID reverses that by scanning every Name. Store price
 * queries arrive through the HandleInappDescriptionResult overloads, which fill the shared
 * _pInfoDict keyed by store id. GetPInfo reads that dictionary and, while it is still empty, first
 * fills it from HtPIDUnity's hard-coded data. Other helpers format prices for display and pull
 * fields out of purchase result parameters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HtPID
{
	/// <summary>
	/// Every entry of kGooglePIDList starts with this string followed by a dot and the product
	/// suffix.
	/// </summary>
	public const string kAndroidPackageName = "com.affinity.historia.android.google.global.normal";
	/// <summary>
	/// Every entry of kApplePIDList starts with this string followed by a dot and the product
	/// suffix.
	/// </summary>
	public const string kiOSBundleIdentifier = "com.affinity.historia.ios.apple.global.normal";
	
	
	public enum Market
	{
		apple		= 0	,
		google		= 1	,
	}
	#region PID ENUM
	// Automation RawData
	public enum Name
	{
		/// <summary>
		/// Returned by every lookup in this class when nothing matches; GetPID gives an empty
		/// string for it because -1 fails its range check.
		/// </summary>
		kInvalid	= -1,
		
		/// <summary>
		/// Values count up from 0 here, and each value is the index of its store id in both
		/// kApplePIDList and kGooglePIDList. A new product must therefore be inserted at the same
		/// position in both lists and before kProductCnt, or every later index shifts onto the
		/// wrong id.
		/// </summary>
		specialpackage30	,
		gold30		,
		gold50		,
		gold110	,
		gold340	,
		gold580	,
		gold1200	,
		gold30x2	,
		gold50x2	,
		gold110x2	,
		gold340x2	,
		gold580x2	,
		gold1200x2	,
		specialpackage3	,
		specialpackage5	,
		specialpackage6	,
		specialpackage7	,
		specialpackage8	,
		specialpackage9	,
		gechardpackage1	,
		gechardpackage2	,
		gechardshady_gradepics	,
		gechardshady_gradepica	,
		gechardshady_expcherry	,
		gechardshady_foodcontract	,
		gechardshady_piccontract	,
		gechardshady_skin_12_1	,
		gechardshady_skin_21_1	,
		gechardshady_skin_33_1	,
		gechardshady_skin_37_1	,
		gechardshady_skin_51_1	,
		gechardshady_skin_64_1	,
		gechardshady_skin_84_1	,
		gechardshady_skin_87_1	,
		gechardshady_skin_88_1	,

		// keep this line last always
		kProductCnt,
	}
	#endregion
	/// <summary>
	/// Resolves the pid to a Name through the platform's list and groups it into the server
	/// purchase protocol. For example, the Google id ending in gold110x2 yields Name.gold110x2 and
	/// then gold_buy. An unknown pid becomes kInvalid, falls to default, asserts and returns none.
	/// </summary>
	public static HtPurchase.PurchaseProtocol GetPurchaseProtocol(string pid)
	{
		Name pName = HtPID.GetNameFromPID(pid);
		// Automation RawData
		switch (pName){
			case Name.gold30:
			case Name.gold50:
			case Name.gold110:
			case Name.gold340:
			case Name.gold580:
			case Name.gold1200:
			case Name.gold30x2:
			case Name.gold50x2:
			case Name.gold110x2:
			case Name.gold340x2:
			case Name.gold580x2:
			case Name.gold1200x2:
				return HtPurchase.PurchaseProtocol.gold_buy;
			case Name.specialpackage30:
				return HtPurchase.PurchaseProtocol.daily_gold_buy;
			case Name.specialpackage3:
			case Name.specialpackage5:
			case Name.specialpackage6:
			case Name.specialpackage7:
			case Name.specialpackage8:
			case Name.specialpackage9:
				return HtPurchase.PurchaseProtocol.limited_sale_buy;
			case Name.gechardpackage1:
				return HtPurchase.PurchaseProtocol.starter_pack_buy;
			case Name.gechardpackage2:
				return HtPurchase.PurchaseProtocol.loser_pack_buy;
			case Name.gechardshady_gradepics:
			case Name.gechardshady_gradepica:
			case Name.gechardshady_expcherry:
			case Name.gechardshady_foodcontract:
			case Name.gechardshady_piccontract:
			case Name.gechardshady_skin_12_1:
			case Name.gechardshady_skin_21_1:
			case Name.gechardshady_skin_33_1:
			case Name.gechardshady_skin_37_1:
			case Name.gechardshady_skin_51_1:
			case Name.gechardshady_skin_64_1:
			case Name.gechardshady_skin_84_1:
			case Name.gechardshady_skin_87_1:
			case Name.gechardshady_skin_88_1:
				return HtPurchase.PurchaseProtocol.gechard_buy;
			default:
				Util.Assert( false );
				return HtPurchase.PurchaseProtocol.none;
		}
	}
	
	/// <summary>
	/// Builds a display price string from a raw amount. On iPhone the currency code is ignored and
	/// a dollar sign with two decimals is always used. Elsewhere won and yen/yuan get no decimals
	/// and euro gets two, so 4.99 with "EUR" gives "€4.99". Digit grouping follows the current
	/// culture because N formats are used.
	/// </summary>
	public static string SetCurrency(float price, string currencyCode)
	{
		string localizedPrice = string.Empty;
		if ( BuildConfig._platform == BuildConfig.Platform.iPhone){
			localizedPrice = string.Format("＄{0:N2}", price);

		} else {
			switch ( currencyCode )
			{
			case "KRW":
				localizedPrice = string.Format("￦{0:N0}", price);
				break;
			case "JPY":
				localizedPrice = string.Format("￥{0:N0}", price);
				break;
			case "CNY":
				localizedPrice = string.Format("￥{0:N0}", price);
				break;
			case "EUR":
				localizedPrice = string.Format("€{0:N2}", price);
				break;
			// Any code not listed, including null, falls back to the dollar format.
			default:	//美國、中南美、澳洲
				localizedPrice = string.Format("＄{0:N2}", price);
				break;
			}
		}
		return localizedPrice;
	}
	
	
	
	
	
	#region Product Name Convert
	#region gold
	/// <summary>
	/// 골드개수는 인앱에 관계하는것.( price table) 몇개주는것은 goldCnt로 정해진다
	/// </summary>
	/// <returns>The pin.</returns>
	/// <param name="goldCnt">Gold count.</param>
	/// <param name="isFirstBuy">If set to <c>true</c> is first buy.</param>
	public static Name GetGoldProductName( int goldCnt, bool isFirstBuy )
	{
		// Stays kInvalid when goldCnt matches none of the six sold amounts.
		Name pName = Name.kInvalid;
		// Only these exact counts exist as products; for example 340 with isFirstBuy true picks
		// gold340x2, and 340 with false picks gold340.
		switch( goldCnt )
		{
		case 30:
			pName = isFirstBuy ? Name.gold30x2	: Name.gold30;
			break;
		case 50:
			pName = isFirstBuy ? Name.gold50x2	: Name.gold50;
			break;
		case 110:
			pName = isFirstBuy ? Name.gold110x2		: Name.gold110;
			break;
		case 340:
			pName = isFirstBuy ? Name.gold340x2		: Name.gold340;
			break;
		case 580:
			pName = isFirstBuy ? Name.gold580x2		: Name.gold580;
			break;
		case 1200:
			pName = isFirstBuy ? Name.gold1200x2	: Name.gold1200;
			break;
		default:
			Util.Assert(false, string.Format("Not found pName : goldCnt ( {0} ) ", goldCnt ));
			break;
		}
		
		return pName;	
	}

	#endregion
	#region Special Package
	
	/// <summary>
	/// 패키지가 추가되면  이 함수를 비롯해서 SPT_BuyCash_Narrative.BuyPackageId( int packageId )
	/// / SPT_BuyCash_Narrative.ReceivedPackage( int packageId ) 3개의 swich-case를 수정해주기만하면 된다
	/// </summary>
	/// <returns>The package identifier product name.</returns>
	/// <param name="packageId">Package identifier.</param>
	public static Name GetPackageIdProductName(int packageId)
	{
		// The package id is a sequential number that does not match the digit in the product name:
		// id 1 maps to specialpackage3, and id 6 maps to specialpackage9.
		switch( packageId)
		{
			case 1:
				return Name.specialpackage3;
			case 2:	
				return Name.specialpackage5;
			case 3:
				return Name.specialpackage6;
			case 4:
				return Name.specialpackage7;
			case 5:
				return Name.specialpackage8;
			case 6:
				return Name.specialpackage9;
			default:
				Util.Assert(false);
			break;
		}
		return Name.kInvalid;
	}
	
	#endregion
	#region Gechard Special Package
	
	/// <returns>The package identifier product name.</returns>
	/// <param name="packageId">Package identifier.</param>
	public static Name GetGechardPackIdProductName(int packageId)
	{
		// Ids 1 to 5 are the non-skin items. Skin ids put two digits before a two-digit suffix
		// that the name writes as _xx_n, so 1201 maps to skin_12_1 and 8801 maps to skin_88_1.
		switch( packageId)
		{
		case 1:
			return Name.gechardshady_gradepics;
		case 2:	
			return Name.gechardshady_gradepica;
		case 3:
			return Name.gechardshady_expcherry;
		case 4:
			return Name.gechardshady_foodcontract;
		case 5:
			return Name.gechardshady_piccontract;
		case 1201:
			return Name.gechardshady_skin_12_1;
		case 2101:
			return Name.gechardshady_skin_21_1;
		case 3301:
			return Name.gechardshady_skin_33_1;
		case 3701:
			return Name.gechardshady_skin_37_1;
		case 5101:
			return Name.gechardshady_skin_51_1;
		case 6401:
			return Name.gechardshady_skin_64_1;
		case 8401:
			return Name.gechardshady_skin_84_1;
		case 8701:
			return Name.gechardshady_skin_87_1;
		case 8801:
			return Name.gechardshady_skin_88_1;
		default:
			Util.Assert(false);
			break;
		}
		return Name.kInvalid;
	}
	
	#endregion
	#endregion

	#region PID HANDLE LOGIC
	/// <summary>
	/// Indexed by (int)Name, so the order must match the enum exactly. A store id string differs
	/// from the enum name wherever the suffix does, and GetNameFromPID matches only the exact
	/// string.
	/// </summary>
	public static readonly string[] kApplePIDList = new string[]{
		// Automation RawData
		"com.affinity.historia.ios.apple.global.normal.specialpackage30.2",
		"com.affinity.historia.ios.apple.global.normal.gold33",
		"com.affinity.historia.ios.apple.global.normal.gold50",
		"com.affinity.historia.ios.apple.global.normal.gold110",
		"com.affinity.historia.ios.apple.global.normal.gold340",
		"com.affinity.historia.ios.apple.global.normal.gold580",
		"com.affinity.historia.ios.apple.global.normal.gold1200",
		"com.affinity.historia.ios.apple.global.normal.gold30x2",
		"com.affinity.historia.ios.apple.global.normal.gold50x2",
		"com.affinity.historia.ios.apple.global.normal.gold110x2",
		"com.affinity.historia.ios.apple.global.normal.gold340x2",
		"com.affinity.historia.ios.apple.global.normal.gold580x2",
		"com.affinity.historia.ios.apple.global.normal.gold1200x2",
		"com.affinity.historia.ios.apple.global.normal.specialpackage3",
		"com.affinity.historia.ios.apple.global.normal.specialpackage5",
		"com.affinity.historia.ios.apple.global.normal.specialpackage6",
		"com.affinity.historia.ios.apple.global.normal.specialpackage7",
		"com.affinity.historia.ios.apple.global.normal.specialpackage8",
		"com.affinity.historia.ios.apple.global.normal.specialpackage9",
		"com.affinity.historia.ios.apple.global.normal.gechardpackage1",
		"com.affinity.historia.ios.apple.global.normal.gechardpackage2",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_gradepics",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_gradepica",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_expcherry",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_foodcontract.2",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_piccontract.2",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_skin_12_1",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_skin_21_1",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_skin_33_1",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_skin_37_1",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_skin_51_1",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_skin_64_1",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_skin_84_1",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_skin_87_1",
		"com.affinity.historia.ios.apple.global.normal.gechardshady_skin_88_1",
	};
	
	/// <summary>
	/// Android counterpart of kApplePIDList, with the same ordering rule against the Name enum.
	/// </summary>
	public static readonly string[] kGooglePIDList = new string[]{
		// Automation RawData
		"com.affinity.historia.android.google.global.normal.specialpackage30",
		"com.affinity.historia.android.google.global.normal.gold30",
		"com.affinity.historia.android.google.global.normal.gold50",
		"com.affinity.historia.android.google.global.normal.gold110",
		"com.affinity.historia.android.google.global.normal.gold340",
		"com.affinity.historia.android.google.global.normal.gold580",
		"com.affinity.historia.android.google.global.normal.gold1200",
		"com.affinity.historia.android.google.global.normal.gold30x2",
		"com.affinity.historia.android.google.global.normal.gold50x2",
		"com.affinity.historia.android.google.global.normal.gold110x2",
		"com.affinity.historia.android.google.global.normal.gold340x2",
		"com.affinity.historia.android.google.global.normal.gold580x2",
		"com.affinity.historia.android.google.global.normal.gold1200x2",
		"com.affinity.historia.android.google.global.normal.specialpackage3",
		"com.affinity.historia.android.google.global.normal.specialpackage5",
		"com.affinity.historia.android.google.global.normal.specialpackage6",
		"com.affinity.historia.android.google.global.normal.specialpackage7",
		"com.affinity.historia.android.google.global.normal.specialpackage8",
		"com.affinity.historia.android.google.global.normal.specialpackage9",
		"com.affinity.historia.android.google.global.normal.gechardpackage1",
		"com.affinity.historia.android.google.global.normal.gechardpackage2",
		"com.affinity.historia.android.google.global.normal.gechardshady_gradepics",
		"com.affinity.historia.android.google.global.normal.gechardshady_gradepica",
		"com.affinity.historia.android.google.global.normal.gechardshady_expcherry",
		"com.affinity.historia.android.google.global.normal.gechardshady_foodcontract",
		"com.affinity.historia.android.google.global.normal.gechardshady_piccontract",
		"com.affinity.historia.android.google.global.normal.gechardshady_skin_12_1",
		"com.affinity.historia.android.google.global.normal.gechardshady_skin_21_1",
		"com.affinity.historia.android.google.global.normal.gechardshady_skin_33_1",
		"com.affinity.historia.android.google.global.normal.gechardshady_skin_37_1",
		"com.affinity.historia.android.google.global.normal.gechardshady_skin_51_1",
		"com.affinity.historia.android.google.global.normal.gechardshady_skin_64_1",
		"com.affinity.historia.android.google.global.normal.gechardshady_skin_84_1",
		"com.affinity.historia.android.google.global.normal.gechardshady_skin_87_1",
		"com.affinity.historia.android.google.global.normal.gechardshady_skin_88_1",
	};
	
	/// <summary>
	/// Holds store price data for one product id. amountMicros and amount are set only by the
	/// Google and generic list paths, while price and localizedPrice are set only by the iOS path,
	/// so the other fields keep their defaults (0 or empty).
	/// </summary>
	public class PInfo
	{
		public string pid;
		public long amountMicros;
		public double amount;
		public string currencyCode;
		public string price = string.Empty;
		public string localizedPrice = string.Empty;
	}
	/// <summary>
	/// Keyed by store pid and shared by all three fill paths and GetPInfo; Add is used, so a
	/// duplicate pid throws and ends that fill.
	/// </summary>
	static Dictionary<string, PInfo> _pInfoDict = new Dictionary<string, PInfo>();
	
	
	
	/// <summary>
	/// Linear search that calls GetPID for each index below kProductCnt, so it only recognises ids
	/// from the current platform's list. A pid from the other platform, or null, asserts and
	/// returns kInvalid.
	/// </summary>
	public static Name GetNameFromPID(string pid)
	{		
		Name name = Name.kInvalid;
		
		for(int i = 0; i < (int)Name.kProductCnt; ++i)
		{
			Name pName = (Name)i;
			if ( GetPID(pName) == pid){
				name = pName;
				break;
			}
		}
		Util.Assert( name != Name.kInvalid);
		return name;
	}
	
	public static string GetPID(Name productName)
	{
		int index = (int)productName;
		// kInvalid (-1) and kProductCnt both fail this check and produce an empty string rather
		// than an out-of-range read.
		if ( 0 <= index && index < (int)Name.kProductCnt ){
			if ( BuildConfig._platform == BuildConfig.Platform.iPhone )
				return kApplePIDList[index];
			return kGooglePIDList[index];
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Unlike the enum overload, this reads the id from the db_product table row named by
	/// product_stringId, using the pid_apple or pid_google column.
	/// </summary>
	public static string GetPID(string product_stringId)
	{
		string pid = null;
		if ( BuildConfig._platform == BuildConfig.Platform.iPhone ){
			pid = TableData.GetStr("db_product", product_stringId, "pid_apple");
		} else {
			pid = TableData.GetStr("db_product", product_stringId, "pid_google");
		}
		return pid;
	}
	
	/// <summary>
	/// Expects the id list under the "list" key. A missing or wrongly typed entry ends up as an
	/// exception that is logged, not thrown.
	/// </summary>
	public static void HandleInappDescriptionResult( VelraRia.Parameter resultArg )
	{
		try{
			HandleInappDescriptionResult( resultArg ["list"] as List<object>	);
		}catch( Exception ex)
		{
			HtLog.Log(ex.ToString());
		}
	}
	static void HandleInappDescriptionResult(List<object> list)
	{
		try{
			// The typed foreach casts each element, so a non-dictionary element throws and stops
			// the loop. Entries added before it stay in _pInfoDict.
			foreach(Dictionary<string,object> pInfoSrc in list) 
			{
				PInfo pInfo = new PInfo();
				pInfo.pid = pInfoSrc["pid"] as string;
				HtLog.Log(string.Format( "pInfoSrc[amountMicros].GetType:{0}", pInfoSrc["amountMicros"].GetType()));
				//만약 json으로 넘어온 amountMicros의 값이 long보다 적은 수the라면 GetType()는 "long"이고 한계치를 넘는다면 string으로 반환된다
				System.Int64 result = 0;
				// A boxed long is unboxed directly; anything else goes through "as string", and a
				// null string converts to 0.
				if( pInfoSrc["amountMicros"].GetType() == result.GetType()){
					pInfo.amountMicros = (Int64)pInfoSrc["amountMicros"];	
				}else{
					pInfo.amountMicros = System.Convert.ToInt64(pInfoSrc["amountMicros"]as string);
				}
				// Micros are millionths of the currency unit, so 4990000 becomes 4.99.
				pInfo.amount= pInfo.amountMicros / (1000.0*1000.0);
				pInfo.currencyCode = pInfoSrc["currencyCode"] as string;

				// Unlike the typed overloads, this path does not clear _pInfoDict first.
				_pInfoDict.Add(pInfo.pid, pInfo);
			}
		}catch( Exception ex)
		{
			HtLog.Log(ex.ToString());
		}
	}
	
	public static void HandleInappDescriptionResult(List<GoogleProductTemplate> products)
	{
		try{
			// The dictionary is expected to be empty here. Stale entries are cleared only when the
			// new list has products, so an empty reply keeps what was there.
			Util.Assert(_pInfoDict.Count == 0);
			if ((_pInfoDict.Count > 0) && (products.Count > 0)){	//일부 캐쉬된 리스트가 남아있는 경우를 대비하여 리스트 초기화 체크
				_pInfoDict.Clear();
			}
			
			for(int i = 0; i<products.Count; ++i)
			{
				GoogleProductTemplate productInfo = products[i] as GoogleProductTemplate;							
				PInfo pInfo = new PInfo();
				pInfo.pid = productInfo.SKU;
				// priceAmountMicros is converted with Convert.ToInt64 and then scaled to amount
				// the same way as the generic path.
				pInfo.amountMicros = System.Convert.ToInt64(productInfo.priceAmountMicros);
				pInfo.amount= pInfo.amountMicros / (1000.0*1000.0);
				pInfo.currencyCode = productInfo.priceCurrencyCode;			
				_pInfoDict.Add(pInfo.pid, pInfo);
			}
		}catch( Exception ex)
		{
			HtLog.Log(ex.ToString());
		}
	}
	
	
	
	public static void HandleInappDescriptionResult(List<IOSProductTemplate> products)
	{
		try{
			// Same clearing rule as the Google overload: old entries survive only when products is
			// empty.
			Util.Assert(_pInfoDict.Count == 0);
			if ((_pInfoDict.Count > 0) && (products.Count > 0)){	//일부 캐쉬된 리스트가 남아있는 경우를 대비하여 리스트 초기화 체크
				_pInfoDict.Clear();
			}
			
			for(int i = 0; i<products.Count; ++i)
			{
				IOSProductTemplate productInfo = products[i] as IOSProductTemplate;							
				PInfo pInfo = new PInfo();
				// The iOS data carries ready-made price strings, so amountMicros and amount are
				// left at 0 for these entries.
				pInfo.pid = productInfo.id;
				pInfo.currencyCode = productInfo.currencyCode;			
				pInfo.price = productInfo.price;
				pInfo.localizedPrice = productInfo.localizedPrice;
				_pInfoDict.Add(pInfo.pid, pInfo);
			}
			
			//서버에 전송예정인 제품정보를 설정한다.
			OptionConfig.SetIOSproductInfo(products);
		}catch( Exception ex)
		{
			HtLog.Log(ex.ToString());
		}
	}
	
	
	/// <summary>
	/// An invalid Name maps to an empty pid, which normally finds no entry and returns null.
	/// </summary>
	public static PInfo GetPInfo( Name pName )
	{		
		string pid = GetPID( pName );
		return GetPInfo( pid );		
	}
	
	public static PInfo GetPInfo( string pid )
	{		
		// Lazy fill for runs with no store reply yet. If the hard-coded data adds nothing, this
		// fill is attempted again on every call.
		if( _pInfoDict.Count == 0 ) 	
		{
			HandleInappDescriptionResult( HtPIDUnity.GetHardCodedPInfoDictForUnity() );
			Util.Assert( _pInfoDict.Count > 0 );
		}
		
		if(_pInfoDict.ContainsKey( pid )) 	
			return _pInfoDict[ pid ];
		
		// Callers must handle null for any pid that the store or fallback data did not list.
		return null;
	}
	#endregion
	#region purchase result parse logic
	/// <summary>
	/// Selects which field GetPurchaseResult extracts. APPLE_RECEIPT has no case there and yields
	/// an empty string.
	/// </summary>
	public enum PurchaseResult
	{
		pid = 0,
		APPLE_RECEIPT,
		GOOGLEPLAY_SIGNATURE,
		GOOGLEPLAY_RECEIPT,
	}
	
	public static string GetPurchaseResult( PurchaseResult resultType,  VelraRia.Parameter resultArg )
	{
		string result = string.Empty;
		// A null result gives an empty string, and the assert fires only on non-iPhone platforms.
		if( resultArg == null ) 	{
			if ( BuildConfig._platform != BuildConfig.Platform.iPhone )
				Util.Assert(false);	//sim에서 하는 경우에 자주 걸림
			return result;
		}
		
		switch( resultType )
		{
		case PurchaseResult.pid: 
			result = resultArg["pid"] as string; 
			break;
		case PurchaseResult.GOOGLEPLAY_SIGNATURE: 
			// The Google values sit in a nested "receipt" dictionary. A missing or non-dictionary
			// receipt makes the indexer throw out of this method, since nothing here catches it.
			Dictionary<string,object> googlePlayReceiptInfo = resultArg["receipt"] as Dictionary<string,object>;
			result = googlePlayReceiptInfo["GOOGLEPLAY_SIGNATURE"] as string; 
			break;
		case PurchaseResult.GOOGLEPLAY_RECEIPT:
			Dictionary<string,object> googlePlayReceiptInfo2 = resultArg["receipt"] as Dictionary<string,object>;
			result = googlePlayReceiptInfo2["GOOGLEPLAY_RECEIPT"] as string; 
			break;
		}
		return result;
	}
	#endregion
	/// <summary>
	/// Returns google whatever BuildConfig._platform is.
	/// </summary>
	public static Market GetMarket()
	{
		return Market.google;
	}
}
