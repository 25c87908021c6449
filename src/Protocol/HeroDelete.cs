/*
 * Dismisses one hero. MakeInput sends the hero id as hero_delete/@hero_id, and ProcessOutput
 * raises HeroDeleteOutput with the whole reply on success. A hero in the adv pvp team gets a
 * player-facing message, and if the current page is a ThessiaPage its PossibleBack is set to true.
 * All other failures go to the developer popup.
 */
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class HeroDelete
    {
        static Dictionary<string, int> _outputMap;

        #region 리시브 패킷 처리

        /// <summary>
        /// 입력 xml 생성
        /// </summary>
        public static XmlDocument MakeInput(string heroId)
        {
            XmlDocument doc = new XmlDocument();

            XmlNode inputHeader = Common.WriteInputHeader(doc, "hero_delete_input", true, true);

            XmlElement hero = inputHeader.AppendChild(doc.CreateElement("hero_delete")) as XmlElement;
            hero.SetAttribute("hero_id", heroId);
            return doc;
        }

        /// <summary>
        /// 출력 xml 을 처리
        /// </summary>
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "hero_delete_output");

            string result = docElem["result"].FirstChild.Value;

            if (result == "success")
            {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeroDeleteOutput, outputDoc);
            }
            else if (result == "belong_to_adv_pvp_team")
            {
                CommonUi._basicMsgBox.Activate(null, 347); // 해당 영웅이 타도전 팀이라 해고가 불가능합니다. 변경 이후 해고해주세요.

                // The cast yields null when another page type is showing, and in that case only
                // the message is shown.
                ThessiaPage thessiaPage = Pj1._gameMgr._stageMgr._curStage._curPage as ThessiaPage;
                if ( thessiaPage != null )
                {
                    // PossibleBack is set only on this refusal path; success and other failures
                    // leave it unchanged.
                    thessiaPage.PossibleBack = true;
                }
            }
            else
            {
                string msg = string.Empty;
                switch (result)
                {
                    case "invalid":
                        msg = "잘못된 user_hero_id 혹은 잘못된 user_item_id 등의 input 값 에러";
                        break;
                    case "database error":
                        msg = "db 에러";
                        break;
                    case "stock_full":
                        msg = "창고에 빈자리가 없음";
                        break;
                    case "belong_to_team":
                        msg = "팀에 속한 영웅은 해고 불가";
                        break;
                    default:
                        // Unlike most handlers here, the default message does not include the
                        // unrecognized code.
                        msg = "Unknown error";
                        break;
                }
                CommonUi.SetDevErrorPopup(msg);
            }
        }
        #endregion
    }
}
