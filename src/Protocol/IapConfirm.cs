/*
 * Confirms an in-app gold purchase with the server. MakeInput sends the store platform and gold
 * amount as attributes, and the transaction receipt as the text of a child element, which
 * XmlDocument escapes when it is written. On success the reply's only local effect is the
 * GoldBuyOutput event, which receives the whole document. Failures show a popup with a message for
 * the known codes and the raw code otherwise.
 */
using System.Xml;

namespace Protocol
{
    public class IapConfirm
    {
        public static XmlDocument MakeInput(string platform, string gold, string tran)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "iap_confirm_input", true, true);
            XmlElement backpackNode = resNode.AppendChild(inputDoc.CreateElement("iap_confirm")) as XmlElement;
            backpackNode.SetAttribute("platform", platform);
            backpackNode.SetAttribute("gold", gold);
            XmlElement transNode = backpackNode.AppendChild(inputDoc.CreateElement("transaction_receipe")) as XmlElement;
            // The receipt text is passed through as given; an empty string yields an empty
            // element.
            transNode.InnerText = tran;

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes.GetNamedItem("type").Value == "iap_confirm_output");

            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.GoldBuyOutput, outputDoc);
            }
            else
            {
                string message = string.Empty;

                switch (resultCode)
                {
                    case "invalid":
                        message = "invalid : 기타잘못된 경우";
                        break;
                    case "token_failed":
                        message = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;
                    case "invalid_gold":
                        message = "잘못된 금화 액수";
                        break;
                    default:
                        message = "Unkonwn Result Code. " + resultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(message);
            }
        }
    }
}
