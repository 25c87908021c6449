/*
 * Requests the team of one friend, identified by nid, and hands the reply on. MakeInput nests
 * friend/@nid inside a friend_team element under the input header. Unlike most handlers here,
 * ProcessOutput passes only the friend_team node to the FriendTeamOutput event, not the whole
 * document, so handlers read that element directly.
 */
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class FriendTeam
    {
        static Dictionary<string, int> _outputMap;

        public static XmlDocument MakeInput( string friendNid)
        {
            XmlDocument doc = new XmlDocument();

            XmlNode inputHeader = Common.WriteInputHeader(doc, "friend_team_input", true, true);
            XmlElement friendTeam = inputHeader.AppendChild(doc.CreateElement("friend_team")) as XmlElement;
            XmlElement friendElem = friendTeam.AppendChild(doc.CreateElement("friend")) as XmlElement;
            friendElem.SetAttribute("nid", friendNid);

            return doc;
        }

        /// <summary>
        /// 출력 xml 을 처리
        /// </summary>
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "friend_team_output");

            // Reading FirstChild.Value requires the result element to have a child node.
            string result = docElem["result"].FirstChild.Value;

            if (result == "success")
            {
                XmlNode friendTeamNode = docElem["friend_team"];
                // A success reply must carry a friend_team element; the assert catches a reply
                // that lacks one before the event would be raised with null.
                Util.Assert(friendTeamNode != null);

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.FriendTeamOutput, friendTeamNode);
            }
            else
            {
                string msg = string.Empty;
                switch (result)
                {
                    case "invalid":
                        msg = "invalid : 비정상 입력값";
                        break;
                    case "token_failed":
                        msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;
                    case "database error":
                        msg = "database error = 데이터베이스 관련 에러";
                        break;
                    // Unlisted codes are reported with the raw code appended.
                    default:
                        msg = "Unkonwn Result Code. " + result;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }
    }
}
