/*
 * Sells one hero picture by its pic_id. The request and reply use the heropic2_sell type names,
 * and the reply check must match them. On success the user node refreshes user info and the full
 * reply goes to the HeropicSellOutput event. On failure a popup shows a short message for the
 * three known codes and a generic one otherwise.
 */
using System.Xml;

namespace Protocol
{
    public class HeropicSell
    {
        public static XmlDocument MakeInput(string picId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "heropic2_sell_input", true, true);
            XmlElement item = resNode.AppendChild(inputDoc.CreateElement("heropic_sell")) as XmlElement;

            item.SetAttribute("pic_id", picId);
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes.GetNamedItem("type").Value == "heropic2_sell_output");

            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                Common.UpdateUserInfo(resNode["user"]);
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeropicSellOutput, outputDoc);
            }
            else
            {
                string message = string.Empty;

                switch (resultCode)
                {
                    case "invalid":
                        message = "기타 잘못된 경우";
                        break;
                    case "database error":
                        message = "db 에러";
                        break;
                    case "token_failed":
                        message = "인증 실패";
                        break;
                    default:
                        // For unlisted codes the popup text does not include the code itself.
                        message = "Unknown error";
                        break;
                }

                CommonUi.SetDevErrorPopup(message);
            }
        }
    }
}
