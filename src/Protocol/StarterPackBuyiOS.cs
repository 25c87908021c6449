/*
 * Confirms an iOS starter pack purchase with the server and applies the reply. MakeInput nests
 * product id, currency, price and receipt under a starter_pack_buy element. On success
 * ProcessOutput increments the local starter pack purchase count, stores an optional marker,
 * activates the marker if it is flagged, and adds each returned message. On failure it shows a
 * developer error popup. Both paths finish by passing the result to HtPurchaseIOS.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
    //----------------------------------------------------------
    /// @brief StarterPack購入iOS課金確定の通信クラス
    //----------------------------------------------------------
    public class StarterPackBuyiOS 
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
            XmlNode inputNode = Common.WriteInputHeader(xmlDoc, "starter_pack_buy_for_apple_input", true, true);

            XmlElement starterPackBuyEl = inputNode.AppendChild(xmlDoc.CreateElement("starter_pack_buy")) as XmlElement;
            starterPackBuyEl.SetAttribute("product_id", product_id);
            starterPackBuyEl.SetAttribute("currency", currencyCode);
            starterPackBuyEl.SetAttribute("price", price);

            XmlElement receiptEl = starterPackBuyEl.AppendChild(xmlDoc.CreateElement("receipt")) as XmlElement;
            receiptEl.AppendChild(xmlDoc.CreateTextNode(receipt));

            return xmlDoc;
        }

        //----------------------------------------------------------
        // @brief Recv Xml
        //----------------------------------------------------------
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode outputNode = outputDoc.DocumentElement;
            Util.Assert(outputNode.Attributes.GetNamedItem("type").Value == "starter_pack_buy_for_apple_output");

            // Only the exact string "success" counts as success.
            string result = outputNode["result"].FirstChild.Value;
            if (result == "success")
            {
                // Incremented locally by one; no count is read from the response.
                ++GameData._userData._starter_pack_purchase_count;

                //マーカー
                XmlNode markerEl = outputNode.SelectSingleNode("starter_pack_buy/marker");
                // The marker is optional; SelectSingleNode returns null when the response has
                // none.
                if (markerEl != null)
                {
                    var marker = new UserData.Marker();
                    marker._code = markerEl.Attributes["code"].Value;
                    // Only the exact value "1" activates the marker; "0", "true" or any other text
                    // leaves it inactive.
                    marker._isActive = markerEl.Attributes["active"].Value == "1" ? true : false;
                    // This expiry is parsed as a double, unlike the integer message dates, so a
                    // fractional value such as "12.5" is accepted.
                    marker._expiredData = Convert.ToDouble(markerEl.Attributes["expired_date"].Value);
                    // Assigned through the indexer by code, so this entry takes the place of any
                    // marker already stored under the same code.
                    GameData._userData._markerDic[marker._code] = marker;

                    // Activation runs only after the marker has been stored under its code.
                    if (marker._isActive)
                    {
                        GameData._userData.ActiveMarker(marker._code);
                    }
                }

                //メッセージ
                XmlNodeList msgElList = outputNode.SelectNodes("starter_pack_buy/messages/message");
                // Each message needs id, expired_date and a title with code, param1 and param2; a
                // missing attribute makes the Value read throw NullReferenceException.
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
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", outputNode.Attributes["type"].Value, result));
            }

            // Reports the result on both branches, after the count, marker and messages are
            // updated.
            HtPurchaseIOS.ProductPayment(result);
        }
    }
}
