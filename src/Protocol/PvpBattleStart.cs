/*
 * Starts a battle with the player's chosen team and handles the reply. MakeInput adds the team id
 * under the header's user element. ProcessOutput has three outcomes. On success it refreshes user
 * info and raises PvpBattleStartOutput. A ticket shortage shows a player message box and requests
 * fresh event info. Any other code shows a developer popup.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpBattleStart
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        /// <summary>
        /// The id string is written exactly as given, with no parsing. As in PvpBattle, the header
        /// must include a user element.
        /// </summary>
        public static XmlDocument MakeInput(string userTeamId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_battle_start_input", true, true);

            XmlElement teamE = rootNode["user"].AppendChild(inputDoc.CreateElement("team")) as XmlElement;
            teamE.SetAttribute("id", userTeamId);
                 
            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_battle_start_output");


            // user
            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // User info is refreshed before the event so that handlers see the updated values.
                Common.UpdateUserInfo(rootNode["user"]);

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpBattleStartOutput, outputDoc);
            }
            else if(resultCode == "not_enough_pvp_ticket")
            {
                // This code is kept out of the switch because it goes to the player through the
                // basic message box, not the developer popup, and it raises no game event.
                CommonUi._basicMsgBox.Activate(null, 52);   // "대전권 부족"
                // Refreshes event info through ForegroundMgr after the shortage message.
                ForegroundMgr.Instance.RequestEventInfo();
                return;
            }
            else
            {
                string msg = string.Empty;
                switch (resultCode)
                {
                    case "invalid":
                        msg = "invalid : 비정상 입력값";
                        break;
                    case "token_failed":
                        msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;
                    case "database error":
                        msg = "database error = 데이터베이스 관련 에러";
                        break;
                    case "no gold":
                        msg = "no gold = 복수 모드일 때 복수에 필요한 금화가 부족할 때";
                        break;
                    // invalid_target shows up when the opponent did not come from the target list
                    // request handled in PvpTargetList.
                    case "invalid_target":
                        msg = "battle_target_list 에서 전달된 대전 상대가 아님";
                        break;
                    case "stock_full":
                        msg = "창고가 가득참";
                        break;
                    default:
                        msg = "Unkonwn Result Code. " + resultCode;
                        break;
                }

                // The popup is the only failure path here: the game event is raised only on
                // success.
                CommonUi.SetDevErrorPopup(msg);
            }
        }

        #endregion
    }
}
