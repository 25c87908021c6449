/*
 * Fetches the daily dungeon title-screen data and stores it in static fields of DailyDungeonData.
 * The request is a bare header. The reply's dailydungeon_info attributes are parsed as integers,
 * and DailyDungeonInfoOutput is raised with no payload, so listeners read the stored fields.
 */
using System.Xml;

namespace Protocol
{
    //####################################
    // 용의 혈흔 탐색 타이틀 화면에 필요한 정보 요청
    //####################################
    public class DailyDungeonInfo
    {
        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            Protocol.Common.WriteInputHeader(inputDoc, "dailydungeon_info_input");

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_info_output", string.Empty);

            XmlNode dailyDungeonInfo = rootNode["dailydungeon_info"];
            // There is no result check: a missing element or attribute, or non-numeric text,
            // throws here. The week is stored one higher than received (2 becomes 3), and
            // DailyDungeonStart subtracts 1 again.
            DailyDungeonData._week = System.Convert.ToInt32(dailyDungeonInfo.Attributes.GetNamedItem("week").Value) + 1;
            DailyDungeonData._expired_date = System.Convert.ToInt32(dailyDungeonInfo.Attributes.GetNamedItem("expired_date").Value);
            DailyDungeonData._today_try_count = System.Convert.ToInt32(dailyDungeonInfo.Attributes.GetNamedItem("today_try_count").Value);
            DailyDungeonData._prize_cherry_type = System.Convert.ToInt32(dailyDungeonInfo.Attributes.GetNamedItem("prize_cherry_code").Value);

            Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonInfoOutput, null);
        }
    }
}
