/*
 * Requests basic information about one hero, identified by code, and reports the reply. MakeInput
 * puts the code on a hero element directly under the input header. ProcessOutput raises
 * HeroBasicInfoOutput with the whole document on success and stores nothing itself. The codes
 * invalid, token_failed and invalid_hero get their own developer messages, and any other code is
 * shown raw.
 */
using System.Collections.Generic;
using System.Xml;


namespace Protocol
{
    public class HeroBasicInfo
    {
        static Dictionary<string, int> _outputMap;

        public static XmlDocument MakeInput(string code)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode header = Common.WriteInputHeader(doc, "hero_basic_info_input", true, true);
            XmlElement heroElem = header.AppendChild(doc.CreateElement("hero")) as XmlElement;
            heroElem.SetAttribute("code", code);

            return doc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "hero_basic_info_output");

            // Reading the result throws if the result element has no child node.
            string result = docElem["result"].FirstChild.Value;
            if (result == "success")
            {
                // Handlers get the full reply document, so any data in it is parsed by them, not
                // here.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeroBasicInfoOutput, outputDoc);
            }
            else
            {
                string msg = string.Empty;
                switch (result)
                {
                    case "invalid":
                        msg = "invalid : 기타잘못된 경우";
                        break;
                    case "token_failed":
                        msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;
                    case "invalid_hero":
                        msg = "invalid_hero : 잘못된 hero를 요청";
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
