/*
 * Builds the item upgrade request and applies its result. MakeInput writes the payment amounts, an
 * on/off flag for each of four material slots, and the target item. ProcessOutput first checks any
 * returned user against the local nid and sid. On success it updates each upgraded item and any
 * destroyed items. It raises ItemUpgradeOutput whatever the result code.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
    public class ItemUpgrade
    {
        public static XmlDocument MakeInput(ItemData.Item tryItem, ItemEnchantMaterialPopup.Material[] mats, int silver = 0, int gold = 0)
        {
            XmlDocument inputDoc = new XmlDocument();

            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "item_upgrade_input", true, true);
            
            // attrib
            XmlElement upgradeItemNode = inputNode.AppendChild(inputDoc.CreateElement("item_upgrade")) as XmlElement;
            upgradeItemNode.SetAttribute("equip_item", tryItem._heroId != 0 ? "1" : "0");
            upgradeItemNode.SetAttribute("silver", silver.ToString());
            upgradeItemNode.SetAttribute("gold", gold.ToString());

            // All four keys are always written: 1 if any non-null material carries that key,
            // otherwise 0. For example, mats holding only pray2 give pray1=0, pray2=1, pray3=0 and
            // protect=0. Materials with any other key are not sent.
            string[] matKeys = { "pray1", "pray2", "pray3", "protect" };
            for (int i = 0; i < matKeys.Length; i++) 
            {
                bool isAdded = false;
                for (int j = 0; j < mats.Length; j++) 
                {
                    if (mats[j] != null && mats[j].Key == matKeys[i]) {
                        upgradeItemNode.SetAttribute(mats[j].Key, "1");
                        isAdded = true;
                        break;
                    }
                }
                if (!isAdded) {
                    upgradeItemNode.SetAttribute(matKeys[i], "0");
                }
            }

            XmlElement itemNode = upgradeItemNode.AppendChild(inputDoc.CreateElement("item")) as XmlElement;
            // Equipped items, those with a nonzero hero id, also send hero_id and part, and part
            // must be non-empty.
            if (tryItem._heroId != 0) {
                Util.Assert(tryItem._part.Length > 0, string.Empty);
                itemNode.SetAttribute("hero_id", tryItem._heroId.ToString());
                itemNode.SetAttribute("part", tryItem._part);
            }
            itemNode.SetAttribute("id", tryItem._id.ToString());

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode navi = outputDoc.DocumentElement;
            Util.Assert(navi.Attributes["type"].Value == "item_upgrade_output", string.Empty);

            // The nid and sid checks run only when a user node is present, and they run before the
            // result code is read.
            if (navi["user"] != null) // 충돌 방지
            {
                Util.Assert(navi["user"].Attributes["nid"].Value == GameData._userData._userNid, string.Empty);
                Util.Assert(navi["user"].Attributes["sid"].Value == GameData._userData._userSid, string.Empty);
            }
            
            string resultCode = navi["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // soma update
                Common.UpdateUserInfo(navi["user"]);
                
                XmlNodeList nodeList = navi.SelectNodes("./item_upgrade/item");
                foreach (XmlNode node in nodeList)
                {
                    uint itemId = Convert.ToUInt32(node.Attributes["id"].Value);
                    ItemData.Item item = GameData.GetEqItemData(itemId);
                    Common.UpdateUpgradeEqItem(item, node);
                }
                
                Common.UpdateDestroyEqItem(navi.SelectNodes("./item_destroy/item"));
            }
            else if (resultCode != "cooltime limit")
            {
                CommonUi.SetDevErrorPopup("item_upgrade_output Failed(" + resultCode + ").");
            }
            // The event fires for every result, including cooltime limit, which shows no popup
            // above. Listeners must read the result from the document themselves.
            Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ItemUpgradeOutput, outputDoc);
        }
    }
}
