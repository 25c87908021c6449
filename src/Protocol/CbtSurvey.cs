/*
 * Claims the prize for event id 1 and records the outcome. MakeInput sends event_prize_acquire
 * with a fixed event_id of "1". On success, ProcessOutput marks the survey done in OptionConfig,
 * refreshes user info from the reply's user element and raises CBTsurveyOutput. "already_acquired"
 * also marks it done but only opens a basic message box, and any other result shows a developer
 * error popup.
 */
using System.Xml;

using Protocol;

namespace Protocol {
    public class CbtSurvey {
        public CbtSurvey() {
        }

        public static XmlDocument MakeInput() {
            XmlDocument doc = new XmlDocument();
            XmlNode requestNode = Common.WriteInputHeader(doc, "event_prize_acquire_input", true, true);

            XmlElement prizeAcquireElem = requestNode.AppendChild(doc.CreateElement("event_prize_acquire")) as XmlElement;
            // The event id is always "1", so this class can claim only that one event.
            prizeAcquireElem.SetAttribute("event_id", "1");

            return doc;
        }

        public static void ProcessOutput(XmlDocument outputDoc) {
            XmlNode outputNode = outputDoc.DocumentElement;
            Util.Assert(outputNode.Attributes.GetNamedItem("type").Value == "event_prize_acquire_output");

            string resultString = outputNode["result"].FirstChild.Value;
            if(resultString == "success") {
                OptionConfig.SetCbtSurvey(true);
                // The user element is required here, and the user info is refreshed before the
                // event fires so listeners see the updated values.
                Common.UpdateUserInfo(outputNode["user"]);
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.CBTsurveyOutput, outputDoc);
            } else if(resultString == "already_acquired") {
                // The survey is marked done here too, so both outcomes leave the same option
                // state, but no user info or game event follows.
                OptionConfig.SetCbtSurvey(true);
                CommonUi._basicMsgBox.Activate(null, 999);
            } else {
                // The error mapping matches AttendanceCheck, with unknown codes prefixed by "Error
                // : ".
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
