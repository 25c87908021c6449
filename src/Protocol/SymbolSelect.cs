/*
 * Sends the chosen symbol index, then stores the index the server returns and moves the intro
 * stage to its next page. A success leads to the Username page when no session id is held yet, and
 * to Camp otherwise; other results show a developer error popup. Pages change through SendMessage
 * on the passed GameObject, so mgr needs a SetPage receiver.
 */
namespace Protocol
{
	using UnityEngine;
	using System;
	using System.Xml;

	public class SymbolSelect
	{		
		public static XmlDocument MakeInput(int selectedSymbolIdx)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "symbol_select_input", true, true);
					
			XmlElement symbolNode = rootNode.AppendChild(xmlDoc.CreateElement("symbol")) as XmlElement;
			symbolNode.AppendChild(xmlDoc.CreateTextNode(selectedSymbolIdx.ToString()));

			return xmlDoc;
		}
		
		public static void ProcessOutput(GameObject mgr, XmlDocument outputDoc)
		{
			string result = string.Empty;
			string errMessage = string.Empty;
			
			XmlNode rootNode = outputDoc.DocumentElement;
			// If the root is not a res element with the expected type, result stays empty. It then
			// falls to the unknown-failure branch and the error popup.
			if (rootNode != null && rootNode.Name == "res" && rootNode.Attributes.GetNamedItem("type").Value == "symbol_select_output")
			{
				XmlNode resultNode = rootNode["result"];
				Util.Assert(resultNode != null);
				result = resultNode.FirstChild.Value;
				
				XmlNode symbolNode = rootNode["symbol"];					
				if (symbolNode != null)
				{
					// The symbol is stored whenever the element is present, even when the result
					// is not success.
					GameData._userData._symbolIndex = Convert.ToInt32(symbolNode.FirstChild.Value);
				}
			}
			else
			{
				Util.Assert(false);
			}
				
			if (result == "success")
			{
				// -1 means no symbol has been chosen, so a success must have set a real index.
				Util.Assert(GameData._userData._symbolIndex != -1);
				errMessage = "success. SymbolIndex " + GameData._userData._symbolIndex.ToString();
			}
			else if (result == "fail")
			{
				errMessage = "fail. 알 수 없는 실패";
			}
			else if (result == "token_failed")
			{
				errMessage = "token_failed. 인증키 획득 실패";
			}
			else
			{
				errMessage = "알 수 없는 실패";
				Util.Assert(false);
			}

			if (result == "success")
			{
				if (GameData._userData._userSid.Length == 0)
				{
					mgr.SendMessage("SetPage", IntroStage.Page.Username);
				}
				else
				{
					mgr.SendMessage("SetPage", IntroStage.Page.Camp);
				}
			}
			else
			{
				CommonUi.SetDevErrorPopup(errMessage);
			}
		}
	}	
}
