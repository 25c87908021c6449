/*
 * Builds the request that starts a battle against a chosen opponent, and handles the server's
 * reply. MakeInput gets its header from Common.WriteInputHeader and adds the player's team under
 * the user element, the opponent's nid and, when given, a revenge match id. ProcessOutput checks
 * the reply type first. On "success" it refreshes user info and then raises PvpBattleOutput with
 * the whole document. Any other result code picks a developer popup text and raises no game event.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


namespace Protocol
{
    public class PvpBattle
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        /// <summary>
        /// The header from WriteInputHeader must contain a user element; if it does not,
        /// rootNode["user"] is null and the AppendChild call throws.
        /// </summary>
        public static XmlDocument MakeInput(uint userTeamId, string opponentNid, string revengeMatchId = null)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_battle_input", true, true);

            // user
            XmlElement teamE = rootNode["user"].AppendChild(inputDoc.CreateElement("team")) as XmlElement;
            // The uint is written as a decimal string, so team 7 becomes id="7".
            teamE.SetAttribute("id", userTeamId.ToString());

            //opponent
            XmlElement opponentE = rootNode.AppendChild(inputDoc.CreateElement("opponent")) as XmlElement;
            opponentE.SetAttribute("nid", opponentNid);

            // 2012.12.26 - 복수 목적으로 대전을 시작하는 경우에는 이전 대전의 matchId를 전달해서 복수하고자 하는 이전 대전이라는 정보를 제공해 준다.
            if (revengeMatchId != null && revengeMatchId.Length > 0)
            {
                XmlElement revengeE = rootNode.AppendChild(inputDoc.CreateElement("revenge")) as XmlElement;
                revengeE.SetAttribute("match_id", revengeMatchId);
            }

            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            // GetNamedItem returns null when the type attribute is missing, so a reply without one
            // throws here instead of failing the assertion.
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_battle_output");

            // Reads the text of the result element's first child. A reply with no result element,
            // or an empty one, throws here before any branch runs.
            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // User Stock
                Common.UpdateUserInfo(rootNode["user"]);

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpBattleOutput, outputDoc);
            }
            else
            {
                // Only listed codes get a fixed text. A code not in the list, such as
                // "stock_full", falls to default and shows "Unkonwn Result Code. stock_full".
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
                    case "cannot find an opponent":
                        msg = "cannot find an opponent = 조건에 맞는 대전 상태를 찾을 수 없습니다.";
                        break;
                    case "invalid opponent":
                        msg = "invalid opponent = matchfind 로 찾은 공식적인 대전 상태가 아님...";
                        break;
                    default:
                        msg = "Unkonwn Result Code. " + resultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }

        #endregion
    }
}
