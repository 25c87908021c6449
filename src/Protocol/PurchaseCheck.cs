using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Asks at login for the purchases the server has verified but not yet granted.
    /// </summary>
    public class PurchaseCheck
    {
        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            Common.WriteInputHeader(inputDoc, "purchase_check_input", true, true);
            return inputDoc;
        }

        // PurchaseCheckProcessor replays each purchase_check/purchase (developer_payload, product_id)
        // through step3.
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "purchase_check_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PurchaseCheckOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
