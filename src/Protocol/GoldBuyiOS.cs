/*
 * Builds the server request that confirms an iOS gold purchase and applies the server's response.
 * MakeInput writes the product, gold amount, first flag, currency, price and receipt into a
 * gold_buy element. On success ProcessOutput refreshes user info from the returned user node.
 * Otherwise it shows a developer error popup. In both cases it reports the result to
 * HtPurchaseIOS.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{
    //----------------------------------------------------------
    /// @brief ゴールド購入iOS
    //----------------------------------------------------------
    public class GoldBuyiOS {
        //----------------------------------------------------------
        // @brief Send Xml
        //----------------------------------------------------------
        public static XmlDocument MakeInput(string product_id,
                                            string gold,
                                            string first,
                                            string currencyCode,
                                            string price,
                                            string receipt)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode inputNode = Common.WriteInputHeader(xmlDoc, "gold_buy_for_apple_input", true, true);

            XmlElement goldBuyEl = inputNode.AppendChild(xmlDoc.CreateElement("gold_buy")) as XmlElement;
            goldBuyEl.SetAttribute("product_id", product_id);
            // gold and first arrive as strings and are written verbatim as attributes, so the
            // caller must format them.
            goldBuyEl.SetAttribute("gold", gold);
            goldBuyEl.SetAttribute("first", first);
            goldBuyEl.SetAttribute("currency", currencyCode);
            goldBuyEl.SetAttribute("price", price);
            
            XmlElement receiptEl = goldBuyEl.AppendChild(xmlDoc.CreateElement("receipt")) as XmlElement;
            receiptEl.AppendChild(xmlDoc.CreateTextNode(receipt));
            
            return xmlDoc;
        }
        
        //----------------------------------------------------------
        // @brief Recv Xml
        //----------------------------------------------------------
        public static void ProcessOutput(XmlDocument outputDoc) {
            XmlNode outputNode = outputDoc.DocumentElement;
            Util.Assert(outputNode.Attributes.GetNamedItem("type").Value == "gold_buy_for_apple_output");

            // Only the exact string "success" counts as success; the result element must have a
            // child node, since FirstChild is read without a check.
            string result = outputNode["result"].FirstChild.Value;
            if (result == "success") {
                Common.UpdateUserInfo(outputNode["user"]);
            }
            else {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", outputNode.Attributes["type"].Value, result));
            }

            // Called on both branches after any user info update, with the result alone and no
            // contract values.
            HtPurchaseIOS.ProductPayment(result);
        }
    }
}
