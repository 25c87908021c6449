/*
 * Handles the pvp_today_reset_output reply. On "success" it refreshes the user info from the
 * reply's user element before raising PvpRetryOutput, so the event's handlers already see the
 * updated user. Any other result goes to a developer error popup.
 */
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Reply to the PvP daily reset (pvp_today_reset), paid in gold.
    /// </summary>
    public class PvpRetry
    {
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_today_reset_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                Common.UpdateUserInfo(rootNode["user"]);
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpRetryOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
