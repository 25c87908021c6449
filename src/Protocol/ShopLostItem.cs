/*
 * Handles request and reply pairs for the lost item store. LostItemList fetches the store and
 * replaces the local lost item list. LostItemBuy buys one listed item, removes it from that list,
 * adds the purchased item to stock and re-sorts the equipment list before raising
 * LostItemBuyOutput. On failure, both show a popup with the output type and the result code.
 */
using UnityEngine;
using System;
using System.Xml;


namespace Protocol
{
    public class LostItemBuy
    {
        public static XmlDocument MakeInput(uint lostItemId)
        {
            XmlDocument inputDoc = new XmlDocument();

            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "lostitem_buy_input", true, true);
            
            // The request nests a single lost_item under lost_item_buy, so each request carries
            // one purchase.
            XmlElement buyNode = inputNode.AppendChild(inputDoc.CreateElement("lost_item_buy")) as XmlElement;
            XmlElement itemNode = buyNode.AppendChild(inputDoc.CreateElement("lost_item")) as XmlElement;
            itemNode.SetAttribute("id",lostItemId.ToString());
            
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode navi = outputDoc.DocumentElement;
            Util.Assert(navi.Attributes.GetNamedItem("type").Value == "lostitem_buy_output",string.Empty);

            string resultCode = navi["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // soma update
                Common.UpdateUserInfo(navi["user"]);
                
                // 구입한 아이템 리스트 시작 부분에서 제거
                XmlNode itemNode = navi.SelectSingleNode("./lost_item_buy/lost_item");
                // The bought id is taken from the reply, not the request, and that entry is
                // removed from the lost store list.
                uint itemId = Convert.ToUInt32(itemNode.Attributes["id"].Value);
                GameData._shopItemData._itemLostData.RemoveItem(itemId);

                // 구입한 아이템 객체 목록으로 생성하여 추가
                XmlNodeList purchageItems = navi.SelectNodes("./item_stock/item");
                // The reply must hold exactly one stock item, matching the single purchase;
                // UpdateItemStock adds it to inventory.
                Util.Assert(purchageItems.Count == 1, string.Empty);// 한번에 1개만 구입 가능함
                Common.UpdateItemStock(purchageItems);
                
                // Sorting after the add puts the new item where the comparer orders it.
                GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());
                
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.LostItemBuyOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", navi.Attributes["type"].Value, resultCode));
            }
        }
    }

    public class LostItemList
    {
        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            
            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "lostitem_list_input", true, true);

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode navi = outputDoc.DocumentElement;
            Util.Assert(navi.Attributes.GetNamedItem("type").Value == "lostitem_list_output", string.Empty);

            string resultCode = navi["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // The whole local lost store list is replaced from the returned nodes.
                XmlNodeList nodeList = navi.SelectNodes("./lost_item_store/lost_item");
                GameData._shopItemData._itemLostData.ResetItemList(nodeList);
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.LostItemListOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", navi.Attributes["type"].Value, resultCode));
            }
        }
    }
}
