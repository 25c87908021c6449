/*
 * Melts equipment items and applies the result. MakeInput builds one of two shapes. While the
 * out-game tutorial is active at server step 5 or below, it advances the step to 6 and sends a
 * tutorial flag with an empty item_melt element, ignoring the passed list. Otherwise it lists each
 * item, by hero id and part when worn or by item id when in stock. ProcessOutput checks the user,
 * refreshes user info, removes the melted items locally unless the tutorial is still below step 6,
 * reports the quest once per melted item and raises ItemExtractOutput.
 */
using System.Xml;
using System.Collections.Generic;

namespace Protocol
{
    public class ItemMelt
    {
        public static XmlDocument MakeInput(List<ItemData.Item> tryItemList)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "item_melt_input", true, true);            
            
            // The step is advanced while the request is built, before any reply, so a later call
            // skips this branch.
            if (Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step <= 5)
            {
                TutorialGlobalData._outGame_Tutorial_Server_Step = 6;

                var param = inputDoc.CreateElement("tutorial");
                param.InnerText = "1";
                var itemMeltNode = resNode.AppendChild(param) as XmlElement;

                var item = resNode.AppendChild(inputDoc.CreateElement("item_melt")) as XmlElement;
            }
            else
            {
                XmlElement itemMeltNode = resNode.AppendChild(inputDoc.CreateElement("item_melt")) as XmlElement;
                for (int nIndex = 0; nIndex < tryItemList.Count; ++nIndex)
                {
                    XmlElement item = itemMeltNode.AppendChild(inputDoc.CreateElement("item")) as XmlElement;

                    ItemData.Item eqItem = tryItemList[nIndex];
                    // Worn items are named by hero and slot part, so a worn item must have a
                    // non-empty part.
                    if (eqItem._heroId != 0)
                    {
                        Util.Assert(eqItem._part.Length > 0);
                        item.SetAttribute("hero_id", eqItem._heroId.ToString());
                        item.SetAttribute("part", eqItem._part);
                    }
                    else
                    {
                        item.SetAttribute("id", eqItem._id.ToString());
                    }
                }
            }

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes["type"].Value == "item_melt_output");

            if (resNode["user"] != null)
            {
                Protocol.Common.CheckUserId(resNode["user"]);
            }

            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                Common.UpdateUserInfo(resNode["user"]);
                
                // Taken together, the two branches skip item removal only when a tutorial manager
                // exists and the step is below 6. MakeInput sets the step to 6, so a tutorial melt
                // built there still has its items removed.
                if (Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step >= 6)
                {
                    Common.UpdateDestroyEqItem(resNode.SelectNodes("./item_melt/item"));
                }
                else if (Pj1._tutorialMgr == null)
                {
                    Common.UpdateDestroyEqItem(resNode.SelectNodes("./item_melt/item"));
                }

                XmlNodeList itemList = resNode.SelectNodes("./item_melt/item");
                for (int nIndex = 0; nIndex < itemList.Count; ++nIndex)
                {
                    // The quest is reported once per item node; for example, three melted items
                    // report quest 105 three times.
                    Pj1._dailyQuestMgr.SuccessQuest(105);
                }

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ItemExtractOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup("item_melt_output Failed(" + resultCode + ").");
            }
        }
    }
}
