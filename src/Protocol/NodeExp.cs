/*
 * Builds the experience node request and applies its reply. After the header and ComposeNodes
 * comes node_exp, with the turn, the node as "pathId:nodeNo" and an optional dicecontrol. A
 * success updates user info, adds any mails the reply carries, then raises NodeExpOutput.
 */
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Reports the experience node the marker stopped on; the moves not yet sent go first.
    /// </summary>
    public class NodeExp
    {
        public static XmlDocument MakeInput(int turnNo, DgNode.NodeId curNodeId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "node_exp_input", true, true);
            Common.ComposeNodes(inputDoc, rootNode);

            XmlElement expNode = rootNode.AppendChild(inputDoc.CreateElement("node_exp")) as XmlElement;
            expNode.SetAttribute("turn", turnNo.ToString());
            expNode.SetAttribute("pos", string.Format("{0}:{1}", curNodeId._pathId, curNodeId._nodeNo));

            // Only the last dice control entry counts, and it is sent only when positive.
            int diceControl = (int)Pj1._dungeon._diceControlList[Pj1._dungeon._diceControlList.Count - 1];
            if (diceControl > 0)
            {
                expNode.SetAttribute("dicecontrol", diceControl.ToString());
            }

            return inputDoc;
        }

        // The user node is optional; NeExp reads user/level and grows the heroes itself.
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "node_exp_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                // Runs before the event, so listeners see the updated user values.
                Common.UpdateUserInfo(rootNode["user"]);
                // Mails here are added to the current mailbox without clearing it; with no
                // messages element, nothing changes.
                MessageList.RecieveMessageList(rootNode.SelectNodes("messages"));
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.NodeExpOutput, outputDoc);
            }
            else
            {
                // On failure, neither the user info nor the mailbox is touched.
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
