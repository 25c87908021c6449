/*
 * Buys one item by code from the item shop. On a successful reply ProcessOutput refreshes user
 * info and merges the single bought item from item_stock into the local equipment list, then
 * re-sorts that list. It also replaces the shop's normal item list with the item_store entries
 * sent back, then raises ItemBuyOutput with the reply. Failures show a popup with the type and
 * result code.
 */
using System.Xml;

namespace Protocol
{
    public class ItemBuy
    {
        public static XmlDocument MakeInput(uint itemCode)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "item_buy_input", true, true);
            XmlElement itemBuy = resNode.AppendChild(inputDoc.CreateElement("item_buy")) as XmlElement;

            XmlElement item = itemBuy.AppendChild(inputDoc.CreateElement("item")) as XmlElement;
            item.SetAttribute("code", itemCode.ToString());
            
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes.GetNamedItem("type").Value == "item_buy_output");

            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                // item_stock
                {
                    Common.UpdateUserInfo(resNode["user"]);
                    XmlNodeList eqItemList = resNode.SelectNodes("./item_stock/item");
                    // Exactly one new stock item is expected per purchase.
                    Util.Assert(eqItemList.Count == 1);
                    Common.UpdateItemStock(eqItemList);
                    // The list is sorted after the merge so the new item takes its sorted place
                    // instead of staying wherever the merge put it.
                    GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());
                }

                // item_list
                {
                    XmlNodeList itemList = resNode.SelectNodes("./item_store/item");
                    // The shop list is rebuilt from the reply rather than patched, so items the
                    // server leaves out disappear locally.
                    GameData._shopItemData._itemNormalData.ResetItemList(itemList);
                }

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ItemBuyOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", resNode.Attributes["type"].Value, resultCode));
            }
        }
    }
}
