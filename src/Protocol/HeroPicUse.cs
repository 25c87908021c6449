/*
 * Uses a hero pic to summon a hero through the heropic2_use request. MakeInput sends the pic id
 * and, early in the tutorial, advances the local tutorial step and flags the request. On success
 * ProcessOutput updates the hero from the reply's hero element before raising HeroPicUseOutput. On
 * failure it shows the developer popup and still raises the same event with the whole document, so
 * handlers must read the result element to tell the two cases apart.
 */
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class HeroPicUse
    {
        static Dictionary<string, int> _outputMap;

        public static XmlDocument MakeInput( string heroPicId )
        {
            XmlDocument doc = new XmlDocument();

            XmlNode inputHeader = Common.WriteInputHeader(doc, "heropic2_use_input", true, true);

            // This runs only while the server tutorial step is 1 or below. The step moves to 2
            // locally, before any reply, and a tutorial element with text 1 is placed before
            // heropic_use.
            if (Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step <= 1)
            {
                TutorialGlobalData._outGame_Tutorial_Server_Step = 2;

                XmlElement tutorialElem = doc.CreateElement("tutorial");
                tutorialElem.InnerText = "1";
                XmlElement tutorial = inputHeader.AppendChild(tutorialElem) as XmlElement;
            }

            XmlElement heroPicUse = inputHeader.AppendChild(doc.CreateElement("heropic_use")) as XmlElement;
            // The element is named heropic_use even though the request type is heropic2_use_input.
            heroPicUse.SetAttribute("pic_id", heroPicId );

            return doc;
        }

        /// <summary>
        /// 출력 xml 을 처리
        /// </summary>
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "heropic2_use_output");

            string result = docElem["result"].FirstChild.Value;
            if (result == "success")
            {
                XmlNode heroDataNode = docElem["hero"];
                
                // The hero node is passed without a check; UpdateHeroData receives null if the
                // reply has no hero element.
                Common.UpdateHeroData(heroDataNode);
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeroPicUseOutput, outputDoc);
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
                    case "database error":
                        msg = "데이터베이스 관련 에러";
                        break;
                    case "invalid_pic_id":
                        msg = "잘못된 pic_id 를 요청한경우  (pic_id 가 존재 하지 않는 경우, 이미 소환된 영웅의 소환 요청 등)";
                        break;
                    default:
                        msg = "Unkonwn Result Code. " + result;
                        break;
                }
                CommonUi.SetDevErrorPopup(msg);
                // Fired for a failed result too, so the summon popup can turn the camp top UI
                // clicks back on.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeroPicUseOutput, outputDoc);
            }
        }
    }
}
