/*
 * Spends a hero picture through a heropic_consume request and applies the reply. MakeInput picks
 * the process from local data: if a hero with that code is already owned it asks for evolution,
 * and otherwise for recall. On success ProcessOutput expects exactly one picture stock entry and
 * one recalled hero. It refreshes that hero from its node and hands the whole reply to the
 * HeropicConsumeOutput event. Failures show a popup with the type and result code.
 */
using System.Xml;

namespace Protocol
{
    public class HeropicConsume
    {
        public static XmlDocument MakeInput(uint heroCode)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "heropic_consume_input", true, true);

            HeroData.Hero heroData = GameData._heroData.GetHeroDataFromCode(heroCode);
            XmlElement evoNode = resNode.AppendChild(inputDoc.CreateElement("heropic_consume")) as XmlElement;
            evoNode.SetAttribute("process", heroData != null ? "evolution" : "recall");

            XmlElement heropicNode = evoNode.AppendChild(inputDoc.CreateElement("heropic")) as XmlElement;
            heropicNode.SetAttribute("hero_code", heroCode.ToString());

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes.GetNamedItem("type").Value == "heropic_consume_output");

            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                XmlNodeList heropicList = resNode.SelectNodes("./heropic_stock/heropic");
                Util.Assert(heropicList.Count == 1);

                XmlNodeList heroRecallList = resNode.SelectNodes("./hero_recall/hero");
                Util.Assert(heroRecallList.Count == 1);
                // The stock entry is only counted here; only the hero node updates local data.
                Common.UpdateHeroData(heroRecallList[0]);

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeropicConsumeOutput, outputDoc);                
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", resNode.Attributes["type"].Value, resultCode));
            }
        }
    }
}
