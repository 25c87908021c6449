/*
 * Handles the pvp_battle_records_output reply. After asserting the root type, a "success" result
 * passes the whole document to the game manager as PvpRecordOutput. Any other result text is shown
 * in a developer error popup that names the reply type.
 */
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Reply with the PvP battle records.
    /// </summary>
    public class PvpRecord
    {
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_battle_records_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpRecordOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
