/*
 * Builds a hero draw purchase request and routes the reply by result. MakeInput may add a tutorial
 * marker and advance the shared tutorial server step, then writes a heropic_buy element whose cost
 * attribute depends on the draw type. ProcessOutput raises ShopHeroPicOutput on success and sends
 * a fresh server time request on time_mismatch. Every other result shows a developer error popup.
 */
namespace Protocol
{
	using System.Xml;
	using System.Collections.Generic;
	
	public class ShopHeroPic
	{
		static Dictionary<string, int> _resultCodes = new Dictionary<string, int>()
		{
			{ "success",          		 0},
			{ "time_mismatch",          	 1},
			{ "token_failed",     		 2},
			{ "invalid_silver",     		 3},
			{ "invalid_gold",     		 4},
			{ "invalid",     		 5},
			{ "not_enough_silver",     		 6},
			{ "not_enough_gold",     		 7},
		};

		public static XmlDocument MakeInput(ShopHeroPicPage.PicType buyType, int cost)
		{
			// 튜토리얼
			XmlDocument reqDoc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(reqDoc, "heropic2_buy_input", true, true);
			
			// While the tutorial step is at or before HERO_PIC_START_1, the step is moved one past
			// it here. A later call therefore adds no tutorial element unless the step is set
			// back.
			if (Pj1._tutorialMgr != null &&
				TutorialGlobalData._outGame_Tutorial_Server_Step <= (int)TutorialDefine.Outgame.HERO_PIC_START_1  )
			{
				//튜토리얼에서 작업
				TutorialGlobalData._outGame_Tutorial_Server_Step = (int)TutorialDefine.Outgame.HERO_PIC_START_1 + 1;
				
				//튜토리얼에서 영웅 획득으로 갱신			
				XmlElement _tutorial = reqDoc.CreateElement("tutorial");
				_tutorial.InnerText = "1";		
				
				XmlElement _elem1 = root.AppendChild(_tutorial) as XmlElement;	
			}
			
			XmlElement _elem = root.AppendChild(reqDoc.CreateElement("heropic_buy")) as XmlElement;

			_elem.SetAttribute("type", ((int)buyType).ToString());
			
			// Normal sends the cost as silver and High sends it as gold; any other PicType value
			// gets the type attribute but no cost attribute.
			if(buyType == ShopHeroPicPage.PicType.Normal)
				_elem.SetAttribute("silver", cost.ToString());
			else
			if(buyType == ShopHeroPicPage.PicType.High)
				_elem.SetAttribute("gold", cost.ToString());
			
			return reqDoc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			// result ------
			XmlNode meta = outputDoc.DocumentElement;
			Util.Assert(meta.Attributes.GetNamedItem("type").Value == "heropic2_buy_output", string.Empty);
			
			string result = meta["result"].FirstChild.Value;
			
			switch (result)
			{
				case "success":
					Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ShopHeroPicOutput, outputDoc);
					break;
					
				case "time_mismatch":
					// No popup is shown here, and this code does not retry the purchase; only the
					// time request is sent.
					ServerTimeInfo.Request();
					break;
					
				case "token_failed":
					CommonUi.SetDevErrorPopup("인증 실패, 로그인 화면으로 돌아갈것");
					break;
				
				case "invalid_silver":
					CommonUi.SetDevErrorPopup("잘못된 은화 액수");
					break;
					
				case "invalid_gold":
					CommonUi.SetDevErrorPopup("잘못된 금화 액수");
					break;
				
				case "invalid":
					CommonUi.SetDevErrorPopup("기타 잘못된 경우");
					break;
					
				case "not_enough_silver":
					CommonUi.SetDevErrorPopup("실버 부족");
					break;
					
				case "not_enough_gold":
					CommonUi.SetDevErrorPopup("골드 부족");
					break;	
				
				default:
					CommonUi.SetDevErrorPopup("Unkown : " + result);
					break;
			}
		}
	}
}
