/*
 * Builds request XML documents for the server and applies its XML responses to game state, for
 * three in-app purchase flows (gechard, gold and limited sale) and three daily claims (food, gold
 * and hero picture). Each purchase class runs in three steps: step 1 asks for a developer payload
 * for a product, step 2 sends the store signature and receipt, and step 3 sends the payload with
 * currency and price, then applies the granted data. Every response handler first asserts that the
 * root "type" attribute matches, then branches on the text of the "result" element. Each purchase
 * class's MakeInput_Step3 stores the product id in a static field that its ProcessOutput_Step3
 * reads, so the two must be called as a pair, with one purchase pending at a time. While
 * PurchaseCheckProcessor._isPurchaseChecking is set, the gechard and limited-sale step 3 handlers
 * parse messages but do not store them and raise no game event.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Protocol
{
/// <summary>
/// Handles the daily food claim: a request with a header only, and a response that refreshes the
/// food contract data and the mailbox.
/// </summary>
public class FoodSupplyAcquire
{
	public FoodSupplyAcquire()
	{
	}


	//장식식품 일일획득
	public static XmlDocument MakeInput()
	{
		XmlDocument doc = new XmlDocument();

		// The request carries nothing beyond the header that Common.WriteInputHeader writes, so
		// the server knows the claim only from the type name.
		XmlNode header = Common.WriteInputHeader( doc, "daily_food_acquire_input" , true , true );

		return doc;
	}
	
	/// <summary>
	/// A success applies the contract node and the messages, then raises FoodSupplyAcquireOutput.
	/// "already_acquired" ends silently. Any other result shows a developer error popup and raises
	/// no event.
	/// </summary>
	public static void ProcessOutput( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "daily_food_acquire_output" , string.Empty );
		
		// Reads the text child of the "result" element, so a response with an empty result element
		// would fail here rather than reach the switch.
		string result = (root[ "result" ]).FirstChild.Value;
		
		if( result == "success" )
		{
			// The contract data is passed straight to the shared setter on GechardBuyStep, which
			// reads its attributes without a null check, so a success response must include this
			// node.
			XmlNode dataNode = root.SelectSingleNode( "daily_food_acquire/daily_food" );
			GechardBuyStep.SetFoodSupplyContractData(dataNode);
			
			// Passes the "messages" container nodes, not single "message" nodes, so
			// MessageList.RecieveMessageList walks their children.
			XmlNodeList msgNodes = root.SelectNodes( "daily_food_acquire/messages" );
			MessageList.RecieveMessageList(msgNodes);
			
			Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.FoodSupplyAcquireOutput, outputDoc );
		}
		else
		{
			// A repeated claim is treated as harmless: it returns before the popup, so the user
			// sees nothing.
			if( result == "already_acquired" )
				return;
			
			string msg = string.Empty;
			
			switch( result )
			{
			case "invalid":
				msg = "invalid : 비정상 입력값";
				break;
				
			case "already_acquired":
				msg = "already_acquired : 중복요청";
				break;
				
			case "token_failed":
				msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
				break;
					
			case "verify_fail":
				msg = "검증 실패";
				break;
			
			default:
				msg = "Error : " + result;
				break;
			}
			
			// The popup text is chosen by the switch; an unknown result code is shown as "Error :
			// " followed by the raw code.
			CommonUi.SetDevErrorPopup( msg );
		}
	}
}



/// <summary>
/// Runs the gechard purchase in three steps and holds the helpers that apply skin, food-contract
/// and hero-picture-contract data. The food and hero-picture setters are also used by the daily
/// claim classes.
/// </summary>
public class GechardBuyStep
{
	public GechardBuyStep()
	{
	}
	/// <summary>
	/// Product id of the step 3 request in flight. It is set by MakeInput_Step3 and read by
	/// ProcessOutput_Step3 for payment reporting, the sold-out flag and the skin grant.
	/// </summary>
	private static string _step3PID = null;
	
	/// <summary>
	/// The market attribute comes from GoldBuyStep.GetMarket, so all three purchase classes report
	/// the same store for the platform.
	/// </summary>
	public static XmlDocument MakeInput_Step1(string product_id)
	{
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "gechard_buy_step1_input" , true , true );
		XmlElement gechard_buy = header.AppendChild( doc.CreateElement( "gechard_buy" ) ) as XmlElement;
		gechard_buy.SetAttribute( "market" , GoldBuyStep.GetMarket() );
		gechard_buy.SetAttribute( "product_id" , product_id );
		
		return doc;
	}
	
	/// <summary>
	/// On success the server's developer_payload is passed on to HtPurchase_gechard_buy. On failure
	/// an empty string goes with a false flag, and the game event is raised in both cases.
	/// </summary>
	public static void ProcessOutput_Step1( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "gechard_buy_step1_output" , string.Empty );
		
		string result = ( root[ "result" ] ).FirstChild.Value;
		
		string pid = string.Empty;
		if( result == "success" )
		{
			pid = root["gechard_buy"].Attributes[ "developer_payload" ].Value;
		}
		
		HtPurchase_gechard_buy.Handle_gechard_buy_step1( result == "success" , pid);
		Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.GechardBuyStep1Output, outputDoc );
	}
	
	/// <summary>
	/// The signature and the receipt JSON are written as text nodes, so XmlDocument escapes any
	/// markup characters they contain when the document is serialised.
	/// </summary>
	public static XmlDocument MakeInput_Step2( string signature , string originalJson )
	{
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "gechard_buy_step2_input" , true , true );
		XmlElement gechard_buy = header.AppendChild( doc.CreateElement( "gechard_buy" ) ) as XmlElement;
		gechard_buy.SetAttribute( "market" , GoldBuyStep.GetMarket() );
		
		XmlElement sig = gechard_buy.AppendChild( doc.CreateElement( "signature" ) ) as XmlElement;
		sig.AppendChild( doc.CreateTextNode( signature ) );
		
		XmlElement jsonData = gechard_buy.AppendChild( doc.CreateElement( "receipt" ) ) as XmlElement;
		jsonData.AppendChild( doc.CreateTextNode( originalJson ) );
		
		return doc;
	}
	
	public static void ProcessOutput_Step2( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "gechard_buy_step2_output" , string.Empty );
		
		string result = ( root[ "result" ] ).FirstChild.Value;

		// Unlike steps 1 and 3, the raw result string is handed on, so the handler can tell
		// failure codes apart.
		HtPurchase_gechard_buy.Handle_gechard_buy_step2( result );
		Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.GechardBuyStep2Output, outputDoc );
	}
	
	
	/// <summary>
	/// Looks up the store product for pid and asserts it exists before the price fields are read.
	/// </summary>
	public static XmlDocument MakeInput_Step3( string developer_payload , string pid )
	{

		// Set before anything else, so the step 3 response handler finds this id even if the
		// request is built but sent later.
		_step3PID = pid;
		GoogleProductTemplate googleProduct = HtPurchase.GetProductInfoByPID( pid );
		Util.Assert( googleProduct != null , string.Empty );
		
		string currencyCode = googleProduct.priceCurrencyCode;
		string priceAmountMicros = googleProduct.priceAmountMicros;
		long priceMicro = Convert.ToInt64(priceAmountMicros);
		// Store prices arrive in micro-units. For example, "1990000" gives 1990000 / 1000000 =
		// 1.99. Dividing by a double keeps the fraction that integer division would drop.
		double priceConvert = priceMicro/Convert.ToDouble(1000000);
		
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "gechard_buy_step3_input" , true , true );
		XmlElement gechard_buy = header.AppendChild( doc.CreateElement( "gechard_buy" ) ) as XmlElement;
		gechard_buy.SetAttribute( "developer_payload" , developer_payload );
		gechard_buy.SetAttribute( "market" , GoldBuyStep.GetMarket() );
		gechard_buy.SetAttribute( "currency" , currencyCode );
		// InvariantCulture makes the decimal separator a dot, so 1.99 is never written as "1,99"
		// on devices with a comma locale.
		gechard_buy.SetAttribute( "price" , priceConvert.ToString( CultureInfo.InvariantCulture ) );
		
		return doc;
	}
	
	/// <summary>
	/// A success reports the payment, marks a matching limited package sold out, grants any skin,
	/// refreshes the optional contract nodes and queues the mail messages. The handler is told the
	/// outcome and the skin ids either way.
	/// </summary>
	public static void ProcessOutput_Step3( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "gechard_buy_step3_output" , string.Empty );
		
		string result = ( root[ "result" ] ).FirstChild.Value;
		
		// These stay 0 unless SettingSkinData finds a skin product, so the handler gets 0 and 0
		// for non-skin purchases and for failures.
		uint skinEquipPersonId = 0;
		int skinEquipId = 0;
		
		if( result == "success" )
		{
			Util.IGAW_sendPayment(_step3PID);
			// Only products found in the limited gechard sale data get the SoldOut flag; other
			// pids return null and are skipped.
			LimitedSaleDataGechard.Package package = GameData._limitedSaleDataGechard.GetPackageFromPID(_step3PID);
			if( package != null )
				package.SoldOut = true;
			
			SettingSkinData(_step3PID, out skinEquipPersonId, out skinEquipId);
			
			// A purchase may include food or hero-picture contract data. Each node is applied only
			// if present, unlike the daily claim paths, which require it.
			XmlNode dataNode = root.SelectSingleNode( "gechard_buy/daily_food" );
			if(dataNode != null)
				SetFoodSupplyContractData(dataNode);
			
			XmlNode dataNode2 = root.SelectSingleNode( "gechard_buy/daily_heropic" );
			if(dataNode2 != null)
				SetHeroPicSupplyContractData(dataNode2);
			
			// Here single "message" nodes are parsed inline, so each must carry id, expired_date,
			// a title with code, param1 and param2, and a prize, or a null reference or format
			// error occurs.
			XmlNodeList messagesNodes = root.SelectNodes( "gechard_buy/messages/message" );
			
			foreach(XmlNode message in messagesNodes)
			{
				MessageNormal msg			= new MessageNormal();
				msg.Type					= MsgType.Normal;
				msg.Id						= Convert.ToInt32( message.Attributes[ "id"           ].Value );
				msg.Date    				= Convert.ToInt32( message.Attributes[ "expired_date" ].Value );
			
				XmlNode titleNode			= message[ "title" ];
				msg.Title					= new MsgTitle();
				msg.Title.Code				= Convert.ToInt32( titleNode.Attributes[ "code"   ].Value );
				msg.Title.Param1			= ( titleNode.Attributes[ "param1" ].Value );
				msg.Title.Param2			= ( titleNode.Attributes[ "param2" ].Value );
				
				XmlNode prizeNode			= message[ "prize" ];
				msg.Prize					= new CommonPrize( prizeNode );
				// During a purchase check the messages are still parsed but not added, so they are
				// not stored twice.
				if (!PurchaseCheckProcessor._isPurchaseChecking) {
					GameData._messageData.Add( msg );
				}
			}
		}
		
		HtPurchase_gechard_buy.Handle_gechard_buy_step3( result == "success", skinEquipPersonId, skinEquipId ); 
		// The step 3 handler always runs; only the game event is suppressed during a purchase
		// check.
		if (!PurchaseCheckProcessor._isPurchaseChecking) {
			Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.GechardBuyStep3Output, outputDoc );
		}
	}
	/// <summary>
	/// Reads skin ids from the product id and adds that skin to the hero's clothes list if it is
	/// not already there. Both outputs stay 0 for pids without a skin section.
	/// </summary>
	public static void SettingSkinData(string pid, out uint skinEquipPersonId, out int skinEquipId)
	{
		skinEquipPersonId = 0;
		skinEquipId = 0;
		
		// The sale code is the text after the last dot. For example, "a.b.pkg_skin_12_3" gives
		// "pkg_skin_12_3", which splits into pkg, skin, 12, 3, so the person is 12 and the skin is
		// 3.
		string[] splitted = pid.Split('.');
		string saleCode = splitted[splitted.Length-1];
		
		string[] splittedSaleCode = saleCode.Split('_');
		// Fewer than two parts means there is no type section to test, so the method returns with
		// both outputs still 0.
		if (splittedSaleCode.Length < 2)
			return;
		
		// Needs at least four parts so that index 3 exists; "pkg_skin_12" alone grants nothing.
		if (splittedSaleCode[1] == "skin" && splittedSaleCode.Length >= 4)
		{
			skinEquipPersonId = Convert.ToUInt32(splittedSaleCode[2]);
			skinEquipId = Convert.ToInt32(splittedSaleCode[3]);
			// The loop clears this flag when the same person and skin pair is already owned, which
			// keeps the list free of duplicates.
			bool check = true;
			for (int i = 0; i < GameData._heroData._clothesList.Count; ++i)
			{
				if (GameData._heroData._clothesList[i].personCode == skinEquipPersonId && GameData._heroData._clothesList[i].skinCode == skinEquipId)
				{
					check = false;
					break;
				}
			}
			if (check)
			{
				HeroData.ClothesData cloth = new HeroData.ClothesData();
				// personCode is an int, so the unsigned id is cast back. Ids above int.MaxValue
				// would turn negative.
				cloth.personCode = (int)skinEquipPersonId;
				cloth.skinCode = skinEquipId;
				GameData._heroData._clothesList.Add(cloth);
			}
		}
	}
	
	/// <summary>
	/// Applies a food contract node to GameData. An empty start_date or end_date keeps the previous
	/// value instead of failing in Convert.ToInt32.
	/// </summary>
	public static void SetFoodSupplyContractData(XmlNode foodNode)
	{
		if( foodNode.Attributes[ "start_date" ].Value != string.Empty )
			GameData._foodSupplyContractData.StarTime			=	Convert.ToInt32( foodNode.Attributes[ "start_date" ].Value  );
		if( foodNode.Attributes[ "end_date" ].Value != string.Empty )
			GameData._foodSupplyContractData.EndTime				=	Convert.ToInt32( foodNode.Attributes[ "end_date" ].Value  );
		// Only the exact text "1" means true; "0", an empty value or any other text sets false.
		GameData._foodSupplyContractData.IsContract			=	foodNode.Attributes[ "contract" ].Value == "1";
		GameData._foodSupplyContractData.IsTodayAcquire		=	foodNode.Attributes[ "today_acquired" ].Value == "1";
	}
	
	/// <summary>
	/// Same rules as the food setter, applied to the hero-picture contract data.
	/// </summary>
	public static void SetHeroPicSupplyContractData(XmlNode heroPicNode)
	{
		if( heroPicNode.Attributes[ "start_date" ].Value != string.Empty )
			GameData._heroPicSupplyContractData.StarTime			=	Convert.ToInt32( heroPicNode.Attributes[ "start_date" ].Value  );
		if( heroPicNode.Attributes[ "end_date" ].Value != string.Empty )
			GameData._heroPicSupplyContractData.EndTime				=	Convert.ToInt32( heroPicNode.Attributes[ "end_date" ].Value  );
		GameData._heroPicSupplyContractData.IsContract			=	heroPicNode.Attributes[ "contract" ].Value == "1";
		GameData._heroPicSupplyContractData.IsTodayAcquire		=	heroPicNode.Attributes[ "today_acquired" ].Value == "1";
	}
}




/// <summary>
/// Runs the gold purchase in three steps, and supplies the market name that every purchase request
/// in this file uses.
/// </summary>
public class GoldBuyStep
{
	public GoldBuyStep()
	{
	}
	/// <summary>
	/// Product id of the gold step 3 request in flight; here it is read only to report the payment.
	/// </summary>
	private static string _step3PID = null;
	
	/// <summary>
	/// Returns "apple" when built for iPhone and "google" for every other platform.
	/// </summary>
	public static string GetMarket()
	{
		string market = "google";
		if(BuildConfig._platform == BuildConfig.Platform.iPhone)
			market = "apple";
		
		return market;
	}
	
	/// <summary>
	/// gold and first are passed through as given, with no parsing or checks, next to the product
	/// id.
	/// </summary>
	public static XmlDocument MakeInput_Step1(string product_id
											, string gold
											, string first
											)
	{
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "gold_buy_step1_input" , true , true );
		XmlElement gold_buy = header.AppendChild( doc.CreateElement( "gold_buy" ) ) as XmlElement;
		gold_buy.SetAttribute( "market" , GetMarket() );
		gold_buy.SetAttribute( "product_id" , product_id );
		
		gold_buy.SetAttribute( "gold" , gold );
		gold_buy.SetAttribute( "first" , first );
		
		return doc;
	}
	
	/// <summary>
	/// Same flow as the gechard step 1: the payload is taken only on success, and the event is
	/// raised either way.
	/// </summary>
	public static void ProcessOutput_Step1( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "gold_buy_step1_output" , string.Empty );
		
		string result = ( root[ "result" ] ).FirstChild.Value;
		
		string pid = string.Empty;
		if( result == "success" )
		{
			pid = root["gold_buy"].Attributes[ "developer_payload" ].Value;
		}
		
		HtPurchase_gold_buy.Handle_gold_buy_step1( result == "success" , pid);
		Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.GoldBuyStep1Output, outputDoc );
	}
	
	public static XmlDocument MakeInput_Step2( string signature , string originalJson )
	{
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "gold_buy_step2_input" , true , true );
		XmlElement gold_buy = header.AppendChild( doc.CreateElement( "gold_buy" ) ) as XmlElement;
		gold_buy.SetAttribute( "market" , GetMarket() );
		
		XmlElement sig = gold_buy.AppendChild( doc.CreateElement( "signature" ) ) as XmlElement;
		sig.AppendChild( doc.CreateTextNode( signature ) );
		
		XmlElement jsonData = gold_buy.AppendChild( doc.CreateElement( "receipt" ) ) as XmlElement;
		jsonData.AppendChild( doc.CreateTextNode( originalJson ) );
		
		return doc;
	}
	
	/// <summary>
	/// Passes the raw result code to the gold step 2 handler, then raises GoldBuyStep2Output.
	/// </summary>
	public static void ProcessOutput_Step2( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "gold_buy_step2_output" , string.Empty );
		
		string result = ( root[ "result" ] ).FirstChild.Value;

		HtPurchase_gold_buy.Handle_gold_buy_step2( result );
		Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.GoldBuyStep2Output, outputDoc );
	}
	
	
	/// <summary>
	/// Builds the same currency and price request as the gechard step 3, under the gold_buy
	/// element.
	/// </summary>
	public static XmlDocument MakeInput_Step3( string developer_payload , string pid )
	{
		_step3PID = pid;
		GoogleProductTemplate googleProduct = HtPurchase.GetProductInfoByPID( pid );
		Util.Assert( googleProduct != null , string.Empty );
		
		string currencyCode = googleProduct.priceCurrencyCode;
		string priceAmountMicros = googleProduct.priceAmountMicros;
		long priceMicro = Convert.ToInt64(priceAmountMicros);
		double priceConvert = priceMicro/Convert.ToDouble(1000000);
		
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "gold_buy_step3_input" , true , true );
		XmlElement gold_buy = header.AppendChild( doc.CreateElement( "gold_buy" ) ) as XmlElement;
		gold_buy.SetAttribute( "developer_payload" , developer_payload );
		gold_buy.SetAttribute( "market" , GetMarket() );
		gold_buy.SetAttribute( "currency" , currencyCode );
		gold_buy.SetAttribute( "price" , priceConvert.ToString( CultureInfo.InvariantCulture ) );
		
		return doc;
	}
	
	/// <summary>
	/// On success this reports the payment and refreshes the user from the "user" node. Unlike the
	/// other purchase handlers, it has no purchase-check guard around the event.
	/// </summary>
	public static void ProcessOutput_Step3( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "gold_buy_step3_output" , string.Empty );
		
		string result = ( root[ "result" ] ).FirstChild.Value;
		
		if( result == "success" )
		{
			Util.IGAW_sendPayment(_step3PID);
			// The first-purchase flag is cleared after any successful gold purchase, whatever was
			// passed as first in step 1.
			if(GameData._userData.FirstGoldBuy)
			{
				GameData._userData.FirstGoldBuy = false;
			}
			
			// The "user" node must be present on success; the false argument is passed as-is to
			// Common.UpdateUserInfo.
			Common.UpdateUserInfo( root ["user"], false);
		}
		
		HtPurchase_gold_buy.Handle_gold_buy_step3( result == "success" ); 
		Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.GoldBuyStep3Output, outputDoc );
	}
}



/// <summary>
/// Handles the daily gold claim in the same way as the food claim, but applies the gold contract
/// data.
/// </summary>
public class GoldSupplyAcquire
{
	public GoldSupplyAcquire()
	{
	}


	//보급금 일일획득
	public static XmlDocument MakeInput()
	{
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "daily_gold_acquire_input" , true , true );

		return doc;
	}
	
	/// <summary>
	/// Same result branching as the food claim: a success updates data and raises the event,
	/// "already_acquired" is silent, and anything else shows a popup.
	/// </summary>
	public static void ProcessOutput( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "daily_gold_acquire_output" , string.Empty );
		
		string result = (root[ "result" ]).FirstChild.Value;
		
		if( result == "success" )
		{
			XmlNode dataNode = root.SelectSingleNode( "daily_gold_acquire/daily_gold" );
			// The gold contract node is passed to DailyGoldBuyStep.SetGoldSupplyContractData.
			DailyGoldBuyStep.SetGoldSupplyContractData(dataNode);
			
			XmlNodeList msgNodes = root.SelectNodes( "daily_gold_acquire/messages" );
			MessageList.RecieveMessageList(msgNodes);			
			
			Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.GoldSupplyAcquireOutput, outputDoc );
		}
		else
		{
			if( result == "already_acquired" )
				return;
			
			string msg = string.Empty;
			
			switch( result )
			{
			case "invalid":
				msg = "invalid : 비정상 입력값";
				break;
				
			case "already_acquired":
				msg = "already_acquired : 중복요청";
				break;
				
			case "token_failed":
				msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
				break;
					
			case "verify_fail":
				msg = "검증 실패";
				break;
			
			default:
				msg = "Error : " + result;
				break;
			}
			
			CommonUi.SetDevErrorPopup( msg );
		}
	}
}




/// <summary>
/// Handles the daily hero-picture claim, in the same way as the food and gold claims.
/// </summary>
public class HeroPicSupplyAcquire
{
	public HeroPicSupplyAcquire()
	{
	}


	//장식초상화 일일획득
	public static XmlDocument MakeInput()
	{
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "daily_heropic_acquire_input" , true , true );

		return doc;
	}
	
	public static void ProcessOutput( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "daily_heropic_acquire_output" , string.Empty );
		
		string result = (root[ "result" ]).FirstChild.Value;
		
		if( result == "success" )
		{
			XmlNode dataNode = root.SelectSingleNode( "daily_heropic_acquire/daily_heropic" );
			// Reuses the hero-picture setter on GechardBuyStep, so a gechard purchase and a daily
			// claim update the same contract state.
			GechardBuyStep.SetHeroPicSupplyContractData(dataNode);
			
			XmlNodeList msgNodes = root.SelectNodes( "daily_heropic_acquire/messages" );
			MessageList.RecieveMessageList(msgNodes);
			
			Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.HeroPicSupplyAcquireOutput, outputDoc );
		}
		else
		{
			if( result == "already_acquired" )
				return;
			
			string msg = string.Empty;
			
			switch( result )
			{
			case "invalid":
				msg = "invalid : 비정상 입력값";
				break;
				
			case "already_acquired":
				msg = "already_acquired : 중복요청";
				break;
				
			case "token_failed":
				msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
				break;
					
			case "verify_fail":
				msg = "검증 실패";
				break;
			
			default:
				msg = "Error : " + result;
				break;
			}
			
			CommonUi.SetDevErrorPopup( msg );
		}
	}
}

/// <summary>
/// Runs the limited-sale purchase in three steps; on a successful step 3 it replaces the limited
/// sale window and purchase count.
/// </summary>
public class LimitedSaleBuyStep
{
	public LimitedSaleBuyStep()
	{
	}
	/// <summary>
	/// Holds the pid between this class's MakeInput_Step3 and ProcessOutput_Step3, for payment
	/// reporting.
	/// </summary>
	private static string _step3PID = null;
	
	public static XmlDocument MakeInput_Step1(string product_id)
	{
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "limited_sale_buy_step1_input" , true , true );
		XmlElement limited_sale_buy = header.AppendChild( doc.CreateElement( "limited_sale_buy" ) ) as XmlElement;
		limited_sale_buy.SetAttribute( "market" , GoldBuyStep.GetMarket() );
		limited_sale_buy.SetAttribute( "product_id" , product_id );
		
		return doc;
	}
	
	/// <summary>
	/// The developer payload is read from the limited_sale_buy element only on success.
	/// </summary>
	public static void ProcessOutput_Step1( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "limited_sale_buy_step1_output" , string.Empty );
		
		string result = ( root[ "result" ] ).FirstChild.Value;
		
		string pid = string.Empty;
		if( result == "success" )
		{
			pid = root["limited_sale_buy"].Attributes[ "developer_payload" ].Value;
		}
		
		HtPurchase_limited_sale_buy.Handle_limited_sale_buy_step1( result == "success" , pid);
		Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.LimitedSaleBuyStep1Output, outputDoc );
	}
	
	/// <summary>
	/// Wraps the store signature and receipt under limited_sale_buy, with the market attribute.
	/// </summary>
	public static XmlDocument MakeInput_Step2( string signature , string originalJson )
	{
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "limited_sale_buy_step2_input" , true , true );
		XmlElement limited_sale_buy = header.AppendChild( doc.CreateElement( "limited_sale_buy" ) ) as XmlElement;
		limited_sale_buy.SetAttribute( "market" , GoldBuyStep.GetMarket() );
		
		XmlElement sig = limited_sale_buy.AppendChild( doc.CreateElement( "signature" ) ) as XmlElement;
		sig.AppendChild( doc.CreateTextNode( signature ) );
		
		XmlElement jsonData = limited_sale_buy.AppendChild( doc.CreateElement( "receipt" ) ) as XmlElement;
		jsonData.AppendChild( doc.CreateTextNode( originalJson ) );
		
		return doc;
	}
	
	public static void ProcessOutput_Step2( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "limited_sale_buy_step2_output" , string.Empty );
		
		string result = ( root[ "result" ] ).FirstChild.Value;

		HtPurchase_limited_sale_buy.Handle_limited_sale_buy_step2( result );
		Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.LimitedSaleBuyStep2Output, outputDoc );
	}
	
	
	/// <summary>
	/// Converts micros to a decimal price in the same way as the other step 3 builders.
	/// </summary>
	public static XmlDocument MakeInput_Step3( string developer_payload , string pid )
	{

		_step3PID = pid;
		GoogleProductTemplate googleProduct = HtPurchase.GetProductInfoByPID( pid );
		Util.Assert( googleProduct != null , string.Empty );
		
		string currencyCode = googleProduct.priceCurrencyCode;
		string priceAmountMicros = googleProduct.priceAmountMicros;
		long priceMicro = Convert.ToInt64(priceAmountMicros);
		double priceConvert = priceMicro/Convert.ToDouble(1000000);
		
		XmlDocument doc = new XmlDocument();

		XmlNode header = Common.WriteInputHeader( doc, "limited_sale_buy_step3_input" , true , true );
		XmlElement limited_sale_buy = header.AppendChild( doc.CreateElement( "limited_sale_buy" ) ) as XmlElement;
		limited_sale_buy.SetAttribute( "developer_payload" , developer_payload );
		limited_sale_buy.SetAttribute( "market" , GoldBuyStep.GetMarket() );
		limited_sale_buy.SetAttribute( "currency" , currencyCode );
		limited_sale_buy.SetAttribute( "price" , priceConvert.ToString( CultureInfo.InvariantCulture ) );
		
		return doc;
	}
	
	/// <summary>
	/// On success it overwrites the limited sale dates and count and queues messages. Messages and
	/// the event are skipped during a purchase check.
	/// </summary>
	public static void ProcessOutput_Step3( XmlDocument outputDoc )
	{
		XmlNode root = outputDoc.DocumentElement;
		
		Util.Assert( root.Attributes.GetNamedItem( "type" ).Value == "limited_sale_buy_step3_output" , string.Empty );
		
		string result = ( root[ "result" ] ).FirstChild.Value;
		
		if( result == "success" )
		{
			Util.IGAW_sendPayment(_step3PID);
			XmlNode dataNode = root.SelectSingleNode( "limited_sale_buy/limited_sale" );
			
			// Unlike the contract setters, empty dates are not tolerated here: every attribute
			// must hold an integer, or Convert.ToInt32 throws.
			GameData._limitedSaleData.StartDate = Convert.ToInt32(dataNode.Attributes[ "start_date" ].Value);
			GameData._limitedSaleData.EndDate = Convert.ToInt32(dataNode.Attributes[ "end_date" ].Value);
			GameData._limitedSaleData.CurPurchaseCount = Convert.ToInt32(dataNode.Attributes[ "cur_purchase_count" ].Value);
			
			// Message nodes are parsed with the same layout as in the gechard step 3.
			XmlNodeList messagesNodes = root.SelectNodes( "limited_sale_buy/messages/message" );
			
			foreach(XmlNode message in messagesNodes)
			{
				MessageNormal msg			= new MessageNormal();
				msg.Type					= MsgType.Normal;
				msg.Id						= Convert.ToInt32( message.Attributes[ "id"           ].Value );
				msg.Date    				= Convert.ToInt32( message.Attributes[ "expired_date" ].Value );
			
				XmlNode titleNode			= message[ "title" ];
				msg.Title					= new MsgTitle();
				msg.Title.Code				= Convert.ToInt32( titleNode.Attributes[ "code"   ].Value );
				msg.Title.Param1			= ( titleNode.Attributes[ "param1" ].Value );
				msg.Title.Param2			= ( titleNode.Attributes[ "param2" ].Value );
				
				XmlNode prizeNode			= message[ "prize" ];
				msg.Prize					= new CommonPrize( prizeNode );
				if (!PurchaseCheckProcessor._isPurchaseChecking) {
					GameData._messageData.Add( msg );
				}
			}
		}
		
		// The handler is always told whether step 3 succeeded, even during a purchase check.
		HtPurchase_limited_sale_buy.Handle_limited_sale_buy_step3( result == "success" ); 
		if (!PurchaseCheckProcessor._isPurchaseChecking) {
			Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.LimitedSaleBuyStep3Output, outputDoc );
		}
	}
}
}
