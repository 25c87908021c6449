/*
 * Requests the prize for one expedition stage and handles the reply. MakeInput adds an
 * expedition_prize_acquire element whose stage attribute is the given number. On success,
 * ProcessOutput refreshes user info from the response's user node and then raises
 * ExpeditionPrizeAcquireOutput with the whole document. Other codes show a developer error popup.
 */
using System.Xml;

namespace Protocol {
	public class ExpeditionPrizeAcquire
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput( int stage )
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "expedition_prize_acquire_input", true, true );
			XmlElement ecp = hd.AppendChild( srcIntputDoc.CreateElement( "expedition_prize_acquire" ) ) as XmlElement;
			ecp.SetAttribute( "stage", stage.ToString() );
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "expedition_prize_acquire_output" );

			string code = root["result"].FirstChild.Value;
			if( code == "success" )
			{
				// User info is applied before the event so handlers see updated values; the false
				// argument is passed unchanged to Common.UpdateUserInfo.
				Common.UpdateUserInfo( root.SelectSingleNode("user"), false);
				
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.ExpeditionPrizeAcquireOutput, outputDoc );
			}
			else {
				string msg = string.Empty;
				switch( code ) {
					case "invalid":
						msg = "invalid : 비정상 입력값";
						break;
					case "token_failed":
						msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
						break;
					case "database error":
						msg = "database error = 데이터베이스 관련 에러";
						break;
					default:
						msg = "Unkonwn Result Code. " + code;
						break;
				}
				
				CommonUi.SetDevErrorPopup( msg );
			}
		}
		#endregion
	}
}
