/*
 * Handles requests and replies for map progress. MapInfo loads the clear prize for each map.
 * MapClearPrize claims a clear prize, optionally paying gold for a level. MapClear reports the
 * items taken or sold on a map and applies everything the server grants for clearing it. The
 * replies write into shared GameData: the prize table and its received flag, the dungeon's prize
 * lists, the item, picture, hero, card and wanted data, and the user's clear prize fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class MapInfo
    {
        /// <summary>
        /// Sends map_info only while the prize table is not marked received. ProcessOutput sets
        /// that flag on success, so later calls send nothing.
        /// </summary>
        public static void Request()
        {
            // 얻은 직후면 받을 필요 없다.
            if (GameData._mapClearPrizeData.RecievedData == false)
            {
                Pj1.RequestWww("map_info", MakeInput());
            }
        }

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            
            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "map_info_input", true, true);

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode navi = outputDoc.DocumentElement;
            Util.Assert(navi.Attributes.GetNamedItem("type").Value == "map_info_output", string.Empty);

            string sResultCode = navi["result"].FirstChild.Value;
            if (sResultCode == "success")
            {
                // The table is cleared before it is refilled, so maps missing from this reply lose
                // their old prize. Each entry maps the map_id text to a CommonPrize built from its
                // prize child.
                XmlNodeList mapClearPrizes = navi.SelectNodes("map_clear_prizes/map_clear_prize");
                GameData._mapClearPrizeData.Clear();
                foreach (XmlNode node in mapClearPrizes)
                {
                    string mapId = node.Attributes["map_id"].Value;
                    XmlNode prize = node["prize"];
                    CommonPrize commonPrize = new CommonPrize(prize);                    
                    GameData._mapClearPrizeData.Add(mapId, commonPrize);
                }
                GameData._mapClearPrizeData.RecievedData = true;

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MapInfoOutput, outputDoc);
            }
            else
            {
                string resultMsg = string.Empty;
                // Known codes get fixed messages; any other code is shown after an Error prefix.
                switch (sResultCode)
                {
                    case "invalid":
                        resultMsg = "invalid : 비정상 입력값";
                        break;

                    case "token_failed":
                        resultMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;

                    case "database_error":
                        resultMsg = "데이터 베이스 관련 에러";
                        break;
                        
                    default:
                        resultMsg = "Error : " + sResultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(resultMsg);
            }
        }
    }

    public class MapClearPrize
    {
        /// <summary>
        /// An empty gold string leaves the gold attribute out.
        /// </summary>
        public static XmlDocument MakeInput(string gold)
        {
            XmlDocument inputDoc = new XmlDocument();

            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "map_clear_prize_input", true, true);
            
            // The option element, and any gold with it, is sent only when the dungeon's clear
            // prize index is above 0. Index 2 with gold 50 gives level=2 and gold=50. Index 0
            // sends nothing beyond the header, even if gold is given.
            if (GameData._dungeonData._mapClearPrizeIndex > 0)
            {
                XmlElement optionElm = inputNode.AppendChild(inputDoc.CreateElement("option")) as XmlElement;
                optionElm.SetAttribute("level", GameData._dungeonData._mapClearPrizeIndex.ToString());
                if (gold != string.Empty)
                {
                    optionElm.SetAttribute("gold", gold);
                }
            }

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode navi = outputDoc.DocumentElement;
            Util.Assert(navi.Attributes.GetNamedItem("type").Value == "map_clear_prize_output", string.Empty);

            string resultCode = navi["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // soma update
                Common.UpdateUserInfo(navi["user"]);

                XmlNode prizeNode = navi["prize"];
                // Without a prize node, the success path only updates user info and raises no
                // event.
                if (prizeNode != null)
                {
                    Prize tempItem = new Prize();
                    Prize addItem = new Prize();
                    
                    // An item is added only when the item node has a code attribute. It is filled
                    // from the stock fields, added to item data, and its code and id are stored in
                    // the prize.
                    if (prizeNode["item"] != null && prizeNode["item"].Attributes["code"] != null)
                    {
                        ItemData.Item item = new ItemData.Item();
                        Common.UpdateStockEqItem(item, prizeNode["item"]);
                        GameData._itemData.Add(item);

                        addItem.SetItem(item._code);
                        addItem.SetItemId(item._id);
                    }
                    if (prizeNode["silver"] != null)
                    {
                        addItem.SetSilver(Convert.ToInt32(prizeNode["silver"].FirstChild.Value));
                    }

                    // The claimed prize is stored unlocked in the dungeon's clear prize list, and
                    // the event carries the raw prize node.
                    addItem._isLocked = false;
                    GameData._dungeonData._mapClearPrizeList.Add(addItem);

                    Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MapClearPrizeOutput, prizeNode);
                }
            }
            else
            {
                string strMsg = string.Empty;
                switch (resultCode)
                {
                    case "token_failed":
                        strMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;

                    case "database_error":
                        strMsg = "database_error : 데이터베이스 에러";
                        break;
                    // not_enough_gold shows the basic message box with id 123 and returns, so no
                    // developer popup appears.
                    case "not_enough_gold":
                        CommonUi._basicMsgBox.Activate(null, 123);
                        return;

                    case "invalid":
                        strMsg = "invalid : 기타잘못된 경우";
                        break;
                        
                    default:
                        strMsg =  "Unkonwn Result Code. " + resultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(strMsg);
            }
        }
    }

    public class MapClear
    {
        public static XmlDocument MakeInput(string nextmapId, bool lockflag)
        {
            XmlDocument inputDoc = new XmlDocument();
            
            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "map_clear_input", true, true);

            // take_items and sell_items are always written, even when they are empty.
            XmlElement takeItemList = inputNode.AppendChild(inputDoc.CreateElement("take_items")) as XmlElement;
            XmlElement sellItemList = inputNode.AppendChild(inputDoc.CreateElement("sell_items")) as XmlElement;

            // 아이템 로그 전송
            ArrayList itemList = GameData._dungeonData.GetAcqPrizeList();
            // Each acquired prize with an item code becomes an item element holding only that
            // code. It goes under sell_items if the prize was sold, otherwise under take_items.
            // Prizes without an item code are not sent.
            foreach (Prize prize in itemList)
            {
                if (prize._itemCode != 0)
                {
                    XmlElement itemParentNode = takeItemList;
                    if (prize._itemSelled)
                    {
                        itemParentNode = sellItemList;
                    }
                    XmlElement itemNode = itemParentNode.AppendChild(inputDoc.CreateElement("item")) as XmlElement;
                    itemNode.SetAttribute("code", prize._itemCode.ToString());
                }
            }
            
            // map_clear is added only when there is something to put in it. An empty nextmapId
            // with lockflag true adds nothing; m2 with lockflag false gives choice_map_id=m2 and
            // unlock=1.
            if (nextmapId != string.Empty || lockflag == false)
            {
                XmlElement mapClear = inputNode.AppendChild(inputDoc.CreateElement("map_clear")) as XmlElement;
                if (nextmapId != string.Empty)
                {
                    mapClear.SetAttribute("choice_map_id", nextmapId);
                }
                if (lockflag == false)
                {
                    mapClear.SetAttribute("unlock", "1");
                }
            }
            
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode navi = outputDoc.DocumentElement;
            Util.Assert(navi.Attributes.GetNamedItem("type").Value == "map_clear_output", string.Empty);

            string resultCode = navi["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // 마젤란 습득 상품은 사라지지 않고 남아 있어야 한다.
                ArrayList tempList = new ArrayList();
                ArrayList itemList = GameData._dungeonData.GetAcqPrizeList();
                // Four kinds of prize survive the clear: cherry prizes, silver, hero pictures, and
                // item prizes that already have an item id. Item prizes with id 0, and anything
                // else, are dropped.
                for ( int i = 0 ; i < itemList.Count ; i++ )
                {
                    Prize prize = itemList[i] as Prize;
                    if (prize.isCherry())
                    {
                        tempList.Add(prize);
                    }
                    else if (prize._silver > 0)
                    {
                        tempList.Add(prize);
                    }
                    else if (prize._heroPicCode != 0)
                    {
                        tempList.Add(prize);
                    }
                    else if (prize._itemCode != 0)
                    {
                        if (prize._itemId != 0)
                        {
                            // 마젤란에서 보상으로 획득한 아이템
                            tempList.Add(prize);
                        }
                    }
                }
                // The dungeon data is cleared, then the kept prizes are added back in their
                // original order.
                GameData._dungeonData.Clear();
                itemList = null;
                for ( int i = 0 ; i < tempList.Count ; i++ )
                {
                    GameData._dungeonData.AddAcqPrize(tempList[i] as Prize);
                }
                
                // 아이템 갱신
                XmlNodeList nodeList = navi.SelectNodes("./item_stock/item");
                // Each new stock item goes into item data and is also recorded as an acquired
                // prize with its id. Because its id is nonzero, the next map clear keeps it.
                foreach (XmlNode node in nodeList)
                {
                    ItemData.Item item = new ItemData.Item();
                    Common.UpdateStockEqItem(item, node);
                    GameData._itemData.Add(item);

                    Prize tempItem = new Prize();
                    tempItem.SetItemId(item._id);
                    tempItem.SetItem(item._code);
                    GameData._dungeonData.AddAcqPrize(tempItem);
                }
                // Both sorts run on the same list; the comparer sort runs last and sets the final
                // order.
                ItemData.Item.Sort(GameData._itemData._eqItemDataList);
                GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());

                // 판매 아이템
                nodeList = navi.SelectNodes("./lost_item_store/lost_item");
                // Lost store items from the reply are appended to the lost item list; nothing is
                // removed here.
                foreach (XmlNode node in nodeList)
                {
                    ItemData.Item item = new ItemData.Item();
                    Common.UpdateStockEqItem(item, node);
                    GameData._itemData._lostItemDataList.Add(item);
                }
                
                bool isNewHeroPic = false;
                if (navi["heropic_list"] != null)
                {
                    nodeList = navi.SelectNodes("./heropic_list/heropic");
                    // Each new hero picture is stored with its callable state from
                    // PicList.CheckCall. It is also added to the story picture list when it has a
                    // story attribute.
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        string heroPicId = nodeList[i].Attributes["id"].Value;
                        string heroCode = nodeList[i].Attributes["hero_code"].Value;
                        PictureData.HeroPic heroPic = new PictureData.HeroPic();
                        heroPic.id = heroPicId;
                        heroPic.code = heroCode;
                        heroPic.canCall = PicList.CheckCall(Convert.ToUInt32(heroCode));
                        GameData._pictureData._heroPicList.Add(heroPic);

                        if ((nodeList[i].Attributes.GetNamedItem("story") != null))
                        {
                            GameData._heroData._storyAddPic.Add(heroCode);
                        }

                        // The last character of the hero code is read as a number. For code 10314
                        // it is 4, which meets both thresholds and reports quests 302 and 304; a 3
                        // reports only 304.
                        string star = heroPic.code.Substring(heroPic.code.ToString().Length - 1);
                        int check_star = Convert.ToInt32(star);
                        if (check_star >= 4)
                        {
                            Pj1._dailyQuestMgr.SuccessQuest(302);
                        }
                        if (check_star >= 3)
                        {
                            Pj1._dailyQuestMgr.SuccessQuest(304);
                        }
                    }
                }

                // 영웅 리스트 GameData에 업데이트 Start
                XmlNodeList heroNodes = navi.SelectNodes("./herolist/hero");
                // Heroes from herolist are stored, and then each of their codes is added to the
                // story hero list.
                Common.UpdateHeroDataList(heroNodes);
                
                for (int i = 0; i < heroNodes.Count; i++)
                {
                    XmlNode node = heroNodes[i];
                    GameData._heroData._storyAddHero.Add(node.Attributes["code"].Value);
                }

                // 카드 수 갱신
                Common.UpdateCardCntTable(navi.SelectNodes("./card_stock/card"));
                
                // hero_list is a separate node from herolist above; its heroes are updated but not
                // added to the story list.
                XmlNode heroListNode = navi.SelectSingleNode("./hero_list");
                if (heroListNode != null)
                {
                    Common.UpdateHeroDataList(heroListNode.SelectNodes("./hero"));
                }

                // 현상수배를 했다면 처리해준다.
                if (navi["raid_info"] != null)
                {
                    // Each raid is built from its episode, level, type and expired_date
                    // attributes, then passed to wanted data with true.
                    XmlNodeList raidList = navi.SelectNodes("raid_info/raid");
                    foreach (XmlNode node in raidList)
                    {
                        RaidInfo raidInfo = new RaidInfo();
                        raidInfo.Ep = Convert.ToInt32(node.Attributes["episode"].Value);
                        raidInfo.Lv = Convert.ToInt32(node.Attributes["level"].Value);
                        raidInfo.Type = Convert.ToInt32(node.Attributes["type"].Value);
                        raidInfo.date = Convert.ToDouble(node.Attributes["expired_date"].Value);
                        GameData._wantedData.AddRaid(raidInfo, true);
                    }
                }

                //보상 처리
                GameData._userData._firstPrizeGold = 0;
                // Both clear prize fields are reset first. A reply without prize_regular or
                // prize_special therefore leaves 0 gold and an empty list, not the values from an
                // earlier clear.
                GameData._userData._mapClearPrize = new List<CommonPrize>();
                if( navi["prize_regular"] != null )
                {
                    XmlNode firstClearGoldNode = navi.SelectSingleNode("prize_regular/gold");
                    GameData._userData._firstPrizeGold = Convert.ToInt32( firstClearGoldNode.InnerText);
                }

                if (navi["prize_special"] != null)
                {
                    XmlNode newprizeNode = navi["prize_special"];

                    int heroSp, superiority, stamina, silver, gold, chakram, starPoint, hp, heroPoint, heroEnergy, cherry, spirit, triggerItemId, statusUp, whiteCard, weaponPiece, armorPiece, glovePiece, accessoryPiece, extraPrize;
                    // 공통보상으로 받아서 여기서는 처리를 하지 않음.
                    Util.GetPrizeData(newprizeNode, 
                                           out heroSp, out superiority, out stamina, out silver, out gold, out chakram, 
                                           out starPoint, out hp, out heroPoint, out heroEnergy, out cherry, out spirit, out triggerItemId, out statusUp, out whiteCard,
                                           out weaponPiece, out armorPiece, out glovePiece, out accessoryPiece, out extraPrize,
                                            true);
                

                	XmlNodeList heroPic_node = newprizeNode.SelectNodes("heropic");
                	if (heroPic_node.Count > 0)
                    {
                        foreach (XmlNode node in heroPic_node)
                        {
    	            		// Hero pictures inside the special prize use the same last-digit test
    	            		// as the picture list above.
    	            		int heroCode = Convert.ToInt32(node.Attributes["hero_code"].Value);
	                		string star = heroCode.ToString().Substring(heroCode.ToString().Length - 1);
	                		int check_star = Convert.ToInt32(star);
                    		if (check_star >= 4)
                    		{
      	              			Pj1._dailyQuestMgr.SuccessQuest(302);		// 미획 5성 획득 퀘스트 성공
                    		}                       	
                    		if (check_star >= 3)
                    		{
                        		Pj1._dailyQuestMgr.SuccessQuest(304);		// 미획 4성 획득 퀘스트 성공
                    		}
                        }
                    }
                    
                    XmlNode item_node = newprizeNode.SelectSingleNode("item");
                    if(item_node != null)
                    {
                            int itemcode = Convert.ToInt32(item_node.Attributes["code"].Value); 
                            Pj1._dailyQuestMgr.SuccessQuest(101);		// 아이템 획득 퀘스트 성공
                            int itemGrade = ItemUtil.GetIntValue(itemcode.ToString(), ItemUtil.DbAtrbBase.grade);
                            if (itemGrade >= 4)
                            {
                                Pj1._dailyQuestMgr.SuccessQuest(102);		// 4성 아이템 획득 퀘스트 성공
                            }
                    }

                    // This list replaces the empty one set earlier.
                    GameData._userData._mapClearPrize =  Util.GetCommonPrizeList(newprizeNode);
                    
                }                

                // soma update
                Common.UpdateUserInfo(navi["user"]);
                 
                // User info is updated after all item, hero and prize changes, just before the
                // event fires.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MapClearOutput, outputDoc);
            }
            else
            {
                string errMsg = string.Empty;
                // token_failed and invalid have fixed messages; other codes are shown after the
                // Unkonwn Result Code prefix.
                switch (resultCode)
                {
                    case "token_failed":
                        errMsg = "token_failed : ���� ����, �α��� ȭ������ ���ư� ��";
                        break;
                        
                    case "invalid":
                        errMsg = "invalid' = �������� ���Ǽҵ�, é��, ���̵�";     
                        break;
                        
                    default:
                        errMsg = "Unkonwn Result Code. " + resultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(errMsg);
            }
        }
    }
}
