/*
 * Applies the server's reply to a hero update. Cherry counts in the user node are synced first,
 * before the result code is read, so they are applied even when the update fails. On success the
 * gold total is replaced if it was sent, and the hero named by the hero node's id is refreshed
 * from that node. An UpdateHero event then carries the hero id. On failure a popup shows a message
 * for the result code, and unknown codes are shown as they came.
 */
using System.Xml;
using System;

namespace Protocol
{
    public class HeroUpdate
    {
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes["type"].Value == "hero_update_output");

            if (resNode["user"] != null)
            {
                XmlNode userNode = resNode["user"];
                // The reply must be for the logged-in user: both nid and sid must match the stored
                // values.
                Util.Assert(resNode["user"].Attributes["nid"].Value == GameData._userData._userNid);
                Util.Assert(resNode["user"].Attributes["sid"].Value == GameData._userData._userSid);

                if (userNode["cherry"] != null)
                {
                    XmlNode cherryNode = userNode["cherry"];
                    // Walks every cherry type from Str to Exp3 in enum order; missing attributes
                    // are skipped and unchanged counts are not written again.
                    for (GameData.Cherry cherryType = GameData.Cherry.Str; cherryType <= GameData.Cherry.Exp3; ++cherryType)
                    {
                        string attrName = GameData.kCherryTypeStrDict[cherryType];
                        if (cherryNode.Attributes[attrName] == null)
                        {
                            continue;
                        }
                        // Convert.ToUInt32 throws on a non-numeric or negative value, so one bad
                        // attribute stops the rest of the sync.
                        uint cherry = Convert.ToUInt32(cherryNode.Attributes[attrName].Value);
                        if (cherry != GameData._userData._cherryCntDict[cherryType])
                        {
                            GameData._userData.SetCherry(cherryType, cherry);
                        }
                    }
                }
            }

            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                // 과실 처리는 서버에서 완전히 끝난 결과이므로 여기서 처리할 필요 없다.
                Util.Assert(resNode["cherry"] == null);

                if (resNode["gold"] != null)
                {
                    // Gold is replaced, not added to, because the reply carries the new total.
                    GameData._userData._gold = Convert.ToInt32(resNode["gold"].InnerText);
                }

                XmlNode heroNode = resNode["hero"];

                uint heroId = Convert.ToUInt32(heroNode.Attributes["id"].Value);
                // The hero must already be loaded locally; the id comes from the reply, not from
                // the request.
                HeroData.Hero heroData = GameData._heroData.GetHeroData(heroId);
                Util.Assert(heroData != null);

                Common.UpdateHeroData(heroData, heroNode);

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.UpdateHero, heroId);
            }
            else
            {
                string message = string.Empty;

                switch (resultCode)
                {
                case "invalid":
                    message = "invalid : 부적합한 파라미터";
                    break;
                case "database_error":
                    message = "database_error : 데이터베이스 연결 등의 문제로 실패";
                    break;
                case "no_potential":
                    message = "no_potential : 잠재력 부족으로 실패";
                    break;
                case "no_cherry":
                    message = "no_cherry : 열매 부족으로 실패";
                    break;
                default:
                    // Unlisted codes keep the code itself in the message; for example, "busy"
                    // gives "Unkonwn Result Code. busy".
                    message = "Unkonwn Result Code. " + resultCode;
                    break;
                }

                CommonUi.SetDevErrorPopup(message);
            }
        }
    }
}
