/*
 * Translates between the game's XML server protocol and its shared client state. Outgoing requests
 * start from WriteInputHeader, which builds the root res element with the common header, the
 * protocol version and an optional token and user identity. ComposeNodes, ComposeDailyNodes and
 * WriteDbCrcCode append further sections to such a tree. Incoming responses are applied by the
 * Update methods, which copy the elements and attributes that are present into static stores such
 * as GameData, PvpData and Friend, leave absent fields unchanged, and then raise game events or
 * refresh the camp top UI. The two Compose node methods share
 * GameData._dungeonData._nodeTraceIdxForSendToSv as a cursor, so each call emits only trace
 * entries added since the previous call.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;


namespace Protocol
{
    public class Common
    {
        #region .. Update Game Data
        /// <summary>
        /// Set to true by UpdateUserInfo when a received level is higher than a known stored level;
        /// nothing in this class sets it back to false.
        /// </summary>
        public static bool _isUserLevelUp = false;
        /// <summary>
        /// The level that raised _isUserLevelUp; it is written only together with that flag, so it
        /// is meaningful only while the flag is true.
        /// </summary>
        public static int _newUserLevel;

        /// <summary>
        /// Needs a document that has no root yet: it appends the XML declaration and the res root,
        /// and XmlDocument rejects a second root element. Returns res so the caller can append the
        /// request body after the header children added here.
        /// </summary>
        public static XmlNode WriteInputHeader(XmlDocument inputDoc, string type, bool isTokenAvailable=true, bool isUserAvailable=true)
        {
            // make header
            XmlNode docNode = inputDoc.AppendChild(inputDoc.CreateXmlDeclaration("1.0", "UTF-8", null));

            // res node
            XmlElement resNode = inputDoc.AppendChild(inputDoc.CreateElement("res")) as XmlElement;
            // type names the request; ver is a fixed string and is separate from the protocol
            // version written into the version child below.
            resNode.SetAttribute("type", type);
            resNode.SetAttribute("ver", "0.1");

            // common header
            IMS_GMS_Support.WriteCommonHeader(inputDoc, resNode);

            // version
            XmlElement versionNode = resNode.AppendChild(inputDoc.CreateElement("version")) as XmlElement;
            versionNode.InnerText = Version.GetProtocolVersion();

            // Callers pass false to leave out the token; otherwise its nid and sid come from
            // whatever the stored user data holds at call time.
            if (isTokenAvailable)
            {
                // token
                XmlElement tokenNode = resNode.AppendChild(inputDoc.CreateElement("token")) as XmlElement;
                tokenNode.SetAttribute("nid", GameData._userData._tokenNid);
                tokenNode.SetAttribute("sid", GameData._userData._tokenSid);
            }
            
            // user carries the same nid/sid pair that CheckUserId later compares against the
            // server's reply.
            if (isUserAvailable)
            {
                // user
                XmlElement userNode = resNode.AppendChild(inputDoc.CreateElement("user")) as XmlElement;
                userNode.SetAttribute("nid", GameData._userData._userNid);
                userNode.SetAttribute("sid", GameData._userData._userSid);
            }
            
            return resNode;
        }

        /// <summary>
        /// Asserts that the response's user element names the locally stored user; a missing nid or
        /// sid attribute throws a NullReferenceException on .Value before the assertion runs.
        /// </summary>
        public static void CheckUserId(XmlNode userNode)
        {
            Util.Assert(userNode.Attributes["nid"].Value == GameData._userData._userNid, string.Empty);
            Util.Assert(userNode.Attributes["sid"].Value == GameData._userData._userSid, string.Empty);
        }

        /// <summary>
        /// Every child is optional, and an absent child leaves its stored value untouched. With
        /// isInit true, cherry types missing from the cherry element are zeroed instead of kept. A
        /// null node returns at once without raising CommonUpdateUserInfo; any non-null node raises
        /// it at the end, even when it held no known children.
        /// </summary>
        public static void UpdateUserInfo(XmlNode userNode, bool isInit=false)
        {
            if (userNode == null)
            {
                return;
            }
            if (userNode["level"] != null)
            {
                // Level is the element's text content, so an empty level element has no FirstChild
                // to read.
                int newLevel = Convert.ToInt32(userNode["level"].FirstChild.Value);
                int oldLevel = GameData._userData._level;
                GameData._userData._level = newLevel;
                // An old level of -1 means no level is known yet, so the first load does not count
                // as a level-up. For example, old 5 and new 6 sets the flag with _newUserLevel 6,
                // while old -1 and new 6 only stores 6.
                if (oldLevel != -1 && newLevel > oldLevel)
                {
                    _isUserLevelUp = true;
                    _newUserLevel = newLevel;
                }
            }
            if (userNode["exp"] != null)
            {
                GameData._userData._exp = Convert.ToInt32(userNode["exp"].FirstChild.Value);
            }
            if (userNode["next_exp"] != null)
            {
                GameData._userData._nextExp = Convert.ToInt32(userNode["next_exp"].FirstChild.Value);
            }
            if (userNode["silver"] != null)
            {
                GameData._userData._silver = Convert.ToInt32(userNode["silver"].FirstChild.Value);
                // The cash UI is refreshed separately after silver, gold, food and friend_point,
                // so a response holding all four refreshes it four times.
                CommonUi._topUiOfCampPage.UpdateCash(null, null, null);
            }
            if (userNode["gold"] != null)
            {
                GameData._userData._gold = Convert.ToInt32(userNode["gold"].FirstChild.Value);
                CommonUi._topUiOfCampPage.UpdateCash(null, null, null);
            }
            if (userNode["food"] != null)
            {
                // Food goes through UpdateFood, which reads attributes rather than text and raises
                // its own UpdateFood event.
                UpdateFood(userNode["food"]);
                CommonUi._topUiOfCampPage.UpdateCash(null, null, null);
            }
            if (userNode["friend_point"] != null)
            {
                // The friend point may arrive as element text or as a cur attribute, and text
                // wins. If neither exists, the stored count is kept but the UI still refreshes.
                if (userNode["friend_point"].FirstChild != null)
                {
                    Friend._curFriendPoint = Convert.ToInt32(userNode["friend_point"].FirstChild.Value);
                }
                else if (userNode["friend_point"].Attributes["cur"] != null)
                {
                    Friend._curFriendPoint = Convert.ToInt32(userNode["friend_point"].Attributes["cur"].Value);
                }                
                CommonUi._topUiOfCampPage.UpdateCash(null, null, null);
            }
            if (userNode["scoch_stone"] != null)
            {
                GameData._userData.ScochStone = Convert.ToInt32(userNode["scoch_stone"].FirstChild.Value);
            }
            // update cherry count
            if (userNode["cherry_count"] != null || userNode["cherry"] != null)
            {
                // cherry_count is used when both element names are present; given the enclosing
                // condition, the assertion below cannot fail.
                XmlNode cherryCountNode = userNode["cherry_count"];
                if (cherryCountNode == null)
                {
                    cherryCountNode = userNode["cherry"];
                }

                Util.Assert(cherryCountNode != null, string.Empty);
                // Walks the Cherry values from Str up to Num - 1, so Num acts as the count, and
                // types declared before Str or from Num on are not visited.
                for (GameData.Cherry cherryType = GameData.Cherry.Str; 
                     cherryType <= GameData.Cherry.Num - 1; 
                     cherryType++)
                {
                    // Each type's attribute name comes from kCherryTypeStrDict; a type without an
                    // entry there throws KeyNotFoundException.
                    string cherryStr = GameData.kCherryTypeStrDict[cherryType];
                    if (cherryCountNode.Attributes[cherryStr] != null)
                    {
                        // Counts are parsed as unsigned, so a negative value throws
                        // OverflowException.
                        GameData._userData.SetCherry(cherryType, Convert.ToUInt32(cherryCountNode.Attributes[cherryStr].Value));
                    }
                    else if (isInit == true)
                    {
                        GameData._userData.SetCherry(cherryType, 0);
                    }
                }
            }


            // updat cooltime
            XmlNodeList cooltimeNodeList = userNode.SelectNodes("./cooltime");
            // Any number of cooltime children may appear, each naming its timer; an unknown name
            // trips the default assertion.
            foreach (XmlNode node in cooltimeNodeList)
            {
                string name = node.Attributes["name"].Value;
                switch (name)
                {
                    case "item_upgrade":
                        {
                            // set upgrade cool time
                            Int64 cooltime = Convert.ToInt32(node.Attributes["sec"].Value);
                            // The upgrade cooldown is stored as an absolute Unix time in seconds:
                            // sec 60 with the current time T stores T + 60. Upgrading is enabled
                            // again together with setting the timer.
                            GameData._itemData._itemUpgradeCoolTimeTargetTime = Util.GetUnixTimestampUtcNow() + cooltime;
                            GameData._itemData._itemUpgradeDisabled = false;
                        }
                        break;
                    case "item_store_update":
                        {
                            // set shop cool time
                            float cooltime = Convert.ToSingle(node.Attributes["sec"].Value);
                            // The shop timer is measured in Unity's Time.time, seconds since the
                            // game started, not in Unix time, so anything that checks it has to
                            // compare against Time.time as well.
                            GameData._shopItemData._itemNormalData._itemStoreUpdateCooltimeTargetTime = Time.time + cooltime;
                        }
                        break;
                    case "item_gamble_update":
                        {
                            // set gable cool time
                            int cooltime = Convert.ToInt32(node.Attributes["sec"].Value);
                            // The gamble cooldown is stored as a Unix timestamp, like the upgrade
                            // one.
                            GameData._gambleData._itemGambleUpdateCooltimeTargetUnixTime = Util.GetUnixTimestampUtcNow() + cooltime;
                        }
                        break;
                    default:
                        Util.Assert(false, string.Empty);
                        break;
                }
            }

            //pvp
            if (userNode["pvp_info"] != null)
            {
                // Each pvp_info child, and each attribute within it, is optional; missing ones
                // keep the previous PvpData values.
                var pvpInfoNode = userNode["pvp_info"];
                if (pvpInfoNode["score"] != null)
                {
                    var scoreNode = pvpInfoNode["score"];
                    if (scoreNode.Attributes["current"] != null)
                    {
                        PvpData._curScore = Convert.ToInt32(scoreNode.Attributes["current"].Value);
                    }
                    if (scoreNode.Attributes["high"] != null)
                    {
                        PvpData._highScore = Convert.ToInt32(scoreNode.Attributes["high"].Value);
                    }
                }
                if (pvpInfoNode["record"] != null)
                {
                    var recordNode = pvpInfoNode["record"];
                    if (recordNode.Attributes["win"] != null)
                    {
                        PvpData._winCount = Convert.ToInt32(recordNode.Attributes["win"].Value);
                    }
                    if (recordNode.Attributes["lose"] != null)
                    {
                        PvpData._loseCount = Convert.ToInt32(recordNode.Attributes["lose"].Value);
                    }
                    if (recordNode.Attributes["revenge"] != null)
                    {
                        PvpData._revengeCount = Convert.ToInt32(recordNode.Attributes["revenge"].Value);
                    }
                }
                if (pvpInfoNode["daily"] != null)
                {
                    var dailyNode = pvpInfoNode["daily"];
                    if (dailyNode.Attributes["lives"] != null)
                    {
                        PvpData._remainedLifeCount = Convert.ToInt32(dailyNode.Attributes["lives"].Value);
                    }
                    if (dailyNode.Attributes["prizes"] != null)
                    {
                        PvpData._remainedPrizeCount = Convert.ToInt32(dailyNode.Attributes["prizes"].Value);
                    }
                    if (dailyNode.Attributes["giveup"] != null)
                    {
                        PvpData._remainedGiveupCount = Convert.ToInt32(dailyNode.Attributes["giveup"].Value);
                    }
                    if (dailyNode.Attributes["refresh_sec"] != null)
                    {
                        // Like the shop timer, the daily refresh target is in Time.time seconds:
                        // refresh_sec 3600 at Time.time 120 stores 3720.
                        PvpData._refreshTargetTime = Time.time + Convert.ToSingle(dailyNode.Attributes["refresh_sec"].Value);
                    }
                }
                if (pvpInfoNode["win_streak"] != null)
                {
                    var winStreakNode = pvpInfoNode["win_streak"];
                    if (winStreakNode.Attributes["current"] != null)
                    {
                        PvpData._curWinStreak = Convert.ToInt32(winStreakNode.Attributes["current"].Value);
                    }
                    if (winStreakNode.Attributes["high"] != null)
                    {
                        PvpData._highWinStreak = Convert.ToInt32(winStreakNode.Attributes["high"].Value);
                    }
                }
            }

            // Raised last, so listeners see every field above already applied.
            Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.CommonUpdateUserInfo, null);
        }

        /// <summary>
        /// Applies each hero node in order through UpdateHeroData(XmlNode), which creates heroes
        /// that are not yet held.
        /// </summary>
        public static void UpdateHeroDataList(XmlNodeList heroNodeList)
        {
            foreach (XmlNode heroNode in heroNodeList)
            {
                UpdateHeroData(heroNode);
            }
        }

        /// <summary>
        /// Finds the hero by its id attribute and updates it in place, or builds a new one. An
        /// empty id trips the assertion, and a missing id attribute throws.
        /// </summary>
        public static void UpdateHeroData(XmlNode heroNode)
        {
            // check id
            Util.Assert(heroNode.Attributes["id"].Value.Length > 0, string.Empty);
            uint id = Convert.ToUInt32(heroNode.Attributes["id"].Value);

            // check if we already have the data
            HeroData.Hero heroData = GameData._heroData.GetHeroData(id);
            if (heroData == null)
            {
                // add new hero
                heroData = new HeroData.Hero();
                heroData._id = id;
                UpdateHeroData(heroData, heroNode);
                GameData._heroData.AddHeroData(heroData, true);
            }
            else
            {
                // update hero data
                UpdateHeroData(heroData, heroNode);
            }
        }

        /// <summary>
        /// Copies one hero element onto heroData and then refreshes the values derived from the
        /// db_hero table for the hero's code. Scalar attributes are optional and leave their fields
        /// unchanged when absent. The stat_level_up_prob and cherry_req elements, when present,
        /// must carry every attribute, or the .Value read throws.
        /// </summary>
        public static void UpdateHeroData(HeroData.Hero heroData, XmlNode heroNode)
        {
            // check id
            Util.Assert(heroNode.Attributes["id"].Value.Length > 0, string.Empty);
            // The id is taken from the node on every call, overwriting any value the caller set.
            heroData._id = Convert.ToUInt32(heroNode.Attributes["id"].Value);

            // update code
            if (heroNode.Attributes["code"] != null)
            {
                heroData._code = Convert.ToUInt32(heroNode.Attributes["code"].Value);
            }

            // update skin_code
            if (heroNode.Attributes.GetNamedItem("skin_code") != null)
            {
                heroData._clothesIndex = Convert.ToInt32(heroNode.Attributes["skin_code"].Value);
            }

            // update state (arrangement)
            if (heroNode.Attributes["state"] != null)
            {
                // state must be regular or irregular; any other value trips the assertion and
                // leaves _arrange unchanged.
                switch (heroNode.Attributes["state"].Value)
                {
                    case "regular":
                        heroData._arrange = HeroArrange.Regular;
                        break;
                    case "irregular":
                        heroData._arrange = HeroArrange.Irregular;
                        break;
                    default:
                        Util.Assert(false, string.Empty);
                        break;
                }
            }

            // update level
            if (heroNode.Attributes["level"] != null)
            {
                heroData._level = Convert.ToInt32(heroNode.Attributes["level"].Value);
            }

            // update dispatchSlot
            if (heroNode.Attributes["dispatch_slot_id"] != null)
            {
                heroData._dispatchSlotId = Convert.ToUInt32(heroNode.Attributes["dispatch_slot_id"].Value);
            }

            // update exp related
            if (heroNode.Attributes["get_exp"] != null)
            {
                heroData._get_exp = Convert.ToInt32(heroNode.Attributes["get_exp"].Value);
            }
            if (heroNode.Attributes["exp"] != null)
            {
                heroData._exp = Convert.ToInt32(heroNode.Attributes["exp"].Value);
            }
            if (heroNode.Attributes["next_exp"] != null)
            {
                heroData._nextExp = Convert.ToInt32(heroNode.Attributes["next_exp"].Value);
            }

            // update greade exp related
            if (heroNode.Attributes["grade_exp"] != null)
            {
                heroData._gradeExp = Convert.ToInt32(heroNode.Attributes["grade_exp"].Value);
            }
            if (heroNode.Attributes["next_grade_exp"] != null)
            {
                heroData._nextGradeExp = Convert.ToInt32(heroNode.Attributes["next_grade_exp"].Value);
            }

            // update item bonus
            Util.Assert(heroNode["item_bonus"] == null, "hero protocol error. item_bonus node is not available (deleted).");

            // update item (30, polish..)
            Util.Assert(heroNode["item"] == null, string.Empty);

            // update cherry bonus
            if (heroNode["cherry_bonus"] != null)
            {
                // When cherry_bonus is present, all five bonuses are reset first, so the element
                // acts as a full snapshot: str="3" alone gives Str 3 and the other four 0. Without
                // the element, the old bonuses stay.
                heroData._cherryBonusStr = 0;
                heroData._cherryBonusSpd = 0;
                heroData._cherryBonusSpr = 0;
                heroData._cherryBonusInt = 0;
                heroData._cherryBonusVit = 0;

                XmlNode cherryBonusNode = heroNode["cherry_bonus"];
                if (cherryBonusNode.Attributes["str"] != null)
                {
                    heroData._cherryBonusStr = Convert.ToInt32(cherryBonusNode.Attributes["str"].Value);
                }
                if (cherryBonusNode.Attributes["spd"] != null)
                {
                    heroData._cherryBonusSpd = Convert.ToInt32(cherryBonusNode.Attributes["spd"].Value);
                }
                if (cherryBonusNode.Attributes["spr"] != null)
                {
                    heroData._cherryBonusSpr = Convert.ToInt32(cherryBonusNode.Attributes["spr"].Value);
                }
                if (cherryBonusNode.Attributes["int"] != null)
                {
                    heroData._cherryBonusInt = Convert.ToInt32(cherryBonusNode.Attributes["int"].Value);
                }
                if (cherryBonusNode.Attributes["vit"] != null)
                {
                    heroData._cherryBonusVit = Convert.ToInt32(cherryBonusNode.Attributes["vit"].Value);
                }
            }

            // update stat_level_up_prob
            XmlNode statProbNode = heroNode["stat_level_up_prob"];
            if (statProbNode != null)
            {                
                // Every name in kStatStrArray must appear as an attribute. Each probability
                // overwrites or adds its key, and keys outside that array are left in the
                // dictionary.
                foreach (var statStr in GameData.kStatStrArray)
                {
                    int statProb = Convert.ToInt32(statProbNode.Attributes[statStr].Value);
                    if (heroData._cherryStatProb.ContainsKey(statStr))
                    {
                        heroData._cherryStatProb[statStr] = statProb;
                    }
                    else
                    {
                        heroData._cherryStatProb.Add(statStr, statProb);
                    }
                }
            }

            // update cherry_req
            XmlNode cherryReqNode = heroNode["cherry_req"];
            if (cherryReqNode != null)
            {
                // All five cherry requirement attributes are mandatory once cherry_req exists.
                heroData._cherryReqStr = Convert.ToInt32(cherryReqNode.Attributes["str"].Value);
                heroData._cherryReqSpd = Convert.ToInt32(cherryReqNode.Attributes["spd"].Value);
                heroData._cherryReqSpr = Convert.ToInt32(cherryReqNode.Attributes["spr"].Value);
                heroData._cherryReqInt = Convert.ToInt32(cherryReqNode.Attributes["int"].Value);
                heroData._cherryReqVit = Convert.ToInt32(cherryReqNode.Attributes["vit"].Value);
            }

            if (heroNode["potential"] != null)
            {
                XmlNode potentialNode = heroNode["potential"];
                if (potentialNode.Attributes["dev"] != null)
                {
                    heroData._potentialDev = Convert.ToInt32(potentialNode.Attributes["dev"].Value);
                }                
            }
            // The potential limit is reread from db_hero on every call, keyed by the _code set
            // above or already held, so it is refreshed even when the node has no potential
            // element.
            heroData._potentialLimit = TableData.GetInt("db_hero", heroData._code.ToString(), "potential");

            // update leader skill
            uint leaderSkillId = TableData.GetUInt("db_hero", heroData._code.ToString(), "l_skill");
            // A zero skill id from the table means the hero has no such skill. CheckSkillData
            // matches on skill id, so repeated updates of the same hero add no duplicates, but a
            // skill already in the list keeps its old icon and type.
            if (leaderSkillId != 0)
            {
                SkillData skillData = new SkillData();
                skillData._id = leaderSkillId;
                skillData._iconId = TableData.GetStr("db_hero", heroData._code.ToString(), "l_skillicon");
                skillData._type = "leader";

                if (heroData.CheckSkillData(skillData._id) == false)
                {
                    heroData._skillDataList.Add(skillData);
                }
            }

            // update ult skill
            uint ultSkillId = TableData.GetUInt("db_hero", heroData._code.ToString(), "u_skill");
            // Same rule as the leader skill, using the u_ columns and type ultimate.
            if (ultSkillId != 0)
            {
                SkillData skillData = new SkillData();
                skillData._id = ultSkillId;
                skillData._iconId = TableData.GetStr("db_hero", heroData._code.ToString(), "u_skillicon");
                skillData._type = "ultimate";

                if (heroData.CheckSkillData(skillData._id) == false)
                {
                    heroData._skillDataList.Add(skillData);
                }
            }

            // update mag skill
            uint magSkillId = TableData.GetUInt("db_hero", heroData._code.ToString(), "m_skill");
            // Same again with the m_ columns and type magic, so skills first added in one call are
            // listed as leader, ultimate, then magic.
            if (magSkillId != 0)
            {
                SkillData skillData = new SkillData();
                skillData._id = magSkillId;
                skillData._iconId = TableData.GetStr("db_hero", heroData._code.ToString(), "m_skillicon");
                skillData._type = "magic";

                if (heroData.CheckSkillData(skillData._id) == false)
                {
                    heroData._skillDataList.Add(skillData);
                }
            }


            // set class type
            heroData._classType = TableData.GetInt("db_hero", heroData._code.ToString(), "class");
            // set arm type
            heroData._armType = TableData.GetInt("db_hero", heroData._code.ToString(), "arm_type");

            // Knight and archer classes get _sp 0 and every other class gets 100. This runs on
            // every update, so any _sp value set elsewhere is overwritten whenever the hero is
            // refreshed.
            if (heroData._classType == HeroData.kClassKnight || heroData._classType == HeroData.kClassArcher)
            {
                heroData._sp = 0;
            }
            else
            {
                heroData._sp = 100;
            }
        }

        /// <summary>
        /// cur is required. max, update_interval and e_sec are optional, and when one is absent the
        /// code asserts that a usable value is already stored from an earlier update. Raises
        /// UpdateFood at the end.
        /// </summary>
        public static void UpdateFood(XmlNode foodNode)
        {
            Util.Assert(foodNode.Attributes["cur"] != null, string.Empty);
            GameData._userData._food = Convert.ToInt32(foodNode.Attributes["cur"].Value);

            if (foodNode.Attributes["max"] != null)
            {
                GameData._userData._foodMax = Convert.ToInt32(foodNode.Attributes["max"].Value);
            }
            else
            {
                Util.Assert(GameData._userData._foodMax > 0, string.Empty);
            }

            if (foodNode.Attributes["update_interval"] != null)
            {
                GameData._userData._foodUpdateInterval = Convert.ToInt32(foodNode.Attributes["update_interval"].Value);
            }
            else
            {
                Util.Assert(GameData._userData._foodUpdateInterval > 0.0f, string.Empty);
            }

            if (foodNode.Attributes["e_sec"] != null)
            {
                // An empty e_sec is accepted and leaves the next update time unchanged.
                if (foodNode.Attributes["e_sec"].Value != string.Empty)
                {
                    // e_sec is the time elapsed since the last food tick, so the next tick is the
                    // interval minus the elapsed time, counted from now: interval 300 and e_sec
                    // 120 give now + 180. An elapsed time beyond the interval would give a
                    // negative value, which the assertion rejects.
                    Int64 elapsedTime = Convert.ToInt32(foodNode.Attributes["e_sec"].Value);
                    Int64 updateTime = GameData._userData._foodUpdateInterval - elapsedTime;
                    Util.Assert(updateTime >= 0, string.Empty);
                    GameData._userData._foodUpdateTime = Util.GetUnixTimestampUtcNow() + updateTime;
                }
            }
            else
            {
                Util.Assert(GameData._userData._foodUpdateTime > 0, string.Empty);
            }

            Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.UpdateFood, null);
        }

        /// <summary>
        /// Shared by the stock, hero and upgrade item paths. id and code are write-once: they are
        /// taken from the node only while the item still holds 0, and later nodes must repeat the
        /// same values. Polish is rebuilt from the pol1/pol2 attributes on every call.
        /// </summary>
        private static void UpdateItemData(ItemData.Item itemData, XmlNode itemNode)
        {
            // update id
            Util.Assert(itemNode.Attributes["id"] != null, string.Empty);
            // Zero means the id has not been assigned yet.
            if (itemData._id == 0)
            {
                itemData._id = Convert.ToUInt32(itemNode.Attributes["id"].Value);
            }
            else
            {
                // sanity check
                Util.Assert(itemData._id == Convert.ToUInt32(itemNode.Attributes["id"].Value),
                            string.Empty);
            }

            // update code
            if (itemNode.Attributes["code"] != null)
            {
                // Setting the first code also requires a level attribute and derives the grade
                // from the item table for that code; the grade is not recalculated on later calls.
                if (itemData._code == 0)
                {
                    itemData._code = Convert.ToUInt32(itemNode.Attributes["code"].Value);
                    itemData._level = Convert.ToInt32(itemNode.Attributes["level"].Value);
                    itemData._grade = ItemUtil.GetIntValue(itemData._code.ToString(), ItemUtil.DbAtrbBase.grade);
                }
                else
                {
                    // sanity check
                    Util.Assert(itemData._code == Convert.ToUInt32(itemNode.Attributes["code"].Value),
                                string.Empty);
                }
            }
            else
            {
                // sanity check
                Util.Assert(itemData._code != 0, string.Empty);
            }

            // update level
            if (itemNode.Attributes["level"] != null)
            {
                // Level can change after creation, so it is reread whenever present.
                itemData._level = Convert.ToInt32(itemNode.Attributes["level"].Value);
            }

            // update price
            if (itemNode.Attributes["price"] != null)
            {
                itemData._price = Convert.ToInt32(itemNode.Attributes["price"].Value);
            }

            // update hero_id
            if (itemNode.Attributes["hero_id"] != null)
            {
                itemData._heroId = Convert.ToUInt32(itemNode.Attributes["hero_id"].Value);
            }

            // update part
            if (itemNode.Attributes["part"] != null)
            {
                itemData._part = itemNode.Attributes["part"].Value;
            }

            // update polish
            List<Polish> polishList = new List<Polish>();
            // Polish 1
            if (itemNode.Attributes["pol1_type"] != null)
            {
                // A polish slot counts as present when its type attribute is; its value and grade
                // must then accompany it. When neither slot is present, an empty list is passed to
                // SetPolish.
                Polish polish = new Polish();
                polish.Type = Convert.ToInt32(itemNode.Attributes["pol1_type"].Value);
                polish.Value = Convert.ToInt32(itemNode.Attributes["pol1_value"].Value);
                polish.Grade = Convert.ToInt32(itemNode.Attributes["pol1_grade"].Value);
                polishList.Add(polish);
            }
            // Polish 2
            if (itemNode.Attributes["pol2_type"] != null)
            {
                Polish polish = new Polish();
                polish.Type = Convert.ToInt32(itemNode.Attributes["pol2_type"].Value);
                polish.Value = Convert.ToInt32(itemNode.Attributes["pol2_value"].Value);
                polish.Grade = Convert.ToInt32(itemNode.Attributes["pol2_grade"].Value);
                polishList.Add(polish);
            }
            // Called every time, so the item's polish follows this node's pol attributes.
            itemData.SetPolish(polishList);
        }

        /// <summary>
        /// Applies unequipped (stock) items. An unknown id creates an item, adds it to
        /// GameData._itemData and then fills it; a known id is updated in place. Both go through
        /// UpdateStockEqItem.
        /// </summary>
        public static void UpdateItemStock(XmlNodeList itemNodeList)
        {
            foreach (XmlNode itemNode in itemNodeList)
            {
                // check id
                uint itemId = Convert.ToUInt32(itemNode.Attributes["id"].Value);

                // check if we already have the item
                ItemData.Item equipItemData = GameData.GetEqItemData(itemId);
                if (equipItemData == null)
                {
                    // add new equip item
                    equipItemData = new ItemData.Item();
                    equipItemData._id = itemId;
                    // A new item first gets its polish from UiUtil; UpdateItemData then sets it
                    // again from the same node's attributes.
                    equipItemData.SetPolish(UiUtil.GetPolishDataFromXml(itemNode));
                    GameData._itemData.Add(equipItemData);
                }

                // update item data
                UpdateStockEqItem(equipItemData, itemNode);
            }
        }

        /// <summary>
        /// Stock items must be unequipped both locally and in the node: _heroId 0, an empty _part,
        /// and no hero_id or part attributes.
        /// </summary>
        public static void UpdateStockEqItem(ItemData.Item itemData, XmlNode itemNode)
        {
            // sanity check
            Util.Assert(itemData._heroId == 0 && itemData._part == string.Empty,
                        string.Empty);
            Util.Assert(itemNode.Attributes["hero_id"] == null && itemNode.Attributes["part"] == null,
                        string.Empty);

            itemData._itemCategory = ItemData.Item.ItemCategory.Equip;
            UpdateItemData(itemData, itemNode);
        }

        /// <summary>
        /// Equipped items must name both the owning hero and the slot part in the node; the local
        /// item's fields are not checked here.
        /// </summary>
        public static void UpdateHeroEqItem(ItemData.Item itemData, XmlNode itemNode)
        {
            // sanity check
            Util.Assert(itemNode.Attributes["hero_id"] != null && itemNode.Attributes["part"] != null,
                        string.Empty);

            itemData._itemCategory = ItemData.Item.ItemCategory.Equip;
            UpdateItemData(itemData, itemNode);
        }

        /// <summary>
        /// After the node is applied, the owning hero's item bonus is recalculated when the item is
        /// equipped, since its level or polish may have changed.
        /// </summary>
        public static void UpdateUpgradeEqItem(ItemData.Item itemData, XmlNode itemNode)
        {
            UpdateItemData(itemData, itemNode);
            if (itemData._heroId != 0)
            {
                GameData._heroData.GetHeroData(itemData._heroId).RecalcItemBonus();
            }
        }

        /// <summary>
        /// Each destroy entry identifies an item either by id or, for an equipped item, by hero_id
        /// plus part; entries with neither are skipped. The item is flagged invalid before it
        /// leaves _eqItemDataList, so code still holding the reference can tell it is gone.
        /// Destroying the same item a second time trips the assertion.
        /// </summary>
        public static void UpdateDestroyEqItem(XmlNodeList destroyItemNodeList)
        {
            foreach (XmlNode destroyItemNode in destroyItemNodeList)
            {
                if (destroyItemNode.Attributes["id"] != null)
                {
                    // read id
                    uint itemId = Convert.ToUInt32(destroyItemNode.Attributes["id"].Value);

                    // set invalid flag
                    ItemData.Item itemData = GameData.GetEqItemData(itemId);
                    Util.Assert(!itemData._isInvalid, string.Empty);
                    itemData._isInvalid = true;

                    // remove from list
                    GameData._itemData._eqItemDataList.Remove(itemData);
                }
                else if (destroyItemNode.Attributes["hero_id"] != null)
                {
                    // read hero_id and part
                    uint heroId = Convert.ToUInt32(destroyItemNode.Attributes["hero_id"].Value);
                    string part = destroyItemNode.Attributes["part"].Value;
                    // set invalid flag
                    ItemData.Item itemData = GameData.GetEqItemData(heroId, part);
                    Util.Assert(!itemData._isInvalid, string.Empty);
                    itemData._isInvalid = true;

                    // remove from list
                    GameData._itemData._eqItemDataList.Remove(itemData);

                    // The bonus is recalculated only after the item has left the list.
                    GameData._heroData.GetHeroData(heroId).RecalcItemBonus();
                }
            }
        }

        /// <summary>
        /// Sets the count for each received card code and keeps entries that are not mentioned.
        /// Codes 1 through 16 are then filled with 0 when absent, so those keys exist after every
        /// call.
        /// </summary>
        public static void UpdateCardCntTable(XmlNodeList cardNodeList)
        {
            foreach (XmlNode cardNode in cardNodeList)
            {
                uint code = Convert.ToUInt32(cardNode.Attributes["code"].Value);
                int cnt = Convert.ToInt32(cardNode.Attributes["count"].Value);
                GameData._itemData._cardCntTable[code] = cnt;
            }
            
            // set default values
            for (int tempCode = 1; tempCode <= 16; ++tempCode)
            {
                // The loop number is padded to three digits and converted back, so tempCode 7
                // becomes "007" and then key 7.
                uint code = Convert.ToUInt32(tempCode.ToString("D3"));
                if (GameData._itemData._cardCntTable.ContainsKey(code) == false)
                {
                    GameData._itemData._cardCntTable[code] = 0;
                }
            }
        }

        #endregion

        #region [dll common]
        /// <summary>
        /// Appends crc_code with a db attribute of the form code_cached, where cached is True or
        /// False according to Unity's Caching check for the bundle URL and version; code 1234 that
        /// is cached gives "1234_True". All exceptions are swallowed, so if the cache check throws,
        /// the request goes out without the node.
        /// </summary>
        public static void WriteDbCrcCode(XmlDocument xmlDoc, XmlNode resNode)
        {
            try
            {
                bool bIncludedCache = Caching.IsVersionCached(Util._dbBundleCrcCodeUrl, Util._dbBundleCrcCode);
                XmlElement crcNode = resNode.AppendChild(xmlDoc.CreateElement("crc_code")) as XmlElement;
                uint code = (uint)Util._dbBundleCrcCode;
                crcNode.SetAttribute("db", string.Format("{0}_{1}", code, bIncludedCache));
            }
            catch
            { }
        }
        #endregion

        #region [Node update]
        /// <summary>
        /// Appends a nodes element describing the dungeon path walked since the last send. The
        /// cursor lives in GameData and advances for every entry, including entries that emit
        /// nothing, so a second call with no new trace entries yields an empty nodes element.
        /// </summary>
        public static XmlNode ComposeNodes(XmlDocument xmlDoc, XmlNode parentNode)
        {
            XmlElement nodesNode = parentNode.AppendChild(xmlDoc.CreateElement("nodes")) as XmlElement;
            while (GameData._dungeonData._nodeTraceIdxForSendToSv < GameData._dungeonData._nodeTrace.Count)
            {
                // Trace index 0 is never sent; from then on the index doubles as the turn number.
                if (GameData._dungeonData._nodeTraceIdxForSendToSv == 0)
                {
                    GameData._dungeonData._nodeTraceIdxForSendToSv++;
                    continue;
                }

                int turn = GameData._dungeonData._nodeTraceIdxForSendToSv;
                // Entries are cast to NodeId, so the trace has to hold NodeId values.
                DgNode.NodeId nodeId = (DgNode.NodeId)GameData._dungeonData._nodeTrace[GameData._dungeonData._nodeTraceIdxForSendToSv];
                DgNode node = Pj1._dungeon.GetNode(nodeId);

                switch (node.GetNodeType())
                {
                    case DgNode.Type.Invalid:
                    case DgNode.Type.Initial:
                        {
                            // pos joins the path id and node number with a colon: path 2, node 5
                            // gives "2:5".
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", nodeId._pathId + ":" + nodeId._nodeNo);
                            nodeNode.SetAttribute("type", "normal");

                            {
                                // Dice control for turn n is read from index n - 1, so the list
                                // needs an entry for every sent turn; only positive values are
                                // written.
                                int diceControl = (int)Pj1._dungeon._diceControlList[turn - 1];
                                if (diceControl > 0)
                                {
                                    nodeNode.SetAttribute("dicecontrol", diceControl.ToString());
                                }
                            }

                        }
                        break;

                    case DgNode.Type.Chest:
                        {
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", nodeId._pathId + ":" + nodeId._nodeNo);
                            nodeNode.SetAttribute("type", "chest");

                            {
                                int diceControl = (int)Pj1._dungeon._diceControlList[turn - 1];
                                if (diceControl > 0)
                                {
                                    nodeNode.SetAttribute("dicecontrol", diceControl.ToString());
                                }
                            }
                        }
                        break;
                    case DgNode.Type.Special_Chest:
                        {
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", nodeId._pathId + ":" + nodeId._nodeNo);
                            nodeNode.SetAttribute("type", "special_chest");

                            {
                                int diceControl = (int)Pj1._dungeon._diceControlList[turn - 1];
                                if (diceControl > 0)
                                {
                                    nodeNode.SetAttribute("dicecontrol", diceControl.ToString());
                                }
                            }
                        }
                        break;

                    // Monster stops, like Exp and Card stops below, produce no node but still
                    // advance the cursor.
                    case DgNode.Type.Monster:
                        break;

                    case DgNode.Type.Cherry:
                        {
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", nodeId._pathId + ":" + nodeId._nodeNo);
                            nodeNode.SetAttribute("type", "cherry");

                            {
                                int diceControl = (int)Pj1._dungeon._diceControlList[turn - 1];
                                if (diceControl > 0)
                                {
                                    nodeNode.SetAttribute("dicecontrol", diceControl.ToString());
                                }
                            }
                        }
                        break;

                    case DgNode.Type.HeroPic:
                        {
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", nodeId._pathId + ":" + nodeId._nodeNo);
                            nodeNode.SetAttribute("type", "heropic");

                            {
                                int diceControl = (int)Pj1._dungeon._diceControlList[turn - 1];
                                if (diceControl > 0)
                                {
                                    nodeNode.SetAttribute("dicecontrol", diceControl.ToString());
                                }
                            }
                        }
                        break;

                    case DgNode.Type.Cheer:
                        {
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", nodeId._pathId + ":" + nodeId._nodeNo);
                            nodeNode.SetAttribute("type", "cheer");

                            {
                                int diceControl = (int)Pj1._dungeon._diceControlList[turn - 1];
                                if (diceControl > 0)
                                {
                                    nodeNode.SetAttribute("dicecontrol", diceControl.ToString());
                                }
                            }
                        }
                        break;

                    case DgNode.Type.Cure:
                        {
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", nodeId._pathId + ":" + nodeId._nodeNo);
                            nodeNode.SetAttribute("type", "cure");

                            {
                                int diceControl = (int)Pj1._dungeon._diceControlList[turn - 1];
                                if (diceControl > 0)
                                {
                                    nodeNode.SetAttribute("dicecontrol", diceControl.ToString());
                                }
                            }
                        }
                        break;

                    case DgNode.Type.Revive:
                        {
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", nodeId._pathId + ":" + nodeId._nodeNo);
                            nodeNode.SetAttribute("type", "revive");
                            // A revive stop adds hero_id only when _ReviveHero is not negative.
                            if (node._ReviveHero > -1)
                                nodeNode.SetAttribute("hero_id", string.Format("{0}", node._ReviveHero));

                            {
                                int diceControl = (int)Pj1._dungeon._diceControlList[turn - 1];
                                if (diceControl > 0)
                                {
                                    nodeNode.SetAttribute("dicecontrol", diceControl.ToString());
                                }
                            }
                        }
                        break;

                    case DgNode.Type.Exp:
                    case DgNode.Type.Card:
                        break;
                    default:
                        // Any node type not listed above trips the assertion and is then skipped.
                        Util.Assert(false, string.Empty);
                        break;
                }

                // The cursor advances only after the switch, so an exception leaves the failing
                // entry as the starting point of the next call.
                GameData._dungeonData._nodeTraceIdxForSendToSv++;
            }
            return nodesNode;
        }

        #region daily
        /// <summary>
        /// Daily-dungeon version of ComposeNodes, sharing the same cursor. pos is the node's daily
        /// id, and a path attribute marks where the walk leaves the current path. For the last
        /// entry in the trace, curPath stands in for the path of the next entry.
        /// </summary>
        public static XmlNode ComposeDailyNodes(XmlDocument xmlDoc, XmlNode parentNode, int curPath)
        {
            XmlElement nodesNode = parentNode.AppendChild(xmlDoc.CreateElement("nodes")) as XmlElement;
            while (GameData._dungeonData._nodeTraceIdxForSendToSv < GameData._dungeonData._nodeTrace.Count)
            {
                if (GameData._dungeonData._nodeTraceIdxForSendToSv == 0)
                {
                    GameData._dungeonData._nodeTraceIdxForSendToSv++;
                    continue;
                }

                int turn = GameData._dungeonData._nodeTraceIdxForSendToSv;
                DgNode.NodeId nodeId = (DgNode.NodeId)GameData._dungeonData._nodeTrace[GameData._dungeonData._nodeTraceIdxForSendToSv];
                DgNode node = Pj1._dungeon.GetNode(nodeId);

                switch (node.GetNodeType())
                {
                    case DgNode.Type.Invalid:
                    case DgNode.Type.Initial:
                        {
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", node._dailyDataId._dailyId.ToString());
                            nodeNode.SetAttribute("type", "normal");

                            {
                                int diceControl = (int)Pj1._dungeon._diceControlList[turn - 1];
                                if (diceControl > 0)
                                {
                                    nodeNode.SetAttribute("dicecontrol", diceControl.ToString());
                                }
                            }

                            // When the following entry is on another path, path is that entry's
                            // path id plus one: a next path id of 1 writes "2". For the last
                            // entry, curPath is compared instead, and curPath + 1 is written when
                            // it differs.
                            if (GameData._dungeonData._nodeTraceIdxForSendToSv + 1 < GameData._dungeonData._nodeTrace.Count)
                            {
                                DgNode.NodeId nextNode = (DgNode.NodeId)GameData._dungeonData._nodeTrace[GameData._dungeonData._nodeTraceIdxForSendToSv+1];
                                if (nextNode._pathId != nodeId._pathId)
                                {
                                    int next_path = nextNode._pathId + 1;
                                    nodeNode.SetAttribute("path", next_path.ToString());
                                }
                            }
                            else if (curPath != nodeId._pathId)
                            {
                                int next_path = curPath + 1;
                                nodeNode.SetAttribute("path", next_path.ToString());
                            }

                        }
                        break;
                    // A monster stop is reported as battle only when the path changes after it,
                    // using the same next-entry or curPath test as above; otherwise it emits
                    // nothing.
                    case DgNode.Type.Monster:
                        if (GameData._dungeonData._nodeTraceIdxForSendToSv + 1 < GameData._dungeonData._nodeTrace.Count)
                        {
                            DgNode.NodeId nextNode = (DgNode.NodeId)GameData._dungeonData._nodeTrace[GameData._dungeonData._nodeTraceIdxForSendToSv+1];
                            if (nextNode._pathId != nodeId._pathId)
                            {
                                XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                                nodeNode.SetAttribute("turn", turn.ToString());
                                nodeNode.SetAttribute("pos", node._dailyDataId._dailyId.ToString());
                                nodeNode.SetAttribute("type", "battle");
                                
                                int next_path = nextNode._pathId + 1;
                                nodeNode.SetAttribute("path", next_path.ToString());
                            }
                        }
                        else if (curPath != nodeId._pathId)
                        {
                            XmlElement nodeNode = nodesNode.AppendChild(xmlDoc.CreateElement("node")) as XmlElement;
                            nodeNode.SetAttribute("turn", turn.ToString());
                            nodeNode.SetAttribute("pos", node._dailyDataId._dailyId.ToString());
                            nodeNode.SetAttribute("type", "battle");

                            int next_path = curPath + 1;
                            nodeNode.SetAttribute("path", next_path.ToString());
                        }
                        break;
                    // Cherry, Exp and Card stops are not reported on daily runs; other types,
                    // chests included, trip the assertion.
                    case DgNode.Type.Cherry:
                    case DgNode.Type.Exp:
                    case DgNode.Type.Card:
                        break;
                    default:
                        Util.Assert(false, string.Empty);
                        break;
                }

                GameData._dungeonData._nodeTraceIdxForSendToSv++;
            }            
            return nodesNode;
        }
        #endregion
        #endregion
    }
}
