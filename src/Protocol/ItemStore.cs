/*
 * Requests the item store contents, optionally paying gold to reset the store's cooldown, and
 * stores the returned list. The reset price that MakeInput sends is the _resetGold value that
 * ProcessOutput last read from item_store_config. A successful store reply must therefore arrive
 * before a reset request can pass its positive-price assertion.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
    public class ItemStore
    {
        public static XmlDocument MakeInput(bool isCooltimeReset)
        {
            XmlDocument inputDoc = new XmlDocument();

            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "item_store_input", true, true);

            // A reset adds a cooltime_reset/cooltime element named item_store_update carrying the
            // current reset price as gold. Without a reset, the request holds only the header.
            if (isCooltimeReset)
            {
                string cooltimeName = "item_store_update";
                XmlElement cooltimeNode1 = inputNode.AppendChild(inputDoc.CreateElement("cooltime_reset")) as XmlElement;
                XmlElement cooltimeNode2 = cooltimeNode1.AppendChild(inputDoc.CreateElement("cooltime")) as XmlElement;
                cooltimeNode2.SetAttribute("name", cooltimeName);

                Util.Assert(GameData._shopItemData._itemNormalData._resetGold > 0, string.Empty);

                cooltimeNode2.SetAttribute("gold", GameData._shopItemData._itemNormalData._resetGold.ToString());
            }
            
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode navi = outputDoc.DocumentElement;
            Util.Assert(navi.Attributes.GetNamedItem("type").Value == "item_store_output", string.Empty);

            string resultCode = navi["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // soma update
                Common.UpdateUserInfo(navi["user"]);
                
                XmlNodeList nodeList = navi.SelectNodes("./item_store/item");
                // The local store list is rebuilt from the returned item nodes.
                GameData._shopItemData._itemNormalData.ResetItemList(nodeList);

                XmlNode cooltime = navi.SelectSingleNode("./item_store_config/cooltime");
                // When the reply has no cooltime config, the price from an earlier reply is kept
                // and must already be above 0.
                if( cooltime != null )
                {
                    Util.Assert( cooltime.Attributes["name"].Value == "item_store_update", string.Empty );
                    // CD리셋할 때 골드 갱신
                    GameData._shopItemData._itemNormalData._resetGold = Convert.ToInt32(cooltime.Attributes["reset_gold"].Value);
                }
                else
                {
                    Util.Assert(GameData._shopItemData._itemNormalData._resetGold > 0, string.Empty);
                }

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ItemStoreOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", navi.Attributes["type"].Value, resultCode));
            }
        }
    }
}
