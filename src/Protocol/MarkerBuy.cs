/*
 * Builds a marker purchase request whose price is looked up locally, then dispatches the response.
 * MakeInput reads the price and price type from the db_marker_price table, keyed by marker code
 * and period. ProcessOutput raises MarkerBuyOutput on success and otherwise maps the result code
 * to a developer error popup without raising an event.
 */
using System.Xml;
using UnityEngine;

namespace Protocol
{
	public class MarkerBuy
	{
		public static XmlDocument MakeInput(string markerCode, string period, bool immediatelyUse)
		{
			var key = TableData.MakeKey(markerCode, period, null);
			var price = TableData.GetStr("db_marker_price", key, "price");
			var priceType = TableData.GetStr("db_marker_price", key, "price_type");
			// The table stores the currency as a code that becomes the attribute name: "1" gives
			// gold and "2" gives silver, and any other value is used unchanged.
			if(priceType == "1")
				priceType = "gold";
			else if(priceType == "2")
				priceType = "silver";
				
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "marker_buy_input", true, true);

			var markerBuyNode = root.AppendChild(doc.CreateElement("marker_buy")) as XmlElement;
			markerBuyNode.SetAttribute("code", markerCode);
			markerBuyNode.SetAttribute("period", period);
			// The price text goes out as read from the table, for example gold="300".
			markerBuyNode.SetAttribute(priceType, price);
			// The flag is sent as "1" or "0".
			markerBuyNode.SetAttribute("immediately_use", immediatelyUse?"1":"0");
				
			return doc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "marker_buy_output", string.Empty);
			string resultCode = rootNode["result"].FirstChild.Value;
			if(resultCode == "success")
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MarkerBuyOutput, outputDoc);
			}
			else
			{
				string errMsg = string.Empty;
				switch(resultCode)
				{
				case "invalid":
					errMsg = "invalid : 기타잘못된 경우";
					break;
				case "token_failed":
					errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
					break;
				case "not_enough_gold":
					errMsg = "금화 부족";
					break;
				case "invalid_gold":
					errMsg = "잘못된 금화 액수";
					break;
				default:
					errMsg = "Unkonwn Result Code. " + resultCode;
					break;
				}
				CommonUi.SetDevErrorPopup(errMsg);
			}
		}
	}
}
