/*
 * Loads the player's starting state from the camp initialization reply into static game data.
 * MakeInput sends only the header. ProcessOutput always applies the server time offset first. On
 * success it fills user info, currencies, season and supply data, events, markers, heroes, skins,
 * teams, card stock, raids and configured prices, then raises CampInitializeOutput. The hero list
 * flag and several collections are asserted to be empty on entry, so processing this reply a
 * second time without resetting them fails those assertions. Heroes are loaded before teams
 * because team members read their code and clothes index from the hero data.
 */
using System;
using System.Xml;

using Protocol;

namespace Protocol {
    public class CampInitialize {
        public CampInitialize() {
        }

        public static XmlDocument MakeInput() {
            XmlDocument doc = new XmlDocument();
            // The returned header node is not needed, because the request has no body.
            Common.WriteInputHeader(doc, "camp_initialize_input", true, true);
            return doc;
        }

        public static void ProcessOutput(XmlDocument outputDoc) {
            // This is fixed at true, so the ace team check near the end requires the ace id to
            // name a loaded team.
            bool expectAceTeamExists = true;

            string resultString = string.Empty;
            string userNid = string.Empty;
            string userSid = string.Empty;

            XmlNode outputNode = outputDoc.DocumentElement;
            // The root must be named "res" and carry the camp_initialize_output type; anything
            // else fails the assertion before any data is touched.
            Util.Assert(outputNode != null && outputNode.Name == "res" && outputNode.Attributes.GetNamedItem("type").Value == "camp_initialize_output");

            XmlNode resultNode = outputNode["result"];
            Util.Assert(resultNode != null);
            resultString = resultNode.FirstChild.Value;

            XmlNode serverTimeNode = outputNode["server_time"];
            Util.Assert(serverTimeNode != null);
            // The server time is applied before the result is checked, so the time offset is
            // updated even when the result is an error.
            GameData._userData.SetTimeOffset(Convert.ToInt32(serverTimeNode.FirstChild.Value));

            if(resultString == "success") {
                XmlNode userNode = outputNode["user"];
                Util.Assert(userNode != null);
                userNid = userNode.Attributes["nid"].Value;
                userSid = userNode.Attributes["sid"].Value;
                // The nid and sid in the reply must equal the ones already held in user data,
                // which ties the reply to the logged-in user.
                Util.Assert(userNid == GameData._userData._userNid);
                Util.Assert(userSid == GameData._userData._userSid);
                // friend_info and friend_point are optional. When one is absent, the earlier
                // counts stay as they were.
                if(userNode["friend_info"] != null) {
                    XmlNode friendNode = userNode["friend_info"];
                    Friend._curFriendCount = Convert.ToInt32(friendNode.Attributes["cur"].Value);
                    Friend._maxFriendCount = Convert.ToInt32(friendNode.Attributes["max"].Value);
                }
                if(userNode["friend_point"] != null) {
                    XmlNode friendPntNode = userNode["friend_point"];
                    Friend._curFriendPoint = Convert.ToInt32(friendPntNode.Attributes["cur"].Value);
                    Friend._maxFriendPoint = Convert.ToInt32(friendPntNode.Attributes["max"].Value);

                    // The friend point values are kept in two places, the Friend statics and the
                    // user data, and both are set from the same attributes.
                    GameData._userData.friendPoint = Convert.ToInt32(friendPntNode.Attributes["cur"].Value);
                    GameData._userData.friendPointMax = Convert.ToInt32(friendPntNode.Attributes["max"].Value);
                }

                if(userNode["episode"] != null) {
                    XmlNode epNode = userNode["episode"];
                    MapUtil.lastClearMapId = epNode.Attributes["last_clear_map_id"].Value;
                    // The branch list is cleared and rebuilt from the choice_map ids only when an
                    // episode element is present. Otherwise the old branches and last-cleared map
                    // id remain.
                    MapUtil._choiceMapList.Clear();
                    XmlNodeList mapList = epNode.SelectNodes("choice_maps/choice_map");
                    foreach(XmlNode map in mapList) {
                        MapUtil.SetBranch(Convert.ToInt32(map.Attributes["id"].Value));
                    }
                }
                // The mark is reset to false first and set only when the count element exists and
                // its text is not "0". For example, "3" shows the mark, while "0" or no element
                // hides it.
                GameData._userData._showDispatchCompleteMark = false;
                if(userNode["dispatch_complete_count"] != null && userNode["dispatch_complete_count"].FirstChild.Value != "0") {
                    GameData._userData._showDispatchCompleteMark = true;
                }

                XmlNode curInfoNode = userNode;
                // level is required; exp and next_exp are optional and keep their old values when
                // absent.
                GameData._userData._level = Convert.ToInt32(curInfoNode["level"].FirstChild.Value);
                if(curInfoNode["exp"] != null) {
                    GameData._userData._exp = Convert.ToInt32(curInfoNode["exp"].FirstChild.Value);
                }
                if(curInfoNode["next_exp"] != null) {
                    GameData._userData._nextExp = Convert.ToInt32(curInfoNode["next_exp"].FirstChild.Value);
                }
                if(curInfoNode["food"] != null) {
                    Common.UpdateFood(curInfoNode["food"]);
                }
                if(curInfoNode["food_buy"] != null) {
                    FoodBuy.SetFoodBuyTime(curInfoNode["food_buy"]);
                }
                // The silver, gold and scoch_stone elements must exist, because they are indexed
                // without a null check. An empty element leaves the old amount unchanged.
                if(curInfoNode["silver"].FirstChild != null) {
                    GameData._userData._silver = Convert.ToInt32(curInfoNode["silver"].FirstChild.Value);
                }
                if(curInfoNode["gold"].FirstChild != null) {
                    GameData._userData._gold = Convert.ToInt32(curInfoNode["gold"].FirstChild.Value);
                }
                if(curInfoNode["scoch_stone"].FirstChild != null) {
                    GameData._userData.ScochStone = Convert.ToInt32(curInfoNode["scoch_stone"].FirstChild.Value);
                }
                // Cherry counts are read from cherry_count, or from cherry when cherry_count is
                // missing. For each type in kCherryTypeStrDict, the attribute named by its string
                // sets that count, and types with no attribute keep their previous count.
                if(curInfoNode["cherry_count"] != null || curInfoNode["cherry"] != null) {
                    XmlNode cherryCntNode = curInfoNode["cherry_count"];
                    if(cherryCntNode == null) {
                        cherryCntNode = curInfoNode["cherry"];
                    }
                    Util.Assert(cherryCntNode != null);
                    foreach(System.Collections.Generic.KeyValuePair<GameData.Cherry, string> kRef in GameData.kCherryTypeStrDict) {
                        GameData.Cherry cherryType = kRef.Key;
                        string cherryTypeStr = kRef.Value;
                        if(cherryCntNode.Attributes[cherryTypeStr] != null) {
                            GameData._userData._cherryCntDict[cherryType] = Convert.ToUInt32(cherryCntNode.Attributes[cherryTypeStr].Value);
                        }
                    }
                }

                // The timepic and goldpic elements are required. Times are parsed as doubles and
                // intervals as Int32.
                XmlNode timePicNode = userNode["timepic"];
                GameData._pictureData.next_time = Convert.ToDouble(timePicNode.Attributes["next_time"].Value);
                GameData._pictureData.interval = Convert.ToInt32(timePicNode.Attributes["interval"].Value);

                XmlNode goldPicNode = userNode["goldpic"];
                GameData._pictureData.lastBuyGoldTime = Convert.ToDouble(goldPicNode.Attributes["last_buy_time"].Value);
                GameData._pictureData.buyGoldTimeInterval = Convert.ToInt32(goldPicNode.Attributes["interval"].Value);

                // adv_pvp_info is optional. The league integer is cast to Tier without a range
                // check, and the season boundaries are read as 64-bit values.
                XmlNode advPvpNode = outputNode["adv_pvp_info"];
                if(advPvpNode != null) {
                    int leagueInt = Convert.ToInt32(advPvpNode.Attributes["league"].Value);
                    long seasonEnd = Convert.ToInt64(advPvpNode.Attributes["cur_season_end"].Value);
                    long nextSeasonStart = Convert.ToInt64(advPvpNode.Attributes["next_season_start"].Value);
                    GameData._advancedArenaData.MyTier = (AdvancedArenaData.Tier)leagueInt;
                    GameData._advancedArenaData.SeasonEndTime = seasonEnd;
                    GameData._advancedArenaData.NextSeasonStartTime = nextSeasonStart;
                }

                // pvp_info is optional, but when present its pvp_ticket child and all five
                // attributes must exist. The ticket update interval is parsed as a float.
                XmlNode pvpInfoNode = outputNode["pvp_info"];
                if(pvpInfoNode != null) {
                    PvpData._nextSeason = Convert.ToDouble(pvpInfoNode.Attributes["next_season"].Value);
                    XmlNode ticketNode = pvpInfoNode["pvp_ticket"];
                    PvpData._curTicket = Convert.ToInt32(ticketNode.Attributes["cur"].Value);
                    PvpData._maxTicket = Convert.ToInt32(ticketNode.Attributes["max"].Value);
                    PvpData._lastUpdate = Convert.ToDouble(ticketNode.Attributes["last_update"].Value);
                    PvpData._interval = Convert.ToSingle(ticketNode.Attributes["update_interval"].Value);
                }

                // acquired_person_codes is required, and its whole inner text is handed to the
                // book data to parse.
                GameData._bookData.SetPersonCodeList(outputNode["acquired_person_codes"].InnerText);

                // The three supply contracts are optional, and each node is passed unparsed to the
                // class that reads it.
                XmlNode goldSupplyNode = outputNode["daily_gold"];
                if(goldSupplyNode != null) {
                    DailyGoldBuyStep.SetGoldSupplyContractData(goldSupplyNode);
                }

                XmlNode foodSupplyNode = outputNode.SelectSingleNode("daily_food");
                if(foodSupplyNode != null) {
                    GechardBuyStep.SetFoodSupplyContractData(foodSupplyNode);
                }

                XmlNode heroPicInfoNode = outputNode.SelectSingleNode("daily_heropic");
                if(heroPicInfoNode != null) {
                    GechardBuyStep.SetHeroPicSupplyContractData(heroPicInfoNode);
                }

                XmlNode buyCountNode = outputNode["gold_purchase_count"];
                if(buyCountNode != null) {
                    // FirstGoldBuy is true only when the count text is exactly "0", so "2" gives
                    // false. If the element is absent, the flag keeps its old value.
                    GameData._userData.FirstGoldBuy = buyCountNode.InnerText == "0";
                }

                XmlNode limitedSaleNode = outputNode["limited_sale"];
                if(limitedSaleNode != null) {
                    GameData._limitedSaleData.SetData(limitedSaleNode);
                }

                // Event prize codes are appended to the existing list. A code already present,
                // whether from earlier state or earlier in this reply, fails the assertion.
                XmlNodeList goodsEventNodeList = outputNode.SelectNodes("./acquired_event_prizes/event");
                for(int k2 = 0; k2 < goodsEventNodeList.Count; k2++) {
                    int goodsEventInt = Convert.ToInt32(goodsEventNodeList[k2].Attributes["code"].Value);
                    GameData.EventPrize_EventCode goodsEvent = (GameData.EventPrize_EventCode)goodsEventInt;
                    Util.Assert(!GameData._eventPrize_EventCodeList.Contains(goodsEvent));
                    GameData._eventPrize_EventCodeList.Add(goodsEvent);
                }

                // The invite list must start empty and end with one entry per invite node, so
                // SetExternalFriendInviteData is expected to add exactly one entry per call.
                Util.Assert(GameData._externalFriendInviteDataList.Count == 0);
                XmlNodeList externalFriendInviteNodeList = outputNode.SelectNodes("./external_friend_invite_list/external_friend_invite");
                for(int l = 0; l < externalFriendInviteNodeList.Count; l++) {
                    XmlNode externalFriendInviteNode = externalFriendInviteNodeList[l];
                    GameData.SetExternalFriendInviteData(externalFriendInviteNode);
                }
                Util.Assert(GameData._externalFriendInviteDataList.Count == externalFriendInviteNodeList.Count);

                // refresh_interval and all four of its attributes are required. They set the
                // message list intervals for the camp and for explicit requests, and the same pair
                // for the friend list.
                XmlNode reqIntNode = outputNode["refresh_interval"];
                GameData._messageData.MsgReqIntervalToCamp = Convert.ToInt32(reqIntNode.Attributes["message_list_in_camp"].Value);
                GameData._messageData.MsgReqIntervalToPage = Convert.ToInt32(reqIntNode.Attributes["message_list_explicit"].Value);
                Friend.FrdReqIntervalToCamp = Convert.ToInt32(reqIntNode.Attributes["friend_list_in_camp"].Value);
                Friend.FrdReqIntervalToPage = Convert.ToInt32(reqIntNode.Attributes["friend_list_explicit"].Value);

                // Markers are stored by code, so a later marker with the same code replaces an
                // earlier one, and markers absent from the reply keep their entries. Only an
                // active value of "1" counts as active.
                XmlNodeList markerNodeList = outputNode.SelectNodes("user/markers/marker");
                foreach(XmlNode markerNode in markerNodeList) {
                    UserData.Marker marker = new UserData.Marker();
                    marker._code = markerNode.Attributes["code"].Value;
                    marker._isActive = markerNode.Attributes["active"].Value == "1";
                    marker._expiredData = Convert.ToInt64(markerNode.Attributes["expired_date"].Value);
                    GameData._userData._markerDic[marker._code] = marker;
                }

                XmlNode heroListNode = outputNode["herolist"];
                // The received flag is asserted false and set before the update, so a second hero
                // list in the same session fails here.
                Util.Assert(!GameData._heroData._heroDataListReceived);
                GameData._heroData._heroDataListReceived = true;
                Common.UpdateHeroDataList(heroListNode.SelectNodes("./hero"));

                // Unlike markers, the skin list is emptied and rebuilt in full from hero_skin
                // entries.
                GameData._heroData._clothesList.Clear();
                XmlNode heroSkinsNode = outputNode["hero_skins"];
                XmlNodeList heroSkinList = heroSkinsNode.SelectNodes("./hero_skin");
                for(int i5 = 0; i5 < heroSkinList.Count; i5++) {
                    HeroData.ClothesData clothesData = new HeroData.ClothesData();
                    clothesData.skinCode = Convert.ToInt32(heroSkinList[i5].Attributes["skin_code"].Value);
                    clothesData.personCode = Convert.ToInt32(heroSkinList[i5].Attributes["person_code"].Value);
                    GameData._heroData._clothesList.Add(clothesData);
                }

                // Teams are optional. When present, the team list must start empty.
                XmlNode teamListNode = outputNode["teams"];
                if(teamListNode != null) {
                    Util.Assert(GameData._teamData._teamList.Count == 0);
                    // Teams are looked up by id starting at 1 and counting up until an id is
                    // missing, so they are appended in id order. With ids 1, 2 and 4, only teams 1
                    // and 2 load, and the count check (2 against 3) then fails, so ids must run
                    // consecutively from 1.
                    int z = 1;
                    while(true) {
                        string teamListNodeStr = string.Format("./team[@id='{0}']", z);
                        XmlNode teamNode = teamListNode.SelectSingleNode(teamListNodeStr);
                        if(teamNode != null) {
                            TeamData.Team newTeam = new TeamData.Team();
                            newTeam._id = Convert.ToUInt32(teamNode.Attributes["id"].Value);
                            // The leader is optional, and a team without it keeps whatever default
                            // Team sets.
                            if(teamNode.Attributes["leader_hero_id"] != null) {
                                newTeam._leaderHeroId = Convert.ToUInt32(teamNode.Attributes["leader_hero_id"].Value);
                            }
                            XmlNodeList dpHeroNodeList = teamNode.SelectNodes("./hero");
                            foreach(XmlNode dpHeroNode in dpHeroNodeList) {
                                TeamData.Team.DpHero newDpHero = new TeamData.Team.DpHero();
                                newDpHero._id = Convert.ToUInt32(dpHeroNode.Attributes["id"].Value);
                                // The code and clothes index come from the player's hero data
                                // loaded above, looked up by the deployed hero's id.
                                newDpHero._code = GameData._heroData.GetHeroData(newDpHero._id)._code;
                                newDpHero._pos._x = Convert.ToInt32(dpHeroNode.Attributes["x"].Value);
                                newDpHero._pos._y = Convert.ToInt32(dpHeroNode.Attributes["y"].Value);
                                newDpHero._clothesIndex = GameData._heroData.GetHeroData(newDpHero._id)._clothesIndex;
                                newTeam._dpHeroList.Add(newDpHero);
                            }
                            GameData._teamData._teamList.Add(newTeam);
                        } else {
                            Util.Assert(teamListNode.SelectNodes("./team").Count == GameData._teamData._teamList.Count);
                            break;
                        }
                        z++;
                    }

                    // When teams are present, team_ace is required, and its id must name a loaded
                    // team because expectAceTeamExists is true.
                    GameData._teamData._aceTeamId = Convert.ToUInt32(teamListNode["team_ace"].Attributes["id"].Value);
                    Util.Assert(GameData.IsExistTeam(GameData._teamData._aceTeamId) == expectAceTeamExists);
                }

                // The card table is asserted empty and then cleared anyway before card_stock fills
                // it, so it starts empty even if the assertion does not stop execution.
                Util.Assert(GameData._itemData._cardCntTable.Count == 0);
                GameData._itemData._cardCntTable.Clear();
                Common.UpdateCardCntTable(outputNode.SelectNodes("./card_stock/card"));

                // Each raid's episode, level, type and expired date are copied into a RaidInfo and
                // passed to AddRaid with false as its second argument.
                XmlNodeList raidListNode = outputNode.SelectNodes("raid_info/raid");
                foreach(XmlNode raidNode in raidListNode) {
                    RaidInfo info = new RaidInfo();
                    info.Ep = Convert.ToInt32(raidNode.Attributes["episode"].Value);
                    info.Lv = Convert.ToInt32(raidNode.Attributes["level"].Value);
                    info.Type = Convert.ToInt32(raidNode.Attributes["type"].Value);
                    info.date = Convert.ToDouble(raidNode.Attributes["expired_date"].Value);
                    GameData._wantedData.AddRaid(info, false);
                }

                // The name of each config/charge element selects the price it sets. Simple prices
                // read a gold or silver attribute, depending on the case, and structured charges
                // pass the whole node to a setter. raid_start is accepted and ignored, and any
                // unknown name fails the assertion with that name as the message.
                XmlNodeList contractNodeList = outputNode.SelectNodes("./config/charge");
                foreach(XmlNode contractNode in contractNodeList) {
                    string contractName = contractNode.Attributes["name"].Value;
                    switch(contractName) {
                    case "hero_reset":
                        GameData._heroData._heroPotenDevResetGold = Convert.ToInt32(contractNode.Attributes["gold"].Value);
                        break;
                    case "1card_gamble":
                        GameData._gambleData._1cardGambleSilver = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "5card_gamble":
                        GameData._gambleData._5cardGambleSilver = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "10card_gamble":
                        GameData._gambleData._10cardGambleSilver = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "dispatch_refresh":
                        GameData._gambleData._dispatchRefreshGold = Convert.ToInt32(contractNode.Attributes["gold"].Value);
                        break;
                    case "dispatch_30min_reduction":
                        GameData._gambleData._dispatch30minReductionGold = Convert.ToInt32(contractNode.Attributes["gold"].Value);
                        break;
                    case "dispatch_giveup":
                        GameData._gambleData._dispatchGiveupSilver = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "dispatch_item_prize":
                        GameData._gambleData._dispatchItemPrizeGold = Convert.ToInt32(contractNode.Attributes["gold"].Value);
                        break;
                    case "pvp_today_reset":
                        GameData._gambleData._pvpTodayRestCostGold = Convert.ToInt32(contractNode.Attributes["gold"].Value);
                        break;
                    case "goldpic_buy":
                        GameData._pictureData.cost_gold = Convert.ToInt32(contractNode.Attributes["gold"].Value);
                        break;
                    case "silverpic_buy":
                        GameData._pictureData.cost_silver = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "heropic_grade_e_consume":
                        GameData._pictureData.cost_silver_grade_e_consume = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "heropic_grade_d_consume":
                        GameData._pictureData.cost_silver_grade_d_consume = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "heropic_grade_c_consume":
                        GameData._pictureData.cost_silver_grade_c_consume = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "heropic_grade_b_consume":
                        GameData._pictureData.cost_silver_grade_b_consume = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "heropic_grade_a_consume":
                        GameData._pictureData.cost_silver_grade_a_consume = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "heropic_grade_s_consume":
                        GameData._pictureData.cost_silver_grade_s_consume = Convert.ToInt32(contractNode.Attributes["silver"].Value);
                        break;
                    case "marker_buy":
                        GameData._cashData.AddMarker(contractNode);
                        break;
                    case "food_buy":
                        GameData._cashData.AddFood(contractNode);
                        break;
                    case "silver_buy":
                        GameData._cashData.AddSilver(contractNode);
                        break;
                    case "scoch_stone_buy":
                        GameData._cashData.AddScochStone(contractNode);
                        break;
                    case "card_buy":
                        GameData._gambleData.SetGambleCardList(contractNode);
                        break;
                    case "team_add":
                        GameData._teamData.SetTeamAddGold(contractNode);
                        break;
                    case "item_stock_buy":
                        GameData._itemData.SetStockSlotGold(contractNode);
                        break;
                    case "card_gamble":
                        GameData._gambleData.SetGambleRandomCard(contractNode);
                        break;
                    case "hero_revive":
                        GameData._dungeonData._heroReviveGold = Convert.ToInt32(contractNode.Attributes["gold"].Value);
                        break;
                    case "battle_retry":
                        GameData._dungeonData._battleReviveGold = Convert.ToInt32(contractNode.Attributes["gold"].Value);
                        break;
                    case "raid_start":
                        break;
                    default:
                        Util.Assert(false, contractName);
                        break;
                    }
                }
                // AddGold is called once, after every charge has been processed.
                GameData._cashData.AddGold();

                // Both pack purchase counts are optional, are read from the element's inner text,
                // and keep their old values when absent.
                XmlNode starterPackNode = outputNode["starter_pack_purchase_count"];
                if(starterPackNode != null) {
                    GameData._userData._starter_pack_purchase_count = Convert.ToInt32(starterPackNode.InnerText);
                }

                XmlNode loserPackNode = outputNode["loser_pack_purchase_count"];
                if(loserPackNode != null) {
                    GameData._userData._loser_pack_purchase_count = Convert.ToInt32(loserPackNode.InnerText);
                }

                // Unlike the other handlers, this event carries a null document, so listeners read
                // the results only from the static game data.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.CampInitializeOutput, null);
            } else {
                // On failure nothing past the time offset is applied, and the popup shows the
                // reply type and the raw result text.
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", outputNode.Attributes["type"].Value, resultString));
            }
        }

    }
}
