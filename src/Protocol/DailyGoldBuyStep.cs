/*
 * Builds and parses the three server requests of a daily gold purchase. Step1 sends the market and
 * product id and, on success, hands the returned developer payload to HtPurchase_daily_gold_buy.
 * Step2 sends the store signature and the receipt JSON. Step3 sends the payload with the price and
 * currency taken from the product info and, on success, stores the daily gold contract state in
 * GameData. MakeInput_Step3 keeps the pid in a static field that ProcessOutput_Step3 reads, so a
 * step3 output belongs to the latest step3 input. Each ProcessOutput asserts the response type
 * before it reads anything.
 */
namespace Protocol
{
	using UnityEngine;
	using System;
	using System.Xml;

	public class DailyGoldBuyStep
	{ 
		///////////////////////////////////////////////////////////////////////////////////////////////////
		// Step1
	
		public static XmlDocument MakeInput_Step1(string product_id)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "daily_gold_buy_step1_input", true, true);
			
			XmlElement marketNode = rootNode.AppendChild(xmlDoc.CreateElement("daily_gold_buy")) as XmlElement;
			marketNode.SetAttribute("market", GoldBuyStep.GetMarket());
			marketNode.SetAttribute("product_id", product_id);
			
			return xmlDoc;
		}
		
		public static void ProcessOutput_Step1(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "daily_gold_buy_step1_output");
			
			string result = rootNode["result"].FirstChild.Value;
			string developerPayload = string.Empty;
			
			// The payload is read only on success. On failure an empty string is passed on and the
			// handler receives false.
			if (result == "success") {
				developerPayload = rootNode["daily_gold_buy"].Attributes["developer_payload"].Value;
			}
			
			HtPurchase_daily_gold_buy.Handle_daily_gold_buy_step1(result == "success", developerPayload);
			
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyGoldBuyStep1Output, outputDoc);
		}
		
		
		///////////////////////////////////////////////////////////////////////////////////////////////////
		// Step2
		
		public static XmlDocument MakeInput_Step2(string signature, string originalJson)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "daily_gold_buy_step2_input", true, true);
			
			XmlElement marketNode = rootNode.AppendChild(xmlDoc.CreateElement("daily_gold_buy")) as XmlElement;
			marketNode.SetAttribute("market", GoldBuyStep.GetMarket());
			
			XmlElement signaturetNode = marketNode.AppendChild(xmlDoc.CreateElement("signature")) as XmlElement;
			signaturetNode.AppendChild(xmlDoc.CreateTextNode(signature));
			
			// The receipt is added as a text node, so the XML writer escapes any quotes or angle
			// brackets inside the JSON.
			XmlElement receiptNode = marketNode.AppendChild(xmlDoc.CreateElement("receipt")) as XmlElement;
			receiptNode.AppendChild(xmlDoc.CreateTextNode(originalJson));
			
			return xmlDoc;
		}
		
		public static void ProcessOutput_Step2(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "daily_gold_buy_step2_output");
			
			string result = rootNode["result"].FirstChild.Value;
			// Both branches are empty. Every result string, failures included, goes unchanged to
			// the step2 handler.
			if (result == "success") {
				// 성공이면 지정된 금화가 계정으로 들어간 것. purchase 하는쪽으로 처리해 줌.
			}
			else if (result == "reduplication_receipt") {
				// 이미 받은 request. 이런경우는 발생하지 않겠지만 그 상황도 purchase 하는쪽으로 처리해 줌.
			}
			
			HtPurchase_daily_gold_buy.Handle_daily_gold_buy_step2(result);
			
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyGoldBuyStep2Output, outputDoc);
		}
		
		
		//////////////////////////////////////////////////////////////////////////////////////////////////
		// Step3
		
		static private string _step3PID = null;
		public static XmlDocument MakeInput_Step3(string developer_payload, string pid)
		{
			// Kept so ProcessOutput_Step3 can report the payment for this pid on success.
			_step3PID = pid;

			GoogleProductTemplate skuInfo = HtPurchase.GetProductInfoByPID(pid);
			Util.Assert(skuInfo != null);
			
			string currencyCode = skuInfo.priceCurrencyCode;
			string priceAmountMicros = skuInfo.priceAmountMicros;
			// The price comes in millionths of the currency unit, e.g. "1990000" gives 1990000 and
			// then a price of 1.99. A non-numeric string makes Convert.ToInt64 throw.
			Int64 amountLong = System.Convert.ToInt64(priceAmountMicros);
			double price = (amountLong / 1000000.0);
			
			XmlDocument xmlDoc = new XmlDocument();
			
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "daily_gold_buy_step3_input", true, true);
			
			XmlElement marketNode = rootNode.AppendChild(xmlDoc.CreateElement("daily_gold_buy")) as XmlElement;
			marketNode.SetAttribute("developer_payload", developer_payload);
			marketNode.SetAttribute("market", GoldBuyStep.GetMarket());
			marketNode.SetAttribute("currency", currencyCode);
			// Formatted with the invariant culture so the decimal separator is always a dot.
			marketNode.SetAttribute("price", price.ToString(System.Globalization.CultureInfo.InvariantCulture));
			
			return xmlDoc;
		}
		
		public static void ProcessOutput_Step3(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "daily_gold_buy_step3_output");
			
			string result = rootNode["result"].FirstChild.Value;
			if (result == "success") {
				// Uses the pid from the last MakeInput_Step3 call. It is still null if that call
				// was never made.
				Util.IGAW_sendPayment(_step3PID);
				XmlNode dailyGoldNode = rootNode.SelectSingleNode("daily_gold_buy/daily_gold");
				SetGoldSupplyContractData(dailyGoldNode);

				// 메세지 요소 있을경우.
				XmlNodeList messages = rootNode.SelectNodes("daily_gold_buy/messages");
				
				// 영수증 체크 중이 아닐경우 메세지 표시.
				// 영수증 체크 결과는 웹에서 확인가능.
				if (!(PurchaseCheckProcessor._isPurchaseChecking))
				{
					// During a purchase check only the messages are skipped; the contract data
					// above is still updated.
					MessageList.RecieveMessageList(messages);
				}
			}
			
			HtPurchase_daily_gold_buy.Handle_daily_gold_buy_step3(result == "success");
			
			// The step3 handler runs even during a purchase check; only the game event is held
			// back.
			if (!(PurchaseCheckProcessor._isPurchaseChecking))
			{			
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyGoldBuyStep3Output, outputDoc);
			}
		}

		public static void SetGoldSupplyContractData(XmlNode dailyGoldNode)
		{
			// An empty start_date or end_date keeps the value already stored. Any other value must
			// parse as Int32.
			if(dailyGoldNode.Attributes["start_date"].Value != string.Empty)
				GameData._goldSupplyContractData.StarTime = System.Convert.ToInt32(dailyGoldNode.Attributes["start_date"].Value);

			if(dailyGoldNode.Attributes["end_date"].Value != string.Empty)
				GameData._goldSupplyContractData.EndTime = System.Convert.ToInt32(dailyGoldNode.Attributes["end_date"].Value);					

			// Only the exact string "1" counts as true; "0", "true" or an empty value all give
			// false.
			GameData._goldSupplyContractData.IsContract = dailyGoldNode.Attributes["contract"].Value == "1" ? true : false;
			GameData._goldSupplyContractData.IsTodayAcquire = dailyGoldNode.Attributes["today_acquired"].Value == "1" ? true : false;
		}
	}	
}
