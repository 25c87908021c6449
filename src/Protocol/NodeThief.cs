/*
 * Builds the thief catch request and hands its reply on. After the header and ComposeNodes comes
 * node_thief, with the turn, the node as "pathId:nodeNo" and an optional dicecontrol. A success is
 * forwarded whole as NodeThiefOutput; any other result gives a developer error popup.
 */
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Reports a catch of the thief at the marker's node; the moves not yet sent go first.
    /// </summary>
    public class NodeThief
    {
        public static XmlDocument MakeInput(int turnNo, DgNode.NodeId curNodeId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "node_thief_input", true, true);
            Common.ComposeNodes(inputDoc, rootNode);

            XmlElement thiefNode = rootNode.AppendChild(inputDoc.CreateElement("node_thief")) as XmlElement;
            thiefNode.SetAttribute("turn", turnNo.ToString());
            // For example, path 1, node 12 gives pos="1:12".
            thiefNode.SetAttribute("pos", string.Format("{0}:{1}", curNodeId._pathId, curNodeId._nodeNo));

            // As in the other node requests, only the last dice control entry is read, and it is
            // written only when above zero.
            int diceControl = (int)Pj1._dungeon._diceControlList[Pj1._dungeon._diceControlList.Count - 1];
            if (diceControl > 0)
            {
                thiefNode.SetAttribute("dicecontrol", diceControl.ToString());
            }

            return inputDoc;
        }

        // NeThiefCatch reads thief_event/thief (hp, hp_max, dice) and dice from the reply.
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "node_thief_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                // Nothing is stored here; the listeners apply the reply.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.NodeThiefOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
