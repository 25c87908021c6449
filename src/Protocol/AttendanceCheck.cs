/*
 * Sends the attendance check and stores what the server returns. MakeInput records the last check
 * time in GameData._attendanceData before building a header-only request. On success,
 * ProcessOutput stores the last attended day, adds each day's prize and each returned message,
 * then raises AttendanceCheckOutput. An "already_attend" result raises AttendanceAlreadyCheck and
 * changes no data; any other result shows a developer error popup.
 */
using System;
using System.Xml;

using Protocol;

namespace Protocol {
    public class AttendanceCheck {
        public AttendanceCheck() {
        }

        public static XmlDocument MakeInput() {
            // The check time is stamped when the request is built, not when the reply arrives. It
            // is therefore set even if the reply is an error.
            GameData._attendanceData.SetLastCheckTime();

            XmlDocument doc = new XmlDocument();
            XmlNode requestNode = Common.WriteInputHeader(doc, "event_attendance_check_input", true, true);

            return doc;
        }

        public static void ProcessOutput(XmlDocument outputDoc) {
            XmlNode outputNode = outputDoc.DocumentElement;
            Util.Assert(outputNode.Attributes.GetNamedItem("type").Value == "event_attendance_check_output");

            string resultString = outputNode["result"].FirstChild.Value;
            if(resultString == "success") {
                // The event_attendance_check element and its last_day attribute are required; if
                // either is missing, reading .Value throws.
                XmlNode eventNode = outputNode["event_attendance_check"];

                GameData._attendanceData.LastDay = Convert.ToInt32(eventNode.Attributes["last_day"].Value);

                XmlNodeList prizeNodeList = eventNode.SelectNodes("attendance_prizes/attendance_prize");
                // Each attendance_prize gives a day number and a prize element. CommonPrize builds
                // the prize from that element, and it is passed to AddAttendancePrize together
                // with the day.
                foreach(XmlNode prizeNode in prizeNodeList) {
                    int day = Convert.ToInt32(prizeNode.Attributes["day"].Value);
                    XmlNode commonPrizNode = prizeNode["prize"];
                    CommonPrize commonPrize = new CommonPrize(commonPrizNode);
                    GameData._attendanceData.AddAttendancePrize(day, commonPrize);
                }

                XmlNodeList messageNodeList = eventNode.SelectNodes("messages/message");
                foreach(XmlNode messageNode in messageNodeList) {
                    // Every returned message is built as a Normal message. expired_date is parsed
                    // as an Int32 into Date, and the title keeps its code plus two string
                    // parameters exactly as sent.
                    MessageNormal m = new MessageNormal();
                    m.Type = MsgType.Normal;
                    m.Id = Convert.ToInt32(messageNode.Attributes["id"].Value);
                    m.Date = Convert.ToInt32(messageNode.Attributes["expired_date"].Value);
                    XmlNode titleNode = messageNode["title"];
                    m.Title = new MsgTitle();
                    m.Title.Code = Convert.ToInt32(titleNode.Attributes["code"].Value);
                    m.Title.Param1 = titleNode.Attributes["param1"].Value;
                    m.Title.Param2 = titleNode.Attributes["param2"].Value;
                    XmlNode prizeNode = messageNode["prize"];
                    m.Prize = new CommonPrize(prizeNode);
                    // Messages are added to the shared message data one at a time, in document
                    // order.
                    GameData._messageData.Add(m);
                }

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AttendanceCheckOutput, outputDoc);
            } else if(resultString == "already_attend") {
                // In this case the reply is forwarded without parsing, so the stored attendance
                // data is left as it was.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AttendanceAlreadyCheck, outputDoc);
            } else {
                // Unlike the arena handlers, this uses verify_fail as its own code, and unknown
                // codes are shown with an "Error : " prefix.
                string devErrorMsg = string.Empty;
                switch(resultString) {
                case "invalid":
                    devErrorMsg = "invalid : 비정상 입력값";
                    break;
                case "token_failed":
                    devErrorMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                    break;
                case "verify_fail":
                    devErrorMsg = "검증 실패";
                    break;
                default:
                    devErrorMsg = "Error : " + resultString;
                    break;
                }
                CommonUi.SetDevErrorPopup(devErrorMsg);
            }
        }

    }
}
