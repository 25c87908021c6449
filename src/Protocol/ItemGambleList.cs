/*
 * Fetches the item gamble store, and can optionally pay to reset its refresh cooltime. The reset
 * request sends the price cached in gamble data. A successful reply may carry a new price in
 * item_gamble_config, which replaces the cache for the next reset. The store list is rebuilt from
 * the reply and user info is refreshed before ItemGambleListOutput fires. Failures show a popup
 * with the type and result code.
 */
using System.Xml;

namespace Protocol
{
    public class ItemGambleList
    {
        public static XmlDocument MakeInput(bool isCooltimeReset)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "item_gamble_list_input", true, true);

            if (isCooltimeReset)
            {
                XmlElement cooltimeResetNode = resNode.AppendChild(inputDoc.CreateElement("cooltime_reset")) as XmlElement;
                XmlElement cooltimeNode = cooltimeResetNode.AppendChild(inputDoc.CreateElement("cooltime")) as XmlElement;
                cooltimeNode.SetAttribute("name", "item_gamble_update");
                // This uses the price from the last reply that carried one; before any such reply,
                // it is whatever gamble data starts with.
                cooltimeNode.SetAttribute("gold", GameData._gambleData._itemGambleUpdateCooltimeResetGold.ToString());
            }

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes.GetNamedItem("type").Value == "item_gamble_list_output");

            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                Common.UpdateUserInfo(resNode["user"]);

                GameData._gambleData.ResetGambleItemList(resNode.SelectNodes("./item_gamble_store/item"));

                XmlNode cooltimeNode = resNode.SelectSingleNode("./item_gamble_config/cooltime");
                if (cooltimeNode != null)
                {
                    Util.Assert(cooltimeNode.Attributes["name"].Value == "item_gamble_update");
                    GameData._gambleData._itemGambleUpdateCooltimeResetGold = System.Convert.ToInt32(cooltimeNode.Attributes["reset_gold"].Value);
                }
                else
                {
                    // Without a config node, the price cached from an earlier reply must already
                    // be positive, so a reply that carries the config is expected before this
                    // point.
                    Util.Assert(GameData._gambleData._itemGambleUpdateCooltimeResetGold > 0);
                }

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ItemGambleListOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", resNode.Attributes["type"].Value, resultCode));
            }
        }
    }
}
