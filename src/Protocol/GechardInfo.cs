/*
 * Fetches the data for GameData._limitedSaleDataGechard. On success ProcessOutput hands the
 * gechard_info element to SetData before raising GechardInfoOutput, so event handlers read the
 * already-updated sale data. On failure a developer error popup names the code.
 */
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class GechardInfo
    {
        static Dictionary<string, int> _outputMap;

        public static XmlDocument MakeInput()
        {
            XmlDocument doc = new XmlDocument();
            // The header node is kept in a local variable, but nothing is appended to it; the
            // request has no body.
            XmlNode header = Common.WriteInputHeader(doc, "gechard_info_input", true, true);
            return doc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "gechard_info_output");

            string result = docElem["result"].FirstChild.Value;
            if (result == "success")
            {
                GameData._limitedSaleDataGechard.SetData(docElem["gechard_info"]);
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.GechardInfoOutput, outputDoc);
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
                    // This handler matches the code spelled database_error with an underscore,
                    // while the other handlers here match "database error" with a space.
                    case "database_error":
                        msg = "데이터 베이스 관련 에러";
                        break;
                    default:
                        msg = "Error : " + result;
                        break;
                }
                CommonUi.SetDevErrorPopup(msg);
            }
        }
    }
}
