/*
 * Confirms an iOS loser pack purchase with the server and applies the reply. MakeInput wraps
 * product id, currency, price and receipt in a loser_pack_buy element. On success ProcessOutput
 * increments the local loser pack purchase count and adds every returned message to the message
 * list. Otherwise it shows a developer error popup. In both cases it hands the result to
 * HtPurchaseIOS.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
    //----------------------------------------------------------
    /// @brief LoserPack購入iOS課金確定の通信クラス
    //----------------------------------------------------------
    public class LoserPackBuyiOS 
    {
        //----------------------------------------------------------
        // @brief Send Xml
        //----------------------------------------------------------
        public static XmlDocument MakeInput(string product_id,
                                            string currencyCode,
                                            string price,
                                            string receipt
                                            )
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode inputNode = Common.WriteInputHeader(xmlDoc, "loser_pack_buy_for_apple_input", true, true);

            XmlElement loserPackBuyEl = inputNode.AppendChild(xmlDoc.CreateElement("loser_pack_buy")) as XmlElement;
            loserPackBuyEl.SetAttribute("product_id", product_id);
            loserPackBuyEl.SetAttribute("currency", currencyCode);
            loserPackBuyEl.SetAttribute("price", price);

            XmlElement receiptEl = loserPackBuyEl.AppendChild(xmlDoc.CreateElement("receipt")) as XmlElement;
            // The receipt is carried as the text content of its own element rather than as an
            // attribute.
            receiptEl.AppendChild(xmlDoc.CreateTextNode(receipt));

            return xmlDoc;
        }

        //----------------------------------------------------------
        // @brief Recv Xml
        //----------------------------------------------------------
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode outputNode = outputDoc.DocumentElement;
            Util.Assert(outputNode.Attributes.GetNamedItem("type").Value == "loser_pack_buy_for_apple_output");

            string result = outputNode["result"].FirstChild.Value;
            if (result == "success")
            {
                // The count goes up locally by one per successful response; no count is read from
                // the server here.
                ++GameData._userData._loser_pack_purchase_count;

                //メッセージ
                XmlNodeList msgElList = outputNode.SelectNodes("loser_pack_buy/messages/message");
                foreach (XmlNode msgEl in msgElList)
                {
                    MessageNormal msg = new MessageNormal();
                    msg.Type = MsgType.Normal;
                    msg.Id = Convert.ToInt32(msgEl.Attributes["id"].Value);
                    // expired_date is parsed as a 32-bit integer, so "100" becomes 100; a value
                    // outside int range makes Convert.ToInt32 throw OverflowException.
                    msg.Date = Convert.ToInt32(msgEl.Attributes["expired_date"].Value);
                    var titleEl = msgEl["title"];
                    msg.Title = new MsgTitle();
                    msg.Title.Code = Convert.ToInt32(titleEl.Attributes["code"].Value);
                    msg.Title.Param1 = titleEl.Attributes["param1"].Value;
                    msg.Title.Param2 = titleEl.Attributes["param2"].Value;
                    var prizeEl = msgEl["prize"];
                    msg.Prize = new CommonPrize(prizeEl);
                    GameData._messageData.Add(msg);
                }
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", outputNode.Attributes["type"].Value, result));
            }

            // Reports the result on both branches, after the count and messages are updated.
            HtPurchaseIOS.ProductPayment(result);
        }
    }
}
