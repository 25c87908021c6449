using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Retries a lost adventure node battle for gold.
    /// </summary>
    public class NodeBattleRetry
    {
        public static XmlDocument MakeInput(int turnNo, DgNode.NodeId nodeId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "node_battle_retry_input", true, true);

            // As in the daily retry, only the node position is sent, not the turn.
            XmlElement retryNode = rootNode.AppendChild(inputDoc.CreateElement("node_battle_retry")) as XmlElement;
            retryNode.SetAttribute("pos", string.Format("{0}:{1}", nodeId._pathId, nodeId._nodeNo));

            return inputDoc;
        }

        // The event carries the gold left after the retry (user/gold), or -1 when the retry failed.
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "node_battle_retry_output", string.Empty);

            int remainedGold = -1;
            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                XmlNode userNode = rootNode["user"];
                Common.CheckUserId(userNode);
                remainedGold = System.Convert.ToInt32(userNode["gold"].FirstChild.Value);
            }
            else if (resultValue == "no_gold")
            {
                // Not enough gold: the user popup alone, no event.
                CommonUi._basicMsgBox.Activate(null, 7);
                return;
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }

            Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.NodeBattleRetryOutput, remainedGold);
        }
    }
}
