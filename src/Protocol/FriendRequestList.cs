/*
 * Fetches the list of pending incoming friend requests and replaces the local copy. On success
 * ProcessOutput stamps Friend.LastRecieveTime with the current UTC Unix time and then calls
 * RequestListView to rebuild Friend's FRIEND_REQ list from the reply. The game event is raised
 * only after that, so handlers see the refreshed list. RequestListView also sets
 * Friend.IsNewFriendReq when the reply holds a request that was not in the old list.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class FriendRequestList
    {
        static Dictionary<string, int> _outputMap;

        public static XmlDocument MakeInput()
        {
            XmlDocument doc = new XmlDocument();

            Common.WriteInputHeader(doc, "friend_request_list_input", true, true);

            return doc;
        }

        /// <summary>
        /// 출력 xml 을 처리
        /// </summary>
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes.GetNamedItem("type").Value == "friend_request_list_output");

            string result = docElem["result"].FirstChild.Value;

            if (result == "success")
            {
                Friend.LastRecieveTime = Util.GetUnixTimestampUtcNow();

                RequestListView(outputDoc);
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.FriendRequestListOutput, outputDoc);
            }
            else
            {
                string msg = string.Empty;
                switch (result)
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
                    default:
                        msg = "Unkonwn Result Code. " + result;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }

        static void RequestListView(XmlDocument outputDoc)
        {
            // 받아온 친구 요청 리스트 중 새로운게 있는지 확인
            XmlNode docElem = outputDoc.DocumentElement;

            XmlNodeList friendList = docElem.SelectNodes("friend_request_list/friend");
            // This scan must run before Friend.Clear, because IsFriendReq compares against the old
            // list. Example: the old list has nids 5 and 9 and the reply has 9 and 12; 9 is known,
            // 12 is not, so the flag is set and the loop stops. This method only sets the flag and
            // never clears it.
            foreach (XmlNode friend in friendList)
            {
                int nid = Convert.ToInt32(friend.Attributes["nid"].Value);
                if (!Friend.IsFriendReq(nid))
                {
                    Friend.IsNewFriendReq = true;
                    break;
                }
            }

            // 기존 목록 지우고
            Friend.Clear( Friend.FRIEND_TYPE.FRIEND_REQ);

            // 새로 갱신
            foreach (XmlNode friend in friendList)
            {
                // Each attribute must be present, and the numeric ones must parse as Int32.
                // Otherwise an exception is thrown after the list has already been cleared. nid is
                // parsed as an int for the check above but stored here as a string. skin_code maps
                // to _clothes_index and league maps to _adv_pvp_tier.
                Friend.FriendData data = new Friend.FriendData();
                data._nid = friend.Attributes["nid"].Value;
                data._sid = friend.Attributes["sid"].Value;
                data._person_code = Convert.ToInt32( friend.Attributes["person_code"].Value);
                data._level = Convert.ToInt32( friend.Attributes["level"].Value);
                data._last_login_date = friend.Attributes["last_login_date"].Value;
                data._clothes_index = Convert.ToInt32(friend.Attributes["skin_code"].Value);
                data._adv_pvp_tier = Convert.ToInt32(friend.Attributes["league"].Value);

                Friend.AddFriend( data, Friend.FRIEND_TYPE.FRIEND_REQ );
            }
            Friend.Sort(Friend.FRIEND_TYPE.FRIEND_REQ);
        }
    }
}
