/*
 * Sends a hero_skin_equip request and handles the reply. MakeInput writes the hero id and skin
 * code as decimal text attributes of one hero_skin_equip element. ProcessOutput checks the reply
 * type, then either raises SkinEquipOutput with the whole document or shows a developer error
 * popup built from the result.
 */
namespace Protocol
{
	using System.Xml;
	using System.Collections.Generic;
	
	public class SkinEquip
	{
		static Dictionary<string, int> _resultCodes = new Dictionary<string, int>()
		{
			{ "success",          0},
			{ "invalid",          1},
			{ "token_failed",     2},
			{ "database error",   3},
		};

		public static XmlDocument MakeInput(uint heroId, int skinCode)
		{
			XmlDocument reqDoc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(reqDoc, "hero_skin_equip_input", true, true);
			
			XmlElement _elem = root.AppendChild(reqDoc.CreateElement("hero_skin_equip")) as XmlElement;
			// The uint id is written in decimal, so for example 4000000000 stays positive in the
			// request.
			_elem.SetAttribute("hero_id", heroId.ToString());
			_elem.SetAttribute("skin_code", skinCode.ToString());
			
			return reqDoc;
		}
		
		// Output Data
		// <xml>
		//   <meta type="hero_skin_equip_output">
		//     <seq>1</seq>
		//     <receive_time>2012-5-9-21-5-34</receive_time>
		//   </meta>
		//   <result>success</result>
		// </xml>
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			// result ------
			XmlNode meta = outputDoc.DocumentElement;
			Util.Assert(meta.Attributes.GetNamedItem("type").Value == "hero_skin_equip_output", string.Empty);
			
			string result = meta["result"].FirstChild.Value;
			
			if(result == "success")
			{
				// 결과
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.SkinEquipOutput, outputDoc);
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
						// Any result not matched above is shown with its raw text.
						message = "Unkonwn Result Code. " + result;
						break;
				}
				
				CommonUi.SetDevErrorPopup(message);
			}
		}
	}
}
