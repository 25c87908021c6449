/*
 * Builds the request that develops one stat of a hero, identified by both its uid (sent as id) and
 * its code. Building the request also has side effects: it may advance the out-game tutorial step,
 * and it records progress on a daily quest.
 */
using System.Xml;

namespace Protocol
{
    public class HeroDevelop
    {
        #region 리시브 패킷 처리

        /// <summary>
        /// 입력 xml 생성
        /// </summary>
        public static XmlDocument MakeInput(uint heroUid, uint heroId, string stat)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode inputHeader = Common.WriteInputHeader(doc, "hero_develop_input", true, true);

            // This runs only while the server tutorial step is 6 or below. The step jumps to 7
            // locally, and a tutorial element with text 1 is added before the hero element.
            if ( Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step <= 6 )
            {
                TutorialGlobalData._outGame_Tutorial_Server_Step = 7;

                XmlElement tutorialElem = doc.CreateElement( "tutorial" );
                tutorialElem.InnerText = "1";
                XmlElement tutorial = inputHeader.AppendChild(tutorialElem) as XmlElement;
            }

            XmlElement heroElem = inputHeader.AppendChild(doc.CreateElement("hero")) as XmlElement;
            heroElem.SetAttribute("id", heroUid.ToString());
            heroElem.SetAttribute("code", heroId.ToString());
            heroElem.SetAttribute("stat", stat);

            // The quest progress counts when the request is built, before any reply arrives.
            Pj1._dailyQuestMgr.SuccessQuest(MasterDataTable.HeroDailyQuestCondition.WildernessReinforceCount);

            return doc;
        }

        #endregion
    }


}
