/*
 * Sends a hero_skin_unequip request carrying only a hero id and handles the reply. MakeInput
 * writes that id as decimal text on one hero_skin_unequip element. ProcessOutput checks the reply
 * type, then either raises SkinUnEquipOutput with the whole document or shows a developer error
 * popup.
 */
namespace Protocol
{
	using System.Xml;
	using System.Collections.Generic;
	
	public class SkinUnEquip
	{
		static Dictionary<string, int> _resultCodes = new Dictionary<string, int>()
		{
			{ "success",          0},
			{ "invalid",          1},
			{ "token_failed",     2},
			{ "database error",   3},
		};

		public static XmlDocument MakeInput(uint heroId)
		{
			XmlDocument reqDoc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(reqDoc, "hero_skin_unequip_input", true, true);
			
			XmlElement _elem = root.AppendChild(reqDoc.CreateElement("hero_skin_unequip")) as XmlElement;
			_elem.SetAttribute("hero_id", heroId.ToString());
			
			return reqDoc;
		}
		
		// Output Data
		// <xml>
		//   <meta type="hero_skin_unequip_output">
		//     <seq>1</seq>
		//     <receive_time>2012-5-9-21-5-34</receive_time>
		//   </meta>
		//   <result>success</result>
		// </xml>
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			// result ------
			XmlNode meta = outputDoc.DocumentElement;
			Util.Assert(meta.Attributes.GetNamedItem("type").Value == "hero_skin_unequip_output", string.Empty);
			
			// Expects a result element with a text child; only "success" raises the event.
			string result = meta["result"].FirstChild.Value;
			
			if(result == "success")
			{
				// 결과
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.SkinUnEquipOutput, outputDoc);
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
						message = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
						break;
						
					case "database error":
						message = "database error = 데이터베이스 관련 에러";
						break;
						
					default:
						// Result strings outside the three listed errors fall through to this
						// message, with the raw text appended.
						message = "Unkonwn Result Code. " + result;
						break;
				}
				
				CommonUi.SetDevErrorPopup(message);
			}
		}
	}
}
