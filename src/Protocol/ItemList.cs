/*
 * Loads the full equipment state in one pass; the request states whether hero-worn items and stock
 * items are wanted. ProcessOutput rebuilds the local item list from scratch, stock items first and
 * then items worn by heroes, and each worn item also adds its stat bonus to its hero. It then
 * reads the upgrade option prices and the cooltime reset price, marks the list as received and
 * raises UpdateItemList. The received flag is asserted false on entry, so this reply is meant to
 * be processed once. Heroes must be loaded first, because worn items look up their hero without a
 * null check.
 */
using System.Xml;
using System.Xml.XPath;

namespace Protocol
{
    public class ItemList
    {
        public static XmlDocument MakeInput(bool reqHeroItem, bool reqStockItem)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "item_list_input", true, true);

            XmlElement itemListNode = resNode.AppendChild(inputDoc.CreateElement("item_list")) as XmlElement;
            // Both flags are sent as "1" or "0".
            itemListNode.SetAttribute("hero", reqHeroItem ? "1" : "0");
            itemListNode.SetAttribute("stock", reqStockItem ? "1" : "0");

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes["type"].Value == "item_list_output");

            if (resNode["user"] != null)
            {
                Util.Assert(resNode["user"].Attributes["nid"].Value == GameData._userData._userNid);
                Util.Assert(resNode["user"].Attributes["sid"].Value == GameData._userData._userSid);
            }

            // With no user node nothing is loaded, the received flag stays false and no event is
            // raised.
            if (resNode["user"] == null)
            {
                return;
            }

            Common.UpdateUserInfo(resNode["user"]);

            // item_stock
            {
                // The list is cleared before both passes so that it holds only what this reply
                // sends.
                GameData._itemData._eqItemDataList.Clear();
                XmlNode eqItemListNode = resNode.SelectSingleNode("./item_stock");
                // The slot_count attribute is required on item_stock; if it is missing, this line
                // throws.
                GameData._itemData._eqItemStockSlotCount = System.Convert.ToInt32(eqItemListNode.Attributes["slot_count"].Value);
                XmlNodeList eqItemNodeList = eqItemListNode.SelectNodes("./item");
                foreach (XmlNode eqItemNode in eqItemNodeList)
                {
                    ItemData.Item itemData = new ItemData.Item();
                    Common.UpdateStockEqItem(itemData, eqItemNode);
                    GameData._itemData.Add(itemData);
                }
            }


            // item_hero
            {
                XmlNodeList eqItemNodeList = resNode.SelectNodes("./item_hero/item");

                foreach (XmlNode eqItemNode in eqItemNodeList)
                {
                    ItemData.Item itemData = new ItemData.Item();
                    Common.UpdateHeroEqItem(itemData, eqItemNode);
                    GameData._itemData.Add(itemData);

                    HeroData.Hero heroData = GameData._heroData.GetHeroData(itemData._heroId);
                    // Passing false applies the bonus; HeroUnequip passes true to take it off.
                    heroData.AddItemBonus(itemData, false);
                }
            }

            // The list is sorted here with ItemData.Item.Sort and again at the end with
            // SortItemListComparer, so the final order is the comparer's.
            ItemData.Item.Sort(GameData._itemData._eqItemDataList);

            Util.Assert(GameData._itemData._itemUpgradeConfig._coolTimeResetConfigList.Count == 0);
            Util.Assert(GameData._itemData._itemUpgradeConfig._upgradeConfigList.Count == 0);
            GameData._itemData._itemUpgradeConfig._coolTimeResetConfigList.Clear();
            GameData._itemData._itemUpgradeConfig._upgradeConfigList.Clear();

            // item_upgrade_config (강화 관련 설정들)
            XmlNode itemUpgradeConfigNode = resNode["item_upgrade_config"];

            // item_upgrade_config (강화 관련 설정들) - option_cost
            XmlNode optionCostNode = itemUpgradeConfigNode["option_cost"];
            // Each of the pray1, pray2, pray3 and protect options must be present; if one is
            // missing, SelectSingleNode returns null and the attribute read throws.
            GameData._itemData._itemUpgradeConfig._pray1Gold = System.Convert.ToInt32(optionCostNode.SelectSingleNode("./option[@name='pray1']").Attributes["gold"].Value);
            GameData._itemData._itemUpgradeConfig._pray2Gold = System.Convert.ToInt32(optionCostNode.SelectSingleNode("./option[@name='pray2']").Attributes["gold"].Value);
            GameData._itemData._itemUpgradeConfig._pray3Gold = System.Convert.ToInt32(optionCostNode.SelectSingleNode("./option[@name='pray3']").Attributes["gold"].Value);
            GameData._itemData._itemUpgradeConfig._protectGold = System.Convert.ToInt32(optionCostNode.SelectSingleNode("./option[@name='protect']").Attributes["silver"].Value);
            
            // item_upgrade_config (강화 관련 설정들) - cooltime
            XmlNode cooltimeNode = itemUpgradeConfigNode["cooltime"];

            // 쿨타임 기본 정보
            ItemUpgradeConfig.CoolTimeResetConfig coolTimeResetConfig = new ItemUpgradeConfig.CoolTimeResetConfig();

            // The cooltime node and its gold attribute are optional. The config is added either
            // way, keeping its starting gold when the attribute is absent, so the cleared list
            // ends with exactly one entry.
            if (cooltimeNode != null && cooltimeNode.Attributes["gold"] != null)
                coolTimeResetConfig._gold = System.Convert.ToInt32(cooltimeNode.Attributes["gold"].Value);
            {
                // One cooldown reset config, priced by the cooltime node's gold.
                GameData._itemData._itemUpgradeConfig._coolTimeResetConfigList.Add(coolTimeResetConfig);
            }

            Util.Assert(!GameData._itemData._eqItemDataListReceived);
            GameData._itemData._eqItemDataListReceived = true;
            GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());

            Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.UpdateItemList, null);
        }
    }
}
