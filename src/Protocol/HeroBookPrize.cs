/*
 * Claims the reward for one hero book page. MakeInput sends the episode id as
 * herobook_page_prize/page/@id. On success ProcessOutput refreshes the user info from the user
 * element, then updates collected heroes from the herobook_page_prize element, and then raises
 * HeroBookPrizeOutput.
 */
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class HeroBookPrize
    {
        static Dictionary<string, int> _outputMap;

        public static XmlDocument MakeInput(string episodeId)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode header = Common.WriteInputHeader(doc, "herobook_page_prize_input", true, true);

            XmlElement heroBookPrizeElem = header.AppendChild(doc.CreateElement("herobook_page_prize")) as XmlElement;

            XmlElement pageElem = heroBookPrizeElem.AppendChild(doc.CreateElement("page")) as XmlElement;
            // The episode id is sent as the page id; here the two are the same value.
            pageElem.SetAttribute("id", episodeId);

            return doc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "herobook_page_prize_output");

            string result = docElem["result"].FirstChild.Value;
            if (result == "success")
            {
                // The second argument is false here, while HeroDevelopExp calls UpdateUserInfo
                // with only the node.
                Common.UpdateUserInfo(docElem["user"], false);
                // This uses the same setter that HeroBookInfo uses for herobook_info. Unlike
                // HeroBookInfo, no clear is done first here.
                GameData._bookData.SetCollectedHeroInEpisode( docElem["herobook_page_prize"]);

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeroBookPrizeOutput, outputDoc);
            }
            else
            {
                string msg = string.Empty;
                switch (result)
                {
                    case "invalid":
                        msg = "invalid : 기타잘못된 경우";
                        break;
                    case "token_failed":
                        msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;
                    case "database error":
                        msg = "데이터베이스 관련 에러";
                        break;
                    case "invalid_page_id":
                        msg = "complete 단계가 아닌 page 에 보상 요청";
                        break;
                    default:
                        msg = "Unkonwn Result Code. " + result;
                        break;
                }
                CommonUi.SetDevErrorPopup(msg);
            }
        }
    }
}
