/*
 * Requests the friend recommendation list. MakeInput builds a request that has only the input
 * header. ProcessOutput checks the reply type; on success it forwards the whole document as a game
 * event, and on any other result it shows a developer error popup naming the result code.
 */
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class FriendRecommendList
    {
        static Dictionary<string, int> _outputMap;

        public static XmlDocument MakeInput()
        {
            XmlDocument doc = new XmlDocument();

            // No body follows the header, so the header node that is returned is not kept.
            Common.WriteInputHeader(doc, "friend_recommend_list_input", true, true);

            return doc;
        }


        /// <summary>
        /// 출력 xml 을 처리
        /// </summary>
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "friend_recommend_list_output");

            // The result code is the text of the result element's first child, so a missing or
            // empty result element throws here.
            string result = docElem["result"].FirstChild.Value;

            if (result == "success")
            {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.FriendRecommendListOutput, outputDoc);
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
                    default:
                        msg = "Unkonwn Result Code. " + result;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }
    }
}
