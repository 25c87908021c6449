/*
 * Builds the sell request for a list of inventory items and applies the result. MakeInput adds up
 * a price for each item from its required level and grade, then sends that total together with
 * every item id. ProcessOutput refreshes user info, marks each sold item invalid and removes it
 * from the equipment list. It then applies destroyed-item updates and raises ItemSellOutput.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class ItemSell
    {
        public static XmlDocument MakeInput(List<ItemData.Item> sellItemList)
        {
            // Each price goes through an int cast before it is added to the total. For example,
            // items priced 150 and 80 give silver 230.
            int silver = 0;
            // 아이템 가격 누적
            for( int i = 0 ; i < sellItemList.Count ; i++ ) {
                ItemData.Item item = sellItemList[i];
				long iType = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.type);
				int iReqLv = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.reqLv);
    		    int iGrade = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.grade);
    		    silver += (int)HtCore.EvalItemPrice(iReqLv, iGrade);
            }
            
            XmlDocument inputDoc = new XmlDocument();

            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "item_sell_input", true, true);
            XmlElement sellNode = inputNode.AppendChild(inputDoc.CreateElement("item_sell")) as XmlElement;
            sellNode.SetAttribute("silver", silver.ToString());
            
            // 판매할 아이템 목록 설정
            for( int i = 0 ; i < sellItemList.Count ; i++ ) {
                XmlElement itemNode = sellNode.AppendChild(inputDoc.CreateElement("item")) as XmlElement;
                ItemData.Item item = sellItemList[i];
                // An item with a nonzero hero id is equipped and triggers the assertion; the id
                // line after it runs as well.
                if( item._heroId != 0 ) {
                    Util.Assert(false, "Using items can not sell");
                }
                itemNode.SetAttribute("id", item._id.ToString());

            }
            
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode navi = outputDoc.DocumentElement;
            Util.Assert(navi.Attributes["type"].Value == "item_sell_output", string.Empty);

            string resultCode = navi["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // soma update
                Common.UpdateUserInfo(navi["user"]);
                
                // 아이템 판매로 사라진 것들 갱신
                XmlNodeList nodeList = navi.SelectNodes("./item_sell/item");
                // Each sold id must already be in the local list and not yet invalid. It is
                // flagged invalid before it is removed, so other references to the same object see
                // the flag.
                foreach (XmlNode node in nodeList)
                {
                    uint itemId = Convert.ToUInt32(node.Attributes["id"].Value);
                    ItemData.Item item = GameData.GetEqItemData(itemId);
                    Util.Assert(item._isInvalid == false, string.Empty);
                    item._isInvalid = true;
                    GameData._itemData._eqItemDataList.Remove(item);
                }

                // 장비 해제로 인해 생성된 아이템 갱신
                Common.UpdateDestroyEqItem(navi.SelectNodes("./item_destroy/item"));
                
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ItemSellOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup("item_sell_output Failed(" + resultCode + ").");
            }
        }
    }
}
