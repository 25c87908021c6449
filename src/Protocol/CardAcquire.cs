/*
 * Builds the request document for acquiring a card at a dungeon node and handles the server's
 * reply. MakeInput writes the common header, lets Common.ComposeNodes add its shared nodes, then
 * appends a card_acquire element carrying the turn, the node position and, when set, the latest
 * dice-control value. ProcessOutput checks the reply type and, on success, passes the whole reply
 * document on as a CardAcquireOutput game event without updating any data itself. Any other result
 * code opens a developer error popup.
 */
using System.Xml;
using System.Collections.Generic;

namespace Protocol
{
    public class CardAcquire
    {
        static Dictionary<string, int> _statHash;

        public static XmlDocument MakeInput(int turnNo, DgNode.NodeId catchNodeId)
        {
            XmlDocument inputDoc = new XmlDocument();

            XmlNode methodNode = Common.WriteInputHeader( inputDoc, "card_acquire_input", true, true );

            Common.ComposeNodes(inputDoc, methodNode);

            // <card_acquire turn="turnNo" pos="pathid:nodeno">
            XmlElement charUse = methodNode.AppendChild(inputDoc.CreateElement("card_acquire")) as XmlElement;
            charUse.SetAttribute("turn", turnNo.ToString());
            // The position is written as pathId:nodeNo, so path 3, node 12 becomes pos="3:12".
            charUse.SetAttribute("pos", string.Format("{0}:{1}", catchNodeId._pathId, catchNodeId._nodeNo));

                // Only the last entry of the dice-control list is sent; the list must hold at
                // least one entry, or indexing Count - 1 throws.
                int diceControlValue = (int)Pj1._dungeon._diceControlList[Pj1._dungeon._diceControlList.Count - 1];
                // The attribute is left out when the value is zero or negative, so only a positive
                // value reaches the server.
                if (diceControlValue > 0) {
                    charUse.SetAttribute("dicecontrol", diceControlValue.ToString());
                }

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            // header
            XmlNode methodNode = outputDoc.DocumentElement;
            Util.Assert(methodNode.Attributes.GetNamedItem("type").Value == "card_acquire_output");

            // The result code is the text of the first child of <result>; if that element is
            // missing, this line throws a NullReferenceException.
            string resultValue = methodNode["result"].FirstChild.Value;
            if ( resultValue == "success" ) {
                Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.CardAcquireOutput, outputDoc );
            } 
            else {
                string strErrorMessage = string.Empty;
                switch ( resultValue ) {
                case "token_failed":
                    strErrorMessage = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                    break;
                case "invalid":
                    strErrorMessage = "invalid : 잘못된 배틀 노드 번호 등의 잘못된 파라미터"; 
                    break;
                default :
                    strErrorMessage = "Unkonwn Result Code. " + resultValue;
                    break;
                }

                CommonUi.SetDevErrorPopup(strErrorMessage);
            }
        }
    }
}
