/*
 * Builds the request that reports an iOS Gechard purchase to the server and applies the server's
 * reply to game data. MakeInput stores the product id in the static productId field. ProcessOutput
 * reads that field back, so each ProcessOutput must follow its own MakeInput, with no other
 * Gechard purchase started in between. On success it marks the package sold out, sets skin, food
 * and hero pick data, and adds the returned messages. On failure it shows a developer error popup.
 * Both paths end by reporting to HtPurchaseIOS and clearing productId.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
    //----------------------------------------------------------
    /// @brief Gechard購入iOS課金確定の通信クラス
    //----------------------------------------------------------
    public class GechardBuyiOS 
    {
        /// <summary>
        /// Carries the product id from MakeInput to ProcessOutput, and is reset at the end of
        /// ProcessOutput.
        /// </summary>
        private static string productId = string.Empty;
        //----------------------------------------------------------
        // @brief Send Xml
        //----------------------------------------------------------
        public static XmlDocument MakeInput(string product_id,
                                            string currencyCode,
                                            string price,
                                            string receipt
                                            )
        {
            // ProcessOutput uses this stored value rather than reading a product id from the
            // response.
            productId = product_id;

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode inputNode = Common.WriteInputHeader(xmlDoc, "gechard_buy_for_apple_input", true, true);

            XmlElement gechardBuyEl = inputNode.AppendChild(xmlDoc.CreateElement("gechard_buy")) as XmlElement;
            gechardBuyEl.SetAttribute("product_id", product_id);
            gechardBuyEl.SetAttribute("currency", currencyCode);
            gechardBuyEl.SetAttribute("price", price);

            XmlElement receiptEl = gechardBuyEl.AppendChild(xmlDoc.CreateElement("receipt")) as XmlElement;
            receiptEl.AppendChild(xmlDoc.CreateTextNode(receipt));

            return xmlDoc;
        }

        //----------------------------------------------------------
        // @brief Recv Xml
        //----------------------------------------------------------
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode outputNode = outputDoc.DocumentElement;
            Util.Assert(outputNode.Attributes.GetNamedItem("type").Value == "gechard_buy_for_apple_output");

            // Reads the text of result's first child; any value other than the exact string
            // "success" takes the error branch.
            string result = outputNode["result"].FirstChild.Value;
            // These stay 0 unless SettingSkinData sets them, so a failed purchase reports zero
            // contract date and days.
            uint contractDate = 0;
            int contractDays = 0;

            if (result == "success")
            {
                //購入したパッケージを売り切れに
                var package = GameData._limitedSaleDataGechard.GetPackageFromPID(productId);
                // A product id with no matching package is skipped rather than treated as an
                // error.
                if (package != null)
                {
                    package.SoldOut = true;
                }

                //スキン情報の設定
                GechardBuyStep.SettingSkinData(productId, out contractDate, out contractDays);

                //食料支給
                XmlNode foodEl = outputNode.SelectSingleNode("gechard_buy/daily_food");
                // daily_food and daily_heropic are optional; SelectSingleNode returns null when
                // the path does not match, and that supply is left untouched.
                if (foodEl != null)
                {
                    GechardBuyStep.SetFoodSupplyContractData(foodEl);
                }

                //ヒーローピック支給
                XmlNode heropicEl = outputNode.SelectSingleNode("gechard_buy/daily_heropic");
                if (heropicEl != null)
                {
                    GechardBuyStep.SetHeroPicSupplyContractData(heropicEl);
                }

                //メッセージ
                XmlNodeList msgElList = outputNode.SelectNodes("gechard_buy/messages/message");
                // With no messages SelectNodes gives an empty list and nothing is added. Each
                // message needs id, expired_date and a title with code, param1 and param2, or a
                // read throws; id="42" becomes Id 42.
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

            // Runs on both branches after game data is updated, with the contract values from
            // SettingSkinData.
            HtPurchaseIOS.ProductPayment(result, contractDate, contractDays);
            // Cleared so a later response cannot reuse this purchase's product id.
            productId = string.Empty;
        }
    }
}
