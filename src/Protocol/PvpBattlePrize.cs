/*
 * Claims a battle prize and merges the granted items into the local item stock. MakeInput sends
 * only the standard header. On success, ProcessOutput passes every item_stock/item node to
 * Common.UpdateItemStock and re-sorts the equipment list. It then raises PvpBattlePrizeOutput. Any
 * other result code shows a developer popup and raises no event.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpBattlePrize
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_battle_prize_input", true, true);
            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;

			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_battle_prize_output");

			string resultCode = rootNode["result"].FirstChild.Value;
			if (resultCode == "success")
			{
                #region AddItemStock

                // The path is relative to the root element, so only item elements inside a direct
                // item_stock child are matched.
                XmlNodeList addItemStockList = rootNode.SelectNodes("./item_stock/item");

                // When there are zero items, the stock update and the sort are both skipped, and
                // the event is still raised.
                if(addItemStockList.Count > 0)
                {
                    // The sort comes after the merge so that new items are in SortItemListComparer
                    // order before event handlers read _eqItemDataList.
                    Common.UpdateItemStock(addItemStockList);

                    // sort
                    GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());
                }

                #endregion

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpBattlePrizeOutput, outputDoc);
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
                    // stock_full is the one failure specific to this request. Like the others it
                    // ends in the developer popup, not a game event.
                    case "stock_full":
                        msg = "창고가 가득참";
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
