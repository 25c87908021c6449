/*
 * Buys more item stock slots for a gold amount, sent exactly as the string the caller passes. The
 * response must carry the type item_stock_output, without the buy suffix. On success the user info
 * and the equipment stock slot count are updated before StockBuyOutput is raised. Each known
 * failure code maps to a developer popup text, and an unknown code shows the raw result.
 */
namespace Protocol
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using System.Xml;
	
	public class StockBuy
	{
		static Dictionary<string, int> errorMap;

		public static XmlDocument MakeInput(string gold)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "item_stock_buy_input", true, true);
			
			XmlElement goldAddNode = rootNode.AppendChild(xmlDoc.CreateElement("item_stock_buy")) as XmlElement;
			goldAddNode.SetAttribute("gold", gold);
			return xmlDoc;				
		}

		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "item_stock_output");

			string result = rootNode["result"].FirstChild.Value;

			if (result == "success") {
				Common.UpdateUserInfo(rootNode["user"]);
				
				XmlNode itemStockNode = rootNode.SelectSingleNode("item_stock_buy/item_stock");			
				// slot_count replaces the stored count instead of adding to it. A non-numeric
				// value makes Convert.ToInt32 throw.
				GameData._itemData._eqItemStockSlotCount = Convert.ToInt32(itemStockNode.Attributes["slot_count"].Value);
								
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.StockBuyOutput, outputDoc);
			}
			else {
				string errMsg = string.Empty;
				
				switch (result) {
					case "invalid":				// 기타잘못된 경우
						errMsg = "invalid : 기타잘못된 경우";	break;
					case "token_failed":		// 인증실패, 로그인 화면으로 돌아갈 것
						errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";	break;
					case "not_enough_gold":		// 금화 부족
						errMsg = "금화 부족"; break;
					case "invalid_gold":		// 잘못된 금화 액수
						errMsg = "잘못된 금화 액수"; break;
					default:
						errMsg = "Unkonwn Result Code. " + result;		break;
				}
				
				CommonUi.SetDevErrorPopup(errMsg);
			}			
		}
	}
}
