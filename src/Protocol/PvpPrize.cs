/*
 * Claims a PvP prize and adds the granted items locally. On success, ProcessOutput first refreshes
 * user info. It then builds an item for each item_stock/item node and adds it to
 * GameData._itemData, and sorts the equipment list. It then builds items for each
 * lost_item_store/lost_item node and appends them to the lost-item list. Only after that does it
 * raise PvpPrizeOutput. Failure codes show a developer popup and raise no event.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpPrize
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_prize_input", true, true);
            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_prize_output");

            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                Common.UpdateUserInfo(rootNode["user"]);

                // Each node becomes a new ItemData.Item filled by UpdateStockEqItem before it is
                // added. An empty list adds nothing, but the sorts below still run.
                XmlNodeList eventRwdNodeList = rootNode.SelectNodes("./item_stock/item");
                foreach (XmlNode eventRwdNode in eventRwdNodeList)
                {
                    // item
                    ItemData.Item item = new ItemData.Item();
                    Common.UpdateStockEqItem(item, eventRwdNode);

                    GameData._itemData.Add(item);
                }

                // sort
                ItemData.Item.Sort(GameData._itemData._eqItemDataList);

                // This List.Sort runs after ItemData.Item.Sort, so SortItemListComparer decides
                // the order that stays in _eqItemDataList.
                GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());

                // Lost items are filled the same way but go only to _lostItemDataList. They are
                // not sorted, and they are not passed through _itemData.Add.
                XmlNodeList eventRwdLostList = rootNode.SelectNodes("./lost_item_store/lost_item");
                foreach (XmlNode eventRwdLostNode in eventRwdLostList)
                {
                    ItemData.Item item = new ItemData.Item();

                    // 2012.12.30 - 여기서는 이 함수를 호출해도 상관 없다.
                    Common.UpdateStockEqItem(item, eventRwdLostNode);
                    GameData._itemData._lostItemDataList.Add(item);
                }

                // Raised after all the lists are updated, so handlers see the new items.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpPrizeOutput, outputDoc);
            }
            else
            {
                string msg = string.Empty;
                switch (resultCode)
                {
                    case "invalid":
                        msg = "invalid : 비정상 입력값";
                        break;
                    case "token_failed":
                        msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;
                    case "database error":
                        msg = "database error = 데이터베이스 관련 에러";
                        break;
                    case "no daily prizes":
                        msg = "no daily prizes = 오늘은 더 이상 보상 기회를 모두 소모하였다.";
                        break;
                    case "nohigh winning streak is zero":
                        msg = "nohigh winning streak is zero = 현재의 최대 연승 수가 0 이므로 보상 불가";
                        break;
                    default:
                        msg = "Unkonwn Result Code. " + resultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }

        #endregion
    }
}
