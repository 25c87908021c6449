/*
 * Drives a loser pack purchase made of three requests, and passes each server reply to
 * HtPurchase_loser_pack_buy and to the game manager as a game event. Step1 sends the market and
 * product id and gets back a developer payload. Step2 sends the store signature and the original
 * receipt JSON. Step3 sends the payload with the currency and price taken from the product info.
 * On success it counts the purchase and turns the reply's messages into MessageNormal entries. The
 * pid passed to MakeInput_Step3 is kept in a static field so that ProcessOutput_Step3 can report
 * the payment.
 */
using System.Xml;

namespace Protocol
{
	//패배자팩 구입
	public class LoserPackBuyStep
	{
		public LoserPackBuyStep(){}

		/// <summary>
		/// Written by MakeInput_Step3 and read by ProcessOutput_Step3. It holds only the latest
		/// pid, so a second MakeInput_Step3 made before the first reply arrives replaces the value
		/// that reply will report.
		/// </summary>
		static string _step3PID = null;

		public static XmlDocument MakeInput_Step1(string product_id)
		{
			XmlDocument doc = new XmlDocument();
			
			XmlNode node = Common.WriteInputHeader(doc, "loser_pack_buy_step1_input", true, true);
			XmlElement buyElement = node.AppendChild(doc.CreateElement("loser_pack_buy")) as XmlElement;
			
			buyElement.SetAttribute("market", GoldBuyStep.GetMarket());
			buyElement.SetAttribute("product_id", product_id);
			
			return doc;
		}
		
		public static void ProcessOutput_Step1(XmlDocument outputDoc)
		{
			XmlNode nodePrt = outputDoc.DocumentElement as XmlNode;		
			Util.Assert(nodePrt.Attributes.GetNamedItem("type").Value == "loser_pack_buy_step1_output", string.Empty);
			
			string result = nodePrt["result"].FirstChild.Value;			
			
			string developerPayload = string.Empty;
			// On failure the payload stays the empty string, and the handler receives it together
			// with a false flag.
			if(result == "success")
			{
				developerPayload = nodePrt["loser_pack_buy"].Attributes["developer_payload"].Value;
			}
			
			HtPurchase_loser_pack_buy.Handle_loser_pack_buy_step1((result == "success"), developerPayload);
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.LoserPackBuyStep1Output, outputDoc);
		}
		
		public static XmlDocument MakeInput_Step2(string signature, string originalJson)
		{
			XmlDocument doc = new XmlDocument();
			
			XmlNode node = Common.WriteInputHeader(doc, "loser_pack_buy_step2_input", true, true);
			XmlElement buyElement = node.AppendChild(doc.CreateElement("loser_pack_buy")) as XmlElement;
	
			buyElement.SetAttribute("market", GoldBuyStep.GetMarket());
			
			XmlElement signEle = buyElement.AppendChild(doc.CreateElement("signature")) as XmlElement;
			signEle.AppendChild(doc.CreateTextNode(signature));
			
			XmlElement receiptEle = buyElement.AppendChild(doc.CreateElement("receipt")) as XmlElement;
			receiptEle.AppendChild(doc.CreateTextNode(originalJson));
			
			return doc;
		}
		
		public static void ProcessOutput_Step2(XmlDocument outputDoc)
		{
			XmlNode nodePrt = outputDoc.DocumentElement as XmlNode;		
			Util.Assert(nodePrt.Attributes.GetNamedItem("type").Value == "loser_pack_buy_step2_output", string.Empty);
			
			string result = nodePrt["result"].FirstChild.Value;											
			if(result == "success")
			{				
			}
			else if(result == "reduplication_receipt")
			{
                //	ok
			}

			// Every result string reaches the handler unchanged, including success and
			// reduplication_receipt; the branches above do not alter it.
			HtPurchase_loser_pack_buy.Handle_loser_pack_buy_step2(result);
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.LoserPackBuyStep2Output, outputDoc);
		}
		
		public static XmlDocument MakeInput_Step3(string developer_payload, string pid)
		{
			_step3PID = pid;
			
			// The price comes from the store's product info, not from the server. The assert
			// requires HtPurchase to know this pid.
			GoogleProductTemplate protdInfo = HtPurchase.GetProductInfoByPID(pid);		
			Util.Assert(protdInfo != null, string.Empty);
						
			string currency = protdInfo.priceCurrencyCode;
			string micros = protdInfo.priceAmountMicros;
			long lmicros = System.Convert.ToInt64(micros);
			
			// priceAmountMicros counts millionths of the currency unit: "1190000" gives 1.19, and
			// "11930000000" gives 11930.
			double market_price = (lmicros / 1000000.0); //float로 계산 하면 세자리만 표현됨.(1193만원이 1.19e+07로 표현됨.
			
			XmlDocument doc = new XmlDocument();
			
			XmlNode node = Common.WriteInputHeader(doc, "loser_pack_buy_step3_input", true, true);
			XmlElement buyElement = node.AppendChild(doc.CreateElement("loser_pack_buy")) as XmlElement;

			buyElement.SetAttribute("developer_payload", developer_payload);
			buyElement.SetAttribute("market", GoldBuyStep.GetMarket());
			buyElement.SetAttribute("currency", currency);
			// ToString uses the invariant culture, so the decimal separator is always a dot.
			buyElement.SetAttribute("price", market_price.ToString(System.Globalization.CultureInfo.InvariantCulture));
			
			return doc;
		}
		
		public static void ProcessOutput_Step3(XmlDocument outputDoc)
		{
			XmlNode nodePrt = outputDoc.DocumentElement as XmlNode;		
			Util.Assert(nodePrt.Attributes.GetNamedItem("type").Value == "loser_pack_buy_step3_output", string.Empty);
			
			string result = nodePrt["result"].FirstChild.Value;											
			
			if(result == "success")
			{
				// The counter and the payment report run even while a purchase check is active;
				// only storing the messages and raising the game event are skipped then.
				++GameData._userData._loser_pack_purchase_count;
				Util.IGAW_sendPayment(_step3PID);
				
				XmlNodeList messages = nodePrt.SelectNodes("loser_pack_buy/messages/message");
				foreach(XmlNode item in messages)
				{
					MessageNormal msg = new MessageNormal();
					msg.Type = MsgType.Normal;
					// Each message needs numeric id and expired_date attributes and a title with
					// code, param1 and param2 attributes. Convert.ToInt32 throws on text that is
					// not a number, and an attribute that is missing throws on .Value.
					msg.Id = System.Convert.ToInt32(item.Attributes["id"].Value);
					msg.Date = System.Convert.ToInt32(item.Attributes["expired_date"].Value);
					
					XmlNode titleNode = item["title"];
					msg.Title = new MsgTitle();
					msg.Title.Code = System.Convert.ToInt32(titleNode.Attributes["code"].Value);
					msg.Title.Param1 = titleNode.Attributes["param1"].Value;
					msg.Title.Param2 = titleNode.Attributes["param2"].Value;
					
					XmlNode prizeNode = item["prize"];
					msg.Prize = new CommonPrize(prizeNode);
					
					if(!PurchaseCheckProcessor._isPurchaseChecking)
					{
						GameData._messageData.Add(msg);
					}
				}
			}

			// The handler learns only whether the result was success, and it is called whether or
			// not a purchase check is running.
			HtPurchase_loser_pack_buy.Handle_loser_pack_buy_step3(result == "success");
			
			// During a purchase check the game event is held back, so the UI does not react to a
			// purchase that is being replayed by the check.
			if(!PurchaseCheckProcessor._isPurchaseChecking)
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.LoserPackBuyStep3Output, outputDoc);
			}
		}
		
	}
}
