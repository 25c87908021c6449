/*
 * Plays one gamble slot and applies the result. The request names the slot and its type, taken
 * from the chosen gamble item. On success the won item joins the stock and the list is re-sorted.
 * User info is refreshed and the gamble store list is rebuilt from the reply before
 * ItemGambleOutput fires. A type_mismatch result raises its own ItemGambleMissMatchOutput event
 * instead of a popup; any other failure shows one.
 */
using System.Xml;

namespace Protocol
{
    public class ItemGamble
    {
        public static XmlDocument MakeInput(GambleData.GambleItem gambleItem)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "item_gamble_input", true, true);

            XmlElement itemGambleNode = resNode.AppendChild(inputDoc.CreateElement("item_gamble")) as XmlElement;
            XmlElement itemNode = itemGambleNode.AppendChild(inputDoc.CreateElement("item")) as XmlElement;
            itemNode.SetAttribute("slot", gambleItem._slot.ToString());
            itemNode.SetAttribute("type", gambleItem._type.ToString());

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes.GetNamedItem("type").Value == "item_gamble_output");

            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                Common.UpdateUserInfo(resNode["user"]);

                XmlNodeList eqItemList = resNode.SelectNodes("./item_stock/item");
                Util.Assert(eqItemList.Count == 1);
                Common.UpdateItemStock(eqItemList);
                GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());

                // The store list is replaced wholesale with the item_gamble_store entries from
                // this reply.
                GameData._gambleData.ResetGambleItemList(resNode.SelectNodes("./item_gamble_store/item"));

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ItemGambleOutput, outputDoc);
            }
            else if (resultCode == "type_mismatch")
            {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ItemGambleMissMatchOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", resNode.Attributes["type"].Value, resultCode));
            }
        }
    }
}
