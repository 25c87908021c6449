/*
 * Loads the hero book: which heroes were ever acquired and which are collected per episode. The
 * request has only the header. On success ProcessOutput clears both lists in GameData._bookData,
 * fills them from acquired_person_codes and herobook_info, and only then raises HeroBookInfoOutput
 * so handlers see the new state.
 */
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class HeroBookInfo
    {
        static Dictionary<string, int> _outputMap;

        public static XmlDocument MakeInput()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode header = Common.WriteInputHeader(doc, "herobook_info_input", true, true);
            return doc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "herobook_info_output");

            string result = docElem["result"].FirstChild.Value;
            if (result == "success")
            {
                // 리스트 초기화
                GameData._bookData.ClearPersonCodeList();
                // Clearing first means entries from an earlier reply do not remain alongside the
                // new ones.
                GameData._bookData.ClearCollectedHeroInEpisode();


                // 이전에 받았었던 영웅 pic_id 리스트
                string acquired_person_codes = docElem["acquired_person_codes"].InnerText;
                // The whole text of acquired_person_codes is passed as one string; splitting it is
                // left to SetPersonCodeList.
                GameData._bookData.SetPersonCodeList( acquired_person_codes);

                XmlNode herobook_info_node = docElem["herobook_info"];
                // HeroBookPrize passes the herobook_page_prize element to this same setter, so
                // both elements are read by the same code.
                GameData._bookData.SetCollectedHeroInEpisode( herobook_info_node );


                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeroBookInfoOutput, outputDoc);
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
                    default:
                        msg = "Unkonwn Result Code. " + result;
                        break;
                }
                CommonUi.SetDevErrorPopup(msg);
            }
        }

    }
}
