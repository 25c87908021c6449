/*
 * Builds a card gamble request that carries a silver cost and handles the reply. On success the
 * user info and card counts are updated from the reply before CardGambleOutput is raised, so
 * handlers already see the new values.
 */
using System.Xml;

namespace Protocol
{
    public class CardGamble
    {
        public static XmlDocument MakeInput(int cost)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode methodNode = Common.WriteInputHeader(inputDoc, "card_gamble_input", true, true);

            XmlElement buyGrade = methodNode.AppendChild(inputDoc.CreateElement("card_gamble")) as XmlElement;
                     // The cost is sent as-is, so a cost of 500 becomes silver="500".
                     buyGrade.SetAttribute("silver", cost.ToString());
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode methodNode = outputDoc.DocumentElement;
            Util.Assert(methodNode.Attributes.GetNamedItem("type").Value == "card_gamble_output");

            string resultValue = methodNode["result"].FirstChild.Value;
            if( resultValue == "success" ) {
                Common.UpdateUserInfo( methodNode["user"], false );
                Common.UpdateCardCntTable( methodNode.SelectNodes("./card_gamble/card") );
                     
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.CardGambleOutput, outputDoc);
            } else {
                // For result "invalid" the popup reads "card_gamble_output Error", a blank line,
                // then "invalid".
                CommonUi.SetDevErrorPopup( string.Format("{0} Error\n\n{1}", methodNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
