/*
 * Collects a finished dispatch slot and merges the rewards into local data. MakeInput sends the
 * slot id. On success ProcessOutput updates user info when present and refreshes heroes from
 * dispatch_complete/hero_list/hero. For each root-level item_stock/item it builds an item, records
 * daily quests for it and adds it to the item data. It then sorts the equipment list and raises
 * DispatchCompleteOutput. An item_stock_is_full result raises the same event without changing any
 * data, and other results open a developer error popup.
 */
using System.Xml;

namespace Protocol
{
    //####################################
    // 영웅 임명 수령 (dispatch_complete)
    //####################################
    public class DispatchComplete
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        // slotId : 수령할 임명 슬롯 아이디
        public static XmlDocument MakeInput(uint slotId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "dispatch_complete_input");

            // Paramemeter node
            XmlElement ele = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "dispatch_complete", string.Empty)) as XmlElement;
            ele.SetAttribute("slot_id", slotId.ToString());

            return inputDoc;
        }

        //------------------------------------------------------
        // 2. 결과 처리 API
        //------------------------------------------------------
        // 타겟을 지정한 서버의 응답을 처리하는 함수
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dispatch_complete_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;
            if (resultValue == "success")
            {
                // userinfo update
                if (rootNode["user"] != null)   // 보상이 없을 수도 있으니 꼭 체크한다
                {
                    Common.UpdateUserInfo(rootNode["user"]);
                }

                // update hero to stock
                XmlNode xmlDispatchComplete = rootNode["dispatch_complete"];
                XmlNodeList heroList = xmlDispatchComplete.SelectNodes ("./hero_list/hero");
                Common.UpdateHeroDataList (heroList);

                // 장비 정보 업데이트
                XmlNodeList itemList = rootNode.SelectNodes("./item_stock/item");

                // Each item counts toward quest 101, and items of grade 4 or more also count
                // toward 102. Three items of grades 2, 4 and 5 record 101 three times and 102
                // twice.
                foreach (XmlNode item in itemList)
                {
                    ItemData.Item itemObj = new ItemData.Item();
                    Common.UpdateStockEqItem(itemObj, item);

                    Pj1._dailyQuestMgr.SuccessQuest(101);
                    int itemGrade = ItemUtil.GetIntValue(itemObj._code.ToString(), ItemUtil.DbAtrbBase.grade);
                    if (itemGrade >= 4)
                    {
                        Pj1._dailyQuestMgr.SuccessQuest(102);
                    }

                    GameData._itemData.Add(itemObj);
                }

                // Two sorts run in a row; the final order comes from SortItemListComparer, which
                // is applied last.
                ItemData.Item.Sort(GameData._itemData._eqItemDataList);
                GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DispatchCompleteOutput, outputDoc);
            }
            else if (resultValue == "item_stock_is_full")
            {
                // Listeners get the same event for success and for a full stock, so they must
                // check the result in the document to tell the two apart.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DispatchCompleteOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
