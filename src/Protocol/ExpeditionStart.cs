/*
 * Starts an expedition with the current party and stores the server's starting state. MakeInput
 * reads the id, level and member list from GameData._expeditionData, so the party must be set
 * before it is called. ProcessOutput reuses ExpeditionInfo.SetExpeditionData on the
 * expedition_start element and keeps the whole response for map setup. Failures show a developer
 * error popup.
 */
using System.Xml;

namespace Protocol {
	public class ExpeditionStart
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput()
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "expedition_start_input", true, true );
			XmlElement es = hd.AppendChild( srcIntputDoc.CreateElement( "expedition_start" ) ) as XmlElement;
			es.SetAttribute("id", GameData._expeditionData.Id.ToString());
			es.SetAttribute("level", GameData._expeditionData.Level.ToString());
			
			XmlElement heroList = es.AppendChild( srcIntputDoc.CreateElement( "herolist" ) ) as XmlElement;
			// Writes one hero element per current member, in member index order, carrying only its
			// id.
			for(int i = 0; i < GameData._expeditionData.GetMembersCount(); ++i)
			{
				XmlElement hero = heroList.AppendChild( srcIntputDoc.CreateElement( "hero" ) ) as XmlElement;
				hero.SetAttribute("id", GameData._expeditionData.GetMember(i)._id.ToString());
			}
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "expedition_start_output" );

			string code = root["result"].FirstChild.Value;
			if( code == "success" )
			{
				XmlNode expeditionInfoNode = root["expedition_start"];
				// Parsing follows the same rules as expedition_info, so a response without a hero
				// list sets each member's hp to -1.
				ExpeditionInfo.SetExpeditionData(expeditionInfoNode);
				// The full response document is kept as _mapInitXmlData, not just the expedition
				// element.
				GameData._dungeonData._mapInitXmlData = outputDoc;
				
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.ExpeditionStartOutput, outputDoc );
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
