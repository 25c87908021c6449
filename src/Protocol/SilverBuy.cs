/*
 * Sends a silver_buy request and handles the reply. MakeInput writes the given type and gold
 * strings unchanged as attributes of one silver_buy element under the header node. ProcessOutput
 * checks the reply type. On success it raises SilverBuyOutput with the whole document; otherwise
 * it shows a developer error popup whose text depends on the result.
 */
namespace Protocol
{
	using System.Xml;
	using System.Collections.Generic;
	
	public class SilverBuy
	{
		static Dictionary<string, int> _resultCodes = new Dictionary<string, int>()
		{
			{ "success",          		 0},
			{ "invalid",          		 1},
			{ "token_failed",     		 2},
			{ "not_enough_gold",     	 3},
			{ "invalid_gold",     		 4},
		};

		public static XmlDocument MakeInput(string silverType, string gold)
		{
			XmlDocument reqDoc 	= new XmlDocument();
			XmlNode root 			= Common.WriteInputHeader(reqDoc, "silver_buy_input", true, true);
			
			XmlElement _elem 		= root.AppendChild(reqDoc.CreateElement("silver_buy")) as XmlElement;

			// Both values are strings chosen by the caller, and no number check or conversion
			// happens before they go into the request.
			_elem.SetAttribute("type", 	silverType);
			_elem.SetAttribute("gold", 	gold);
			
			return reqDoc;
		}
		
		// 성공 : <xml>
		//		   <meta type="silver_buy_output">
		//     			<seq>10000002227</seq>
		//     			<receive_time>2013-5-16-11-5-42</receive_time>
		//   		   </meta>
		//   		   <result>success</result>
		//		   </xml>
		// 실패 : <xml>
		//		   <meta type="silver_buy_output">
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
			Util.Assert(meta.Attributes.GetNamedItem("type").Value == "silver_buy_output", string.Empty);
			
			// Expects a result element with a text child; only the exact string "success" counts
			// as success.
			string result = meta["result"].FirstChild.Value;
			
			if(result == "success")
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.SilverBuyOutput, outputDoc);
			}
			else
			{
				string message = string.Empty;
				switch (result)
				{
				case "invalid":
					message = "invalid : 기타잘못된 경우";
					break;
					
				case "token_failed":
					message = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
					break;
					
				case "not_enough_gold":
					message = "금화 부족";
					break;
					
				case "invalid_gold":
					message = "잘못된 금화 액수";
					break;
					
				default:
					// Unlisted results, such as "time_mismatch", show as "Unkonwn Result Code.
					// time_mismatch".
					message = "Unkonwn Result Code. " + result;
					break;
				}
				
				CommonUi.SetDevErrorPopup(message);
			}
		}
	}
}
