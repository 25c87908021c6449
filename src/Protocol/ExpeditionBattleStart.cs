/*
 * Builds the request that starts an expedition battle for a stage with a given team, and handles
 * the reply. MakeInput writes the stage, the team's leader id and one hero element per deployed
 * hero with its id and grid position. ProcessOutput keeps no state of its own. On success it
 * raises ExpeditionBattleStartOutput with the whole reply; otherwise it shows a developer error
 * popup.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{	
	public class ExpeditionBattleStart
	{
		
		public static XmlDocument MakeInput( int stage,  TeamData.Team team ) 
		{
/*
		<expedition_battle_start_input>
			<expedition_battle_start stage=stage>  
				<team leader_hero_id="29999" >
					<hero id="29998"  x="1" y="2"/>	
					<hero id="29997"  x="2" y="2"/>
					<hero id="29996"  x="3" y="2"/>	
				</team>
			</expedition_battle_start>
		</expedition_battle_start_input>
*/
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader( doc, "expedition_battle_start_input", true, true );

			var entElem = root.AppendChild(doc.CreateElement("expedition_battle_start")) as XmlElement;
			entElem.SetAttribute("stage", stage.ToString());
			
			var teamElem = entElem.AppendChild(doc.CreateElement("team")) as XmlElement;
			teamElem.SetAttribute("leader_hero_id", team._leaderHeroId.ToString());
			
			//팀의 정보를 넣어준다.
			for(int i= 0 ; i < team._dpHeroList.Count ; i++)
			{
				var heroElem = teamElem.AppendChild( doc.CreateElement("hero") ) as XmlElement;
				heroElem.SetAttribute("id", team._dpHeroList[i]._id.ToString() );
				heroElem.SetAttribute("x", team._dpHeroList[i]._pos._x.ToString() );
				heroElem.SetAttribute("y", team._dpHeroList[i]._pos._y.ToString() );
			}			

			return doc;
		}	
	
		
		public static void ProcessOutput( XmlDocument outputDoc ) {
			
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "expedition_battle_start_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ExpeditionBattleStartOutput, outputDoc );
			}
			else
			{
				string errMsg = string.Empty;
				switch(result)
				{
				case "invalid" :	//부적합한 입력
					errMsg = "invalid : 비정상 입력값";
					break;
				case "token_failed" : //인증실패
					errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
					break;
				case "database error" : //데이터베이스 에러
					errMsg = "database error = 데이터베이스 관련 에러";
					break;
					
				// An unlisted code gets a generic message with the raw result text.
				default:
					errMsg = "Unkonwn Result Code. " + result;
					break;
				}
				
				CommonUi.SetDevErrorPopup( errMsg );
			}	
		}
		
	}
}
