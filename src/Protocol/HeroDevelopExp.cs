/*
 * Builds a hero_develop_exp request for one stat of a hero, with a count, and applies the reply.
 * On success ProcessOutput updates the hero from the hero element, then the user info from the
 * user element, and then raises HeroDevelopExpOutput.
 */
using System.Xml;

namespace Protocol
{
    public class HeroDevelopExp
    {
        /// <summary>
        /// 입력 xml 생성
        /// </summary>
        public static XmlDocument MakeInput(uint heroUid, string stat, int count)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode inputHeader = Common.WriteInputHeader(doc, "hero_develop_exp_input", true, true);

            XmlElement heroElem = inputHeader.AppendChild(doc.CreateElement("hero")) as XmlElement;
            heroElem.SetAttribute("id", heroUid.ToString());
            heroElem.SetAttribute("stat", stat);
            // count is sent as its decimal text; for example, 3 becomes "3".
            heroElem.SetAttribute("count", count.ToString());

            return doc;
        }

        /// <summary>
        /// 출력 xml 을 처리
        /// </summary>
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "hero_develop_exp_output");

            string result = docElem["result"].FirstChild.Value;

            if ( result == "success" )
            {
                // The hero and the user info are both updated before the event, so handlers read
                // the new values.
                Common.UpdateHeroData(docElem["hero"]);
                Common.UpdateUserInfo( docElem["user"] );
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeroDevelopExpOutput, outputDoc);
            }
            else
            {
            }
        }

    }
}
