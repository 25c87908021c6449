using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Grades a hero up by consuming up to three hero or grade pictures for silver.
    /// </summary>
    public class PicConsume
    {
        public static XmlDocument MakeInput(uint heroId, int costSilver, List<PictureData.HeroPic> picList)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pic_consume_input", true, true);

            // Outgame tutorial step 4 is this grade-up (with a stand-in picture of id -1); the request
            // marks it and moves the step on, as the other tutorial requests do for theirs.
            if (Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step <= 4)
            {
                TutorialGlobalData._outGame_Tutorial_Server_Step = 5;
                XmlElement tutorialElem = inputDoc.CreateElement("tutorial");
                tutorialElem.InnerText = "1";
                rootNode.AppendChild(tutorialElem);
            }

            XmlElement consumeNode = rootNode.AppendChild(inputDoc.CreateElement("pic_consume")) as XmlElement;
            consumeNode.SetAttribute("hero_id", heroId.ToString());
            consumeNode.SetAttribute("silver", costSilver.ToString());
            // A grade picture's id is its grade; one element per picture used.
            foreach (PictureData.HeroPic pic in picList)
            {
                XmlElement picNode = consumeNode.AppendChild(inputDoc.CreateElement(pic.isGradePic ? "gradepic" : "heropic")) as XmlElement;
                picNode.SetAttribute(pic.isGradePic ? "grade" : "id", pic.id);
            }

            return inputDoc;
        }

        // HeroPageGradeUp removes the pictures and reads user/silver and hero (id, code, grade_exp,
        // next_grade_exp) itself.
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pic_consume_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PicConsumeOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
