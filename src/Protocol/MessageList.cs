/*
 * Builds the mailbox request and applies its reply. A message_list_input request carries only the
 * common header. On a success reply, ProcessOutput empties the mailbox, refills it through
 * RecieveMessageList, stamps the receive time and then raises MessageListOutput with the reply, so
 * listeners see the new list. RecieveMessageList is public because other replies, such as
 * node_exp_output, carry mails too and add them without clearing.
 */
using System;
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Loads the mailbox. The reply lists every mail the player holds, so it replaces the local list.
    /// </summary>
    public class MessageList
    {
        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            Common.WriteInputHeader(inputDoc, "message_list_input", true, true);
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            // The type is checked before anything else in the reply is read.
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "message_list_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                // Clearing first matters because Add skips a mail already held; without it, mails
                // missing from the reply would stay in the list.
                GameData._messageData.Clear();
                RecieveMessageList(rootNode.SelectNodes("messages"));
                // MessageData.CanRequestMsgList waits its interval from this time.
                GameData._messageData.LastRecieveTime = Util.GetUnixTimestampUtcNow(true);
                // Raised only after the list and the time are set.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MessageListOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }

        /// <summary>
        /// Adds every messages/message (id, expired_date, title code/param1/param2, prize) to the
        /// mailbox; a mail already held is skipped by MessageData.Add.
        /// </summary>
        public static void RecieveMessageList(XmlNodeList messagesNodeList)
        {
            // The reply may hold several messages elements; with none, nothing is added.
            foreach (XmlNode messagesNode in messagesNodeList)
            {
                foreach (XmlNode messageNode in messagesNode.SelectNodes("message"))
                {
                    MessageNormal msg = new MessageNormal();
                    msg.Type = MsgType.Normal;
                    // Convert throws on a missing or non-numeric id, which stops the loop partway.
                    msg.Id = Convert.ToInt32(messageNode.Attributes["id"].Value);
                    // The expiry is kept as a 64-bit value.
                    msg.Date = Convert.ToInt64(messageNode.Attributes["expired_date"].Value);

                    XmlNode titleNode = messageNode["title"];
                    msg.Title = new MsgTitle();
                    msg.Title.Code = Convert.ToInt32(titleNode.Attributes["code"].Value);
                    // Both params stay strings; only the code is numeric.
                    msg.Title.Param1 = titleNode.Attributes["param1"].Value;
                    msg.Title.Param2 = titleNode.Attributes["param2"].Value;

                    // CommonPrize parses the prize child element.
                    msg.Prize = new CommonPrize(messageNode["prize"]);
                    GameData._messageData.Add(msg);
                }
            }
        }
    }
}
