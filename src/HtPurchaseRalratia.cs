/*
 * Runs the in-app purchase flow between the platform SDK and the game server. RequestInappPurchase
 * starts a restore and then a purchase, and stores the request until the purchase result arrives.
 * Purchase and restore results from HtHiveMgr.ResultDelegate are sent on through
 * RequestToGameServer. HandleGameServerBuyResult finishes the transaction and re-sends a purchase
 * that a restore held up. Only one request can be pending, because RequestInappPurchase asserts
 * that _requestedPurchaseInfo is null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

using VelraRia;

public class HtPurchaseRalratia
{
	#region HiveResultBridge
	/// <summary>
	/// This is the request waiting for its SDK purchase result. It is set when the SDK accepts the
	/// purchase and cleared by HandleInappPurchaseResult.
	/// </summary>
	static Dictionary< string, string > _requestedPurchaseInfo = null;
	
	/// @brief Only use to native-sdk interface. To use native-sdk, all info should be in the purchaseInfo.
	/// IN : ( "pid" : key of Product, "acc" : server account string )
	public static void RequestInappPurchase( Dictionary< string, string > purchaseInfo )
	{
		Util.Assert( purchaseInfo != null, "purchaseInfo != null" );
		Util.Assert( _requestedPurchaseInfo == null, "_requestedPurchaseInfo == null" );
		
		// On the Ralratia platform the SDK is skipped, and the request goes to the game server
		// with no purchase result.
		if(BuildConfig._platform == BuildConfig.Platform.Ralratia) 
		{
			RequestToGameServer( purchaseInfo, null);
			return;
		}
		
		CommonUi._waitingPopup.SetActive( true );
		
		HtHive.InappRestore();

		Util.Assert( purchaseInfo.ContainsKey("pid"), "purchaseInfo.ContainsKey(pid)" );
		// The limit applies to the whole encoded text, including the "Historia{" wrapper and
		// separators, but not to "pid", which is sent separately.
		string additionalInfo = Dict2Stream( purchaseInfo );
		if ( additionalInfo.Length > HtHive.kAdditionalInfoMaxLength )
		{
			CommonUi._waitingPopup.SetActive( false );
			Util.Assert( false, string.Format( "additionalInfo > HtHive.kAdditionalInfoMaxLength\n {0}", additionalInfo ) );
			return;
		}
		
		Error error = HtHive.InappPurchase( ( string )( purchaseInfo[ "pid" ] ), additionalInfo );
		// OperationPending counts as accepted, so the request is kept for the result that arrives
		// later.
		if ( error == null || error.code == Error.Code.OperationPending )
		{
			_requestedPurchaseInfo = purchaseInfo;
		}
		else 
		{
			CommonUi._waitingPopup.SetActive( false );
			Util.Assert( false, string.Format("InappPurchase Error.") );
		}
	}
	
	/// @brief Callback connector of native-sdk In-app restore function
	/// OUT : ( "pid" : key of Product, "purchasTime" : The time when request, "additionalInfo" : server account string )
	public static void HandleInappRestoreResult( Parameter restoreResult, Error error )
	{
		bool succeeded = ( error == null );

		if ( succeeded )
		{
			// The account data comes back from the SDK in the same form that Dict2Stream encoded
			// it.
			string additionalInfo = restoreResult[ "additionalInfo" ] as string;
			Dictionary< string, string > buyInfo = Stream2Dict( additionalInfo, restoreResult );
			if ( buyInfo != null )
			{
				// _isRestoreProcessing is set only when RequestToGameServer returns true.
				// HandleGameServerBuyResult reads it.
				if ( RequestToGameServer( buyInfo, restoreResult) == true )
				{
					_isRestoreProcessing = true;
				}
			}
			else 
			{
				//INVALID STREAM
			}
		}
		else
		{
			CommonUi._waitingPopup.SetActive( false );
			Util.Assert( false, "InappRestoreResult Error." );
		}
	}

	/// @brief Callback connector of native-sdk In-app purchase function
	/// OUT : ( "pid" : key of Product, "purchasTime" : The time when request )
	public static void HandleInappPurchaseResult( Parameter purchaseResult, Error error )
	{
		bool succeeded = ( error == null );
		if( succeeded )
		{
			// The stored request is paired with the SDK result so the server gets both the account
			// fields and the receipt.
			RequestToGameServer( _requestedPurchaseInfo, purchaseResult );
		}
		else
		{
			// A cancel shows message 115 and a failure shows message 116. Any other code asserts.
			// In all three cases the waiting popup is hidden.
			if( error.code == Error.Code.CancelOperation )
			{
				CommonUi._basicMsgBox.Activate( null, 115, null, null, null, BasicMsgBox.Icon.None, null );
			}
			else if( error.code == Error.Code.FailOperation )
			{
				CommonUi._basicMsgBox.Activate( null, 116, null, null, null, BasicMsgBox.Icon.None, null );
			}
			else
			{
				Util.Assert( false, string.Format("HandleInappPurchaseResult Error.\n error.code: {0}\n error.message: {1}\n", error.code, error.message ) );
			}
			
			CommonUi._waitingPopup.SetActive( false );
		}
		
		// The pending request is cleared after every result, whether it succeeded or failed.
		_requestedPurchaseInfo = null;
	}
    
    private static bool RequestToGameServer( Dictionary< string, string > buyInfo, Parameter buyResult )
	{
        Util.Assert( false );
        return false;
	}

	/// @brief Callback connector of game-server's In-app processing result
	/// if the result is 'success' then the product is delivered to user.
	/// On success of response, InappFinish is called.
	public static void HandleGameServerBuyResult( string resultStr )
	{
		// "reduplication_receipt" is handled like "success", but it is expected only while a
		// restore is in progress. Any other result string does nothing here.
		if ( resultStr == "success" || resultStr == "reduplication_receipt" )
		{
			if ( resultStr == "reduplication_receipt" )
			{
				Util.Assert( _isRestoreProcessing, "_isRestoreProcessing" );
			}

			Error error = HtHive.InappFinish();
			if ( error != null )
			{
				Util.Assert( false, "InappFinish Error." );
				CommonUi._waitingPopup.SetActive( false );
				return;
			}

			
			// After a restore is finished, a purchase that was stored earlier is sent again.
			if ( _isRestoreProcessing )
			{
				_isRestoreProcessing = false;
				if ( _requestedPurchaseInfo != null )
				{
				    // The field is cleared before the call because RequestInappPurchase asserts
				    // that it is null.
				    Dictionary< string, string > tempPurchaseInfo = _requestedPurchaseInfo;
					_requestedPurchaseInfo = null;
					RequestInappPurchase( tempPurchaseInfo );
				}
			}
		}
	}

	public static void WriteReceipt( XmlDocument inputProtocol, Parameter purchaseResult )
	{
		// Ralratia requests carry no SDK purchase result, so no receipt is written for them.
		if(BuildConfig._platform == BuildConfig.Platform.Ralratia) 
		{
			return;
		}
		
		XmlNode rootNode = inputProtocol.DocumentElement;
		
		string pid = HtPID.GetPurchaseResult(HtPID.PurchaseResult.pid, purchaseResult);
		HtPID.PInfo pInfo = HtPID.GetPInfo(pid);
		
		// This adds a <receipt> child to the document root holding market, app version, device, OS
		// version, price and currency. Google adds transaction and signature, Apple adds
		// transaction only, and any other market asserts.
		XmlElement receiptNode = rootNode.AppendChild(inputProtocol.CreateElement("receipt")) as XmlElement;
		receiptNode.AppendChild(inputProtocol.CreateElement("market")).InnerText = HtPID.GetMarket().ToString();
		receiptNode.AppendChild(inputProtocol.CreateElement("app_version")).InnerText = HtSystemInfo.getAppVersion();
		receiptNode.AppendChild(inputProtocol.CreateElement("device")).InnerText = HtSystemInfo.getDeviceModel();
		receiptNode.AppendChild(inputProtocol.CreateElement("os_version")).InnerText = HtSystemInfo.getOsVersion();
		receiptNode.AppendChild(inputProtocol.CreateElement("price")).InnerText = (pInfo.amount).ToString();
		receiptNode.AppendChild(inputProtocol.CreateElement("currency")).InnerText = pInfo.currencyCode;
		if ( HtPID.GetMarket() == HtPID.Market.google )
		{
			receiptNode.AppendChild(inputProtocol.CreateElement("transaction")).InnerText = HtPID.GetPurchaseResult(HtPID.PurchaseResult.GOOGLEPLAY_RECEIPT, purchaseResult);
			receiptNode.AppendChild(inputProtocol.CreateElement("signature")).InnerText = HtPID.GetPurchaseResult(HtPID.PurchaseResult.GOOGLEPLAY_SIGNATURE, purchaseResult);            
		}
		else if ( HtPID.GetMarket() == HtPID.Market.apple )
		{
			receiptNode.AppendChild(inputProtocol.CreateElement("transaction")).InnerText = HtPID.GetPurchaseResult(HtPID.PurchaseResult.APPLE_RECEIPT, purchaseResult);            
		}
		else
		{
			Util.Assert( false, "WriteReceipt invalid market." );
		}
	}
	#endregion
	
	#region Util
	/// <summary>
	/// This is true from the moment a restored purchase is sent to the server until
	/// HandleGameServerBuyResult accepts it.
	/// </summary>
	public static bool _isRestoreProcessing = false;
	// key1:value1,key2:value2 => Historia{key1:value1,key2:value2}
	static string Dict2Stream( Dictionary< string, string> buyInfo )
	{
		// For example, {"pid":"p1","acc":"a7"} encodes to "Historia{acc:a7}", and a map holding
		// only "pid" gives "Historia{}".
		string inappInfoStream = string.Empty;
		
		foreach( KeyValuePair< string, string > kvPair in buyInfo )
		{
			// "pid" is left out because InappPurchase passes it as its own argument.
			if( kvPair.Key == "pid" )	//no needs, already saved.
			{
				continue;
			}
			
			// Keys and values must not contain ':', ',', '{' or '}', because Stream2Dict splits on
			// those characters.
			Util.Assert( !kvPair.Key.Contains(":") == true, "kvPair.Key.Contains(:) == false" );
			Util.Assert( !kvPair.Key.Contains(",") == true, "kvPair.Key.Contains(,) == false" );
			Util.Assert( !kvPair.Key.Contains("{") == true, "kvPair.Key.Contains({) == false" );
			Util.Assert( !kvPair.Key.Contains("}") == true, "kvPair.Key.Contains(}) == false" );
			
			Util.Assert( !kvPair.Value.Contains(":") == true, "kvPair.Key.Contains(:) == false" );
			Util.Assert( !kvPair.Value.Contains(",") == true, "kvPair.Key.Contains(,) == false" );
			Util.Assert( !kvPair.Value.Contains("{") == true, "kvPair.Key.Contains({) == false" );
			Util.Assert( !kvPair.Value.Contains("}") == true, "kvPair.Key.Contains(}) == false" );
			
			if( inappInfoStream.Length > 0 )
			{
				inappInfoStream += ",";	//delimecator kvPair datum
			}
			inappInfoStream += string.Format("{0}:{1}", kvPair.Key, kvPair.Value);
		}
		
		inappInfoStream = "Historia{" + inappInfoStream + "}";
		return inappInfoStream;
	}
	
	// Historia{key1:value1,key2:value2} => key1:value1,key2:value2
	static Dictionary< string, string> Stream2Dict( string additionalInfo, Parameter restoreResult )
	{
		Dictionary< string, string> buyInfo = null;
		
		// Only the first "Historia{" counts, and the body ends at the first '}' after it. Text
		// outside that span is ignored.
		if (additionalInfo.IndexOf( "Historia{" ) != -1)
		{
			string info = additionalInfo.Substring((additionalInfo.IndexOf( "Historia{" )) + "Historia{".Length);
			if (info.IndexOf( "}" ) != -1)
			{
				buyInfo = new Dictionary< string, string>();
				
				// "pid" comes from the restore result, not from the stream. A "pid" key inside the
				// stream, or any repeated key, makes Add throw ArgumentException.
				buyInfo.Add("pid", HtPID.GetPurchaseResult( HtPID.PurchaseResult.pid, restoreResult ));
				
				string pidInfoStream = info.Substring(0, info.IndexOf( "}" ));
				string[] keyValueSet = pidInfoStream.Split(',');
				foreach(string paramStr in keyValueSet)
				{
					string[] keyValue = paramStr.Split(':');
					// An empty body such as "Historia{}" splits into one empty entry with no ':',
					// so it reaches the assert below.
					if ( keyValue.Length == 2)
					{
						buyInfo.Add(keyValue[0], keyValue[1]);
					}
					else 
					{
						//INVALID BUY INFO STREAM
						Util.Assert(false, string.Format("Stream2Dict Error.\n paramStr: {0}\n additionalInfo:\n {1}\n", paramStr, additionalInfo));
					}
				}
			}
			else 
			{
				//INVALID BUY INFO STREAM
				Util.Assert(false, string.Format("Invalid additionalInfo. postfix.\n {0}", additionalInfo));
			}
		}
		else 
		{
			//INVALID BUY INFO STREAM
			Util.Assert(false, string.Format("Invalid additionalInfo. prefix.\n {0}", additionalInfo));
		}
		
		return buyInfo;
	}
	#endregion
}
