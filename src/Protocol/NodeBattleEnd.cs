/*
 * Builds the end-of-battle request and hands its reply on. The header is followed by the db CRC
 * code, then a node_battle_end element. ProcessOutput checks the reply type and raises
 * NodeBattleEndOutput with the whole reply on success, or shows a developer error popup otherwise.
 */
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Ends an adventure node battle. Util.RequestWww sends node_battle_end gzip-compressed.
    /// </summary>
    public class NodeBattleEnd
    {
        public static XmlDocument MakeInput(XmlDocument battleInitDoc, XmlDocument userSelRtsDoc, XmlDocument battleResultDoc, bool isGiveup)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "node_battle_end_input", true, true);
            // Written before node_battle_end, so the CRC element comes first under the root.
            Common.WriteDbCrcCode(inputDoc, rootNode);

            XmlElement battleEndNode = rootNode.AppendChild(inputDoc.CreateElement("node_battle_end")) as XmlElement;
            // A give-up sends lose="1" alone; the battle documents are then not read and may be null.
            if (isGiveup)
            {
                battleEndNode.SetAttribute("lose", "1");
            }
            else
            {
                battleEndNode.SetAttribute("lose", "0");
                // ImportNode with deep true copies each whole tree into inputDoc, since a node
                // from another document cannot be appended directly. The order is init, then user
                // selections, then result.
                battleEndNode.AppendChild(inputDoc.ImportNode(battleInitDoc.DocumentElement, true));
                battleEndNode.AppendChild(inputDoc.ImportNode(userSelRtsDoc.DocumentElement, true));
                battleEndNode.AppendChild(inputDoc.ImportNode(battleResultDoc.DocumentElement, true));
            }

            return inputDoc;
        }

        // BtBattleEndProtocolState reads dice and node_battle_end/battle_result from the reply.
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "node_battle_end_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                // The whole reply goes to the listeners; nothing is stored here.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.NodeBattleEndOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
