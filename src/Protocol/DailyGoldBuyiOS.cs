/*
 * Builds the request that buys daily gold with an Apple receipt, and handles the server's reply.
 * MakeInput writes a daily_gold_buy element with product, currency and price attributes, and puts
 * the receipt in a child text node. ProcessOutput checks the reply type. On success it applies the
 * daily_gold contract data and the messages; otherwise it shows a popup with the reply type and
 * result.
 */
using System.Xml;

// using Pj;

namespace Protocol
{
    //아이폰 골드 결제 시스템
	public class DailyGoldBuyiOS
	{
        public DailyGoldBuyiOS() {}
		
		public static XmlDocument MakeInput(string product_id, string currencyCode, string price, string receipt)
		{
			XmlDocument doc = new XmlDocument();
			
			XmlNode node = Common.WriteInputHeader(doc, "daily_gold_buy_for_apple_input", true, true);
			XmlElement dailyGoldBuyNode = node.AppendChild(doc.CreateElement("daily_gold_buy")) as XmlElement;
			
			dailyGoldBuyNode.SetAttribute("product_id", product_id);
			dailyGoldBuyNode.SetAttribute("currency", currencyCode);
			dailyGoldBuyNode.SetAttribute("price", price);
			
			XmlElement receiptEle = dailyGoldBuyNode.AppendChild(doc.CreateElement("receipt")) as XmlElement;
			receiptEle.AppendChild(doc.CreateTextNode(receipt));
			
			return doc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{			
			XmlNode nodePrt = outputDoc.DocumentElement as XmlNode;		
			Util.Assert(nodePrt.Attributes.GetNamedItem("type").Value == "daily_gold_buy_for_apple_output", string.Empty);
			
			// The reply must hold a result element whose first child is a text node, because its
			// value picks the branch below.
			string result = nodePrt["result"].FirstChild.Value;			
						
			if(result == "success")
			{
				XmlNode cntNode = nodePrt.SelectSingleNode("daily_gold_buy/daily_gold");
				DailyGoldBuyStep.SetGoldSupplyContractData(cntNode);
			
				XmlNodeList messagesNodes = nodePrt.SelectNodes("daily_gold_buy/messages");			
				MessageList.RecieveMessageList(messagesNodes);
			}
			else	//디버그 일때만 결제 실패시 팝업 출력.
			{		
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", nodePrt.Attributes["type"].Value, result));
			}
			
			// This runs after either branch, so the purchase flow gets the raw result string for
			// both success and failure.
			HtPurchaseIOS.ProductPayment(result);
		}
	}
	
}
