/*
 * Sends a friend request to one user and handles the reply. MakeInput places the target's nid as
 * an attribute of friend_request/friend under the input header. ProcessOutput sorts replies into
 * three kinds: success raises a game event with the whole document, four expected refusals show a
 * player-facing message box chosen by id, and anything else goes to the developer error popup.
 */
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class FriendRequest
    {
        static Dictionary<string, int> _outputMap;

        public static XmlDocument MakeInput(string nid)
        {
            XmlDocument doc = new XmlDocument();

            XmlNode inputHeader = Common.WriteInputHeader(doc, "friend_request_input", true, true);

            XmlElement friendRequestInputElem = inputHeader.AppendChild(doc.CreateElement("friend_request")) as XmlElement;
            XmlElement friendElem = friendRequestInputElem.AppendChild(doc.CreateElement("friend")) as XmlElement;
            // The nid string is written as given, with no check on its content.
            friendElem.SetAttribute("nid", nid);

            return doc;
        }

        /// <summary>
        /// 출력 xml 을 처리
        /// </summary>
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "friend_request_output");

            string result = docElem["result"].FirstChild.Value;

            if (result == "success")
            {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.FriendRequestOutput, outputDoc);
            }
            else if (result == "already_request")
            {
                // Expected refusals use message box ids 22, 23, 24 and 31, each with a null first
                // argument. The player sees these as normal game messages rather than a developer
                // popup.
                CommonUi._basicMsgBox.Activate(null, 22);
            }
            else if (result == "already_friend")
            {
                CommonUi._basicMsgBox.Activate(null, 23);
            }
            else if (result == "not_enough_friend_slot")
            {
                CommonUi._basicMsgBox.Activate(null, 24);
            }
            else if (result == "not_enough_opponent_friend_slot")
            {
                CommonUi._basicMsgBox.Activate(null, 31);
            }
            else
            {
                string msg = string.Empty;
                // Only codes not handled above reach this switch. An unrecognized code is shown
                // with the raw code appended, for example "Unkonwn Result Code. foo".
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
                    case "invalid username":
                        msg = "invalid username = 존재하지 않는 유저 이름";
                        break;
                    default:
                        msg = "Unkonwn Result Code. " + result;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }
    }
}
