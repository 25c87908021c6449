/*
 * Sends a purchase request made of a type and a gold amount, and handles the reply. MakeInput
 * appends one scoch_stone_buy element, with both values as attributes, under the node returned by
 * the header writer. ProcessOutput checks the reply type. On success it passes the reply's user
 * element to Common.UpdateUserInfo before raising ScochStoneBuyOutput; any other result becomes a
 * message for the developer error popup.
 */
namespace Protocol
{
	using System.Xml;
	using System.Collections.Generic;
	
	public class ScochStoneBuy
	{
		static Dictionary<string, int> _resultCodes = new Dictionary<string, int>()
		{
			{ "success",          		 0},
			{ "invalid",          		 1},
			{ "token_failed",     		 2},
			{ "not_enough_gold",		 3},
			{ "invalid_gold",     		 4},
		};
		
		public static XmlDocument MakeInput(string type, string gold)
		{
			XmlDocument reqDoc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(reqDoc, "scoch_stone_buy_input", true, true);
			
			XmlElement _elem = root.AppendChild(reqDoc.CreateElement("scoch_stone_buy")) as XmlElement;

			// Both arguments are already strings and are written as given, with no check on their
			// content.
			_elem.SetAttribute("type", type.ToString());
			_elem.SetAttribute("gold", gold.ToString());
			
			return reqDoc;
		}
		
		// 성공 : <xml>
		//		   <meta type="scoch_stone_buy_output">
		//     			<seq>10000002227</seq>
		//     			<receive_time>2013-5-16-11-5-42</receive_time>
		//   		   </meta>
		//   		   <result>success</result>
		//		   </xml>
		// 실패 : <xml>
		//		   <meta type="scoch_stone_buy_output">
		//     			<seq>10000002236</seq>
		//     			<receive_time>2013-5-17-8-29-32</receive_time>
		//   		   </meta>
		//   		   <result>not_enough_gold</result>
		//		  </xml>
		// not_enough_gold : 금화 부족
		// invalid : 기타 잘못 된 경우
		// token_failed : 인증 실패
		// invalid_gold : 잘못된 금화
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			// result ------
			XmlNode meta = outputDoc.DocumentElement;
			Util.Assert(meta.Attributes.GetNamedItem("type").Value == "scoch_stone_buy_output", string.Empty);
			
			string result = meta["result"].FirstChild.Value;
			
			if(result == "success")
			{
				// This runs before the event, so handlers of ScochStoneBuyOutput run after the
				// user update.
				Common.UpdateUserInfo(meta["user"], false);
				
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ScochStoneBuyOutput, outputDoc);
			}
			else
			{
				string message = string.Empty;
				switch (result)
				{
				case "invalid":
					message = "invalid : 비정상 입력값";
					break;
					
				case "token_failed":
					message = "token_failed : 인증 실패";
					break;
					
				case "not_enough_gold":
					message = "금화 부족";
					break;
					
				case "invalid_gold":
					message = "잘못된 금화";
					break;
					
				default:
					// Results outside the four listed cases land here, with the raw result text
					// appended.
					message = "Unkonwn Result Code. " + result;
					break;
				}
				
				CommonUi.SetDevErrorPopup(message);
			}
		}
	}
}
