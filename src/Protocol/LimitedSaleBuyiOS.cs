/*
 * Sends the iOS receipt for a limited-sale purchase to the server and applies the response.
 * MakeInput nests product id, currency, price and the receipt text in a limited_sale_buy element.
 * On success ProcessOutput copies the sale's start date, end date and purchase count into the
 * limited-sale data and adds each returned message. It then raises the LimitedSaleBuyStep3Output
 * game event with the whole response. On failure it shows a developer error popup. Either way it
 * ends by reporting the result to HtPurchaseIOS.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
    //----------------------------------------------------------
    /// @brief リミテッドセール購入確定の通信クラス
    //----------------------------------------------------------
    public class LimitedSaleBuyiOS 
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
            XmlNode inputNode = Common.WriteInputHeader(xmlDoc, "limited_sale_buy_for_apple_input", true, true);

            XmlElement limitedSaleBuyEl = inputNode.AppendChild(xmlDoc.CreateElement("limited_sale_buy")) as XmlElement;
            limitedSaleBuyEl.SetAttribute("product_id", product_id);
            limitedSaleBuyEl.SetAttribute("currency", currencyCode);
            limitedSaleBuyEl.SetAttribute("price", price);

            XmlElement receiptEl = limitedSaleBuyEl.AppendChild(xmlDoc.CreateElement("receipt")) as XmlElement;
            receiptEl.AppendChild(xmlDoc.CreateTextNode(receipt));

            return xmlDoc;
        }

        //----------------------------------------------------------
        // @brief Recv Xml
        //----------------------------------------------------------
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode outputNode = outputDoc.DocumentElement;
            Util.Assert(outputNode.Attributes.GetNamedItem("type").Value == "limited_sale_buy_for_apple_output");

            // Any result text other than "success" takes the error branch.
            string result = outputNode["result"].FirstChild.Value;

            if (result == "success")
            {
                //リミテッドセール
                XmlNode limitedSaleEl = outputNode.SelectSingleNode("limited_sale_buy/limited_sale");
                GameData._limitedSaleData.StartDate = Convert.ToInt32(limitedSaleEl.Attributes["start_date"].Value);
                GameData._limitedSaleData.EndDate = Convert.ToInt32(limitedSaleEl.Attributes["end_date"].Value);
                // The purchase count comes from the server and replaces the local value rather
                // than incrementing it.
                GameData._limitedSaleData.CurPurchaseCount = Convert.ToInt32(limitedSaleEl.Attributes["cur_purchase_count"].Value);

                //メッセージ
                XmlNodeList msgElList = outputNode.SelectNodes("limited_sale_buy/messages/message");
                // Each message becomes a normal message; a missing attribute or a non-numeric id,
                // expired_date or code makes the reads throw.
                foreach (XmlNode msgEl in msgElList)
                {
                    MessageNormal msg = new MessageNormal();
                    msg.Type = MsgType.Normal;
                    msg.Id = Convert.ToInt32(msgEl.Attributes["id"].Value);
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

                // Raised only on success, after the sale data and messages are stored, so event
                // handlers see the updated data.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.LimitedSaleBuyStep3Output, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", outputNode.Attributes["type"].Value, result));
            }

            // Reports the result whether or not the purchase succeeded.
            HtPurchaseIOS.ProductPayment(result);
        }
    }
}
