/*
 * Builds the cooltime_reset request for the item-upgrade cooldown and handles the reply. MakeInput
 * works out the seconds left and asks GetCooltimeResetGold for a price, then writes both onto one
 * cooltime element named item_upgrade. ProcessOutput checks the returned user identity when
 * present and refreshes user info on success, or shows a developer error popup otherwise. In both
 * cases it raises CooltimeResetOutput with the whole reply.
 */
using System.Xml;
using UnityEngine;

namespace Protocol
{
    //####################################
    // 남은 시간 리셋 (cooltime_reset)
    //####################################
    public class CooltimeReset
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();

            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "cooltime_reset_input");

            // 계산된 리셋 금화 구하기
            int remainedCooltime = (int)Mathf.Max((float)(GameData._itemData._itemUpgradeCoolTimeTargetTime - Util.GetUnixTimestampUtcNow()), 0f);
            int resetGold = GetCooltimeResetGold(remainedCooltime);

            // Paramemeter node
            XmlElement xmlCoolTimeReset = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "cooltime_reset", string.Empty)) as XmlElement;

            // cooltime
            XmlElement xmlCoolTime = (((XmlNode)xmlCoolTimeReset).AppendChild(inputDoc.CreateElement(string.Empty, "cooltime", string.Empty)) as XmlElement);

            xmlCoolTime.SetAttribute("name", "item_upgrade");
            xmlCoolTime.SetAttribute("sec", remainedCooltime.ToString());
            xmlCoolTime.SetAttribute("gold", resetGold.ToString());

            return inputDoc;
        }

        // 리셋 금화 리턴
        public static int GetCooltimeResetGold(int remainedCooltime)
        {
            int guideHour = 0;

            // Returns the _gold of the first entry in the reset config list, so the list's order
            // alone sets the price. An empty list falls through to the assert and returns 0.
            foreach (ItemUpgradeConfig.CoolTimeResetConfig config in GameData._itemData._itemUpgradeConfig._coolTimeResetConfigList)
            {

                return config._gold;
            }

            Util.Assert(false, string.Empty);

            return 0;
        }

        // 타겟을 지정한 서버의 응답을 처리하는 함수
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            // The nid and sid are checked against the logged-in user only when the reply carries a
            // user element.
            if (rootNode["user"] != null)
            {
                Util.Assert(rootNode["user"].Attributes["nid"].Value == GameData._userData._userNid, string.Empty);
                Util.Assert(rootNode["user"].Attributes["sid"].Value == GameData._userData._userSid, string.Empty);
            }

            string resultValue = rootNode["result"].FirstChild.Value;
            // Success and failure both reach the event below, so listeners must read the result
            // from the document themselves.
            if (resultValue == "success")
            {                
                Common.UpdateUserInfo(rootNode["user"]);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }

            // Notify
            Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.CooltimeResetOutput, outputDoc);
        }
    }
}
