/*
 * Builds the battle start request. After the header and ComposeNodes comes node_battle_start, with
 * the turn, the node as "pathId:nodeNo" and an optional dicecontrol. ProcessOutput accepts two
 * reply types and forwards a success as NodeBattleStartOutput.
 */
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Starts the battle of a monster node in the adventure dungeon; the moves not yet sent go first.
    /// </summary>
    public class NodeBattleStart
    {
        public static XmlDocument MakeInput(int turnNo, DgNode.NodeId monsterNodeId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "node_battle_start_input", true, true);
            Common.ComposeNodes(inputDoc, rootNode);

            XmlElement startNode = rootNode.AppendChild(inputDoc.CreateElement("node_battle_start")) as XmlElement;
            startNode.SetAttribute("turn", turnNo.ToString());
            // For example, path 2, node 5 gives pos="2:5".
            startNode.SetAttribute("pos", string.Format("{0}:{1}", monsterNodeId._pathId, monsterNodeId._nodeNo));

            // Only the last entry of the dungeon's dice control list is read. It is written only
            // when positive, so zero or less sends no attribute.
            int diceControl = (int)Pj1._dungeon._diceControlList[Pj1._dungeon._diceControlList.Count - 1];
            if (diceControl > 0)
            {
                startNode.SetAttribute("dicecontrol", diceControl.ToString());
            }

            return inputDoc;
        }

        // Also handles node_battle_output; NeBattle reads node_battle_start/battle_sequence from the reply.
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            string type = rootNode.Attributes.GetNamedItem("type").Value;
            // Either reply type takes the same path below.
            Util.Assert(type == "node_battle_start_output" || type == "node_battle_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.NodeBattleStartOutput, outputDoc);
            }
            else
            {
                // Uses the type already read rather than the attribute again.
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", type, resultValue));
            }
        }
    }
}
