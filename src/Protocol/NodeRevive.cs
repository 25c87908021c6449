/*
 * Builds the hero revive request and routes its reply three ways. Success raises NodeReviveOutput
 * with the reply, no_gold shows message box 7, and any other result shows a developer error popup.
 */
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Revives a fallen hero in the dungeon for gold.
    /// </summary>
    public class NodeRevive
    {
        public static XmlDocument MakeInput(string heroId, string gold)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "node_revive_input", true, true);

            XmlElement reviveNode = rootNode.AppendChild(inputDoc.CreateElement("node_revive")) as XmlElement;
            // Hero id and gold are strings from the caller, written as given with no parsing or
            // check.
            reviveNode.SetAttribute("hero_id", heroId);
            reviveNode.SetAttribute("gold", gold);

            return inputDoc;
        }

        // The listeners take the gold off locally and read heroes/hero (id, hp, hp_max, sp or mp).
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "node_revive_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                // Nothing is stored here; the listeners apply the revive.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.NodeReviveOutput, outputDoc);
            }
            else if (resultValue == "no_gold")
            {
                // The same box NodeBattleRetry shows for no_gold; no event is raised, so listeners
                // get nothing for this case.
                CommonUi._basicMsgBox.Activate(null, 7);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
