/*
 * Buys food with gold or friend points and records the food purchase timer. MakeInput puts the
 * amount under a gold or friend_point attribute, chosen by isFpoint. On success, ProcessOutput
 * updates user info, then reads user/food_buy into GameData._cashData through SetFoodBuyTime, then
 * raises FoodBuyOutput.
 */
using System.Xml;

namespace Protocol {
	public class FoodBuy
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput( string foodType, string gold, bool isFpoint = false )
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "food_buy_input", true, true );
			
			XmlElement fb = hd.AppendChild( srcIntputDoc.CreateElement( "food_buy" ) ) as XmlElement;
			fb.SetAttribute( "type", foodType );
			// The amount arrives as a string and is written unchanged, so its formatting is the
			// caller's.
			fb.SetAttribute(  isFpoint ? "friend_point" : "gold", gold );
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "food_buy_output" );

			string code = root["result"].FirstChild.Value;
			
			if( code == "success" ) {
				Common.UpdateUserInfo( root["user"], false );
				SetFoodBuyTime(root.SelectSingleNode("user/food_buy"));
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.FoodBuyOutput, outputDoc );
			}
			else if( code == "time_mismatch" ) {
				// time_mismatch shows no popup; it only requests the server time again.
				ServerTimeInfo.Request();
			}
			else {
				string msg = string.Empty;
				switch( code ) {
					case "invalid":
						msg = "invalid : 기타잘못된 경우";
						break;
					case "token_failed":
						msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
						break;
					case "not_enough_gold":
						msg = "금화 부족";
						break;
					case "invalid_gold":
						msg = "잘못된 금화 액수";
						break;
					default:
						msg = "Unkonwn Result Code. " + code;
						break;
				}
				
				CommonUi.SetDevErrorPopup( msg );
			}
		}
		
		public static void SetFoodBuyTime(XmlNode foodBuyTimeNode)
		{
			// A missing food_buy node leaves the stored time and interval unchanged. When the node
			// is present, both attributes are required, with last_time read as a 64-bit value and
			// interval as a 32-bit value.
			if(foodBuyTimeNode != null)
			{
				GameData._cashData.FoodBuyLastTime =  System.Convert.ToInt64(foodBuyTimeNode.Attributes["last_time"].Value);
				GameData._cashData.FoodBuyInterval =  System.Convert.ToInt32(foodBuyTimeNode.Attributes["interval"].Value);
			}
		}
		
		#endregion
	}
}
