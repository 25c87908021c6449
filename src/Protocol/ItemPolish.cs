/*
 * Builds the item polish request and applies the server's reply. MakeInput writes the common
 * header, then either a tutorial-only body or an item_polish element with the stone and silver
 * amounts and the target item. It reports daily quest 108 while the request is being built. On
 * success, ProcessOutput finds the returned item, creates a local record if the client has none,
 * applies the polished values, refreshes user info and raises ItemPolishOutput. On failure it
 * turns the result code into a developer error popup.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
    public class ItemPolish
    {
        public static XmlDocument MakeInput(ItemData.Item itemData, int scochStone, int silver)
        {
            XmlDocument inputDoc = new XmlDocument();
            
            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "item_polish_input", true, true);
                       
            // The tutorial path runs only when a tutorial manager exists and the server step is 7
            // or lower. It moves the step to 8, so a second call during the same tutorial takes
            // the normal path.
            if (Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step <= 7)
            {
                // 인게임 튜토리얼에서 아이템 연마 주문서를 받기 위해
                TutorialGlobalData._outGame_Tutorial_Server_Step = 8;
                XmlElement tutorialNode = inputDoc.CreateElement("tutorial");
                tutorialNode.InnerText = "1";
                XmlElement elementTutorialNode = inputNode.AppendChild(tutorialNode) as XmlElement;
                
                // In this branch the item_polish element stays empty. No equip flag, stone, silver
                // or item id is sent; only tutorial=1 sits beside it.
                XmlElement upgradeNode = inputNode.AppendChild(inputDoc.CreateElement("item_polish")) as XmlElement;
            }
            else
            {
                // An item counts as equipped when its hero id is nonzero. That flag sets
                // equip_item and also decides whether hero_id and part are written below.
                bool isItemUse = (itemData._heroId != 0) ? true : false;
    
                XmlElement upgradeNode = inputNode.AppendChild(inputDoc.CreateElement("item_polish")) as XmlElement;
                upgradeNode.SetAttribute("equip_item", isItemUse ? "1":"0" );
                upgradeNode.SetAttribute("scoch_stone", scochStone.ToString());
                upgradeNode.SetAttribute("silver",silver.ToString());
                

                XmlElement itemNode = upgradeNode.AppendChild(inputDoc.CreateElement("item")) as XmlElement;
                itemNode.SetAttribute("id",itemData._id.ToString());
                if (isItemUse)
                {
                    itemNode.SetAttribute("hero_id", itemData._heroId.ToString());
                    itemNode.SetAttribute("part", itemData._part.ToString());
                }
            }
            
            // Quest 108 is reported here in both branches, when the request is built, whatever the
            // server later returns.
            Pj1._dailyQuestMgr.SuccessQuest(108);
            
            return inputDoc;
        }
         
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode navi = outputDoc.DocumentElement;
            Util.Assert(navi.Attributes.GetNamedItem("type").Value == "item_polish_output", string.Empty);

            string resultCode = navi["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // 아이템 갱신
                string path = string.Empty;
                // The reply is searched for the item under item_stock first, then under item_hero;
                // the first match becomes the path read below.
                if( navi.SelectSingleNode("item_stock/item") != null ) 
                {
                    path = "item_stock/item";
                }
                else if( navi.SelectSingleNode("item_hero/item") != null ) 
                {
                    path = "item_hero/item";
                }

                XmlNode itemNode = navi.SelectSingleNode(path);
                uint itemId = Convert.ToUInt32(itemNode.Attributes["id"].Value);
                ItemData.Item item = GameData.GetEqItemData(itemId);
                // If the id is not in the local list, a new record is filled from the stock fields
                // and added first. Both cases then end with the same UpdateUpgradeEqItem call.
                if (item == null)
                {
                    item = new ItemData.Item();
                    Common.UpdateStockEqItem(item, itemNode);
                    GameData._itemData.Add(item);
                }
                Common.UpdateUpgradeEqItem(item, itemNode);
                
                // soma update
                Common.UpdateUserInfo(navi["user"]);
                
                // Unlike the other outputs, this event carries the item record rather than the
                // response document.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ItemPolishOutput, item);
            }
            else
            {
                string msg = string.Empty;
                // Four codes have fixed messages; any other code is shown after the Unkonwn Result
                // Code prefix.
                switch (resultCode)
                {
                    case "invalid":
                        msg = "invalid : 비정상 입력값";
                        break;
                        
                    case "database error":
                        msg = "database error = 데이터베이스 관련 에러";
                        break;
                        
                    case "not_enough_silver":
                        msg = "은화 부족";
                        break;
                        
                    case "not_enough_scoch_stone":
                        msg = "연마석 부족";
                        break;
                        
                    default:
                        msg = "Unkonwn Result Code. " + resultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }
    }
}
