/*
 * Sends a coupon code to the server and passes the reply's messages on. MakeInput asserts the code
 * length before writing it as the coupon_id attribute. ProcessOutput forwards every messages
 * element to MessageList and then raises CouponUseOutput, whatever the result value.
 */
using System.Xml;
using UnityEngine;

namespace Protocol
{
    // 쿠폰 사용 요청
    public class CouponUse
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        // couponId : 16자리 쿠폰 번호
        public static XmlDocument MakeInput(string couponId)
        {
            // A null couponId throws on Length before the assert can report.
            Util.Assert(couponId.Length == 16, string.Empty);

            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "coupon_use_input");

            // Paramemeter node
            XmlElement ele = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "coupon_use", string.Empty)) as XmlElement;
            ele.SetAttribute("coupon_id", couponId);

            return inputDoc;
        }

        // 타겟을 지정한 서버의 응답을 처리하는 함수
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;

            // Runs for every result value, not only success, and before the event is raised.
            var messageNodeList = rootNode.SelectNodes("messages");
            MessageList.RecieveMessageList(messageNodeList);

            // Notify
            Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.CouponUseOutput, outputDoc);    
        }
    }
}
