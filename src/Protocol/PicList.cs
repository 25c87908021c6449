using System;
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    /// <summary>
    /// Loads the player's hero pictures and grade pictures at login; the reply replaces both lists.
    /// </summary>
    public class PicList
    {
        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            Common.WriteInputHeader(inputDoc, "pic_list_input", true, true);
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pic_list_output", string.Empty);

            string resultValue = rootNode["result"].FirstChild.Value;
            if (resultValue == "success")
            {
                PictureData pictureData = GameData._pictureData;
                pictureData._heroPicList.Clear();
                foreach (XmlNode heropicNode in rootNode.SelectNodes("heropic_list/heropic"))
                {
                    PictureData.HeroPic pic = new PictureData.HeroPic();
                    pic.id = heropicNode.Attributes["id"].Value;
                    pic.code = heropicNode.Attributes["hero_code"].Value;
                    pic.canCall = CheckCall(Convert.ToUInt32(pic.code));
                    pictureData._heroPicList.Add(pic);
                }

                // Grade pictures are keyed by a pic whose id is the grade, highest grade first, the
                // order Util.GetCommonPrize keeps them in.
                List<XmlNode> gradepicNodes = new List<XmlNode>();
                foreach (XmlNode gradepicNode in rootNode.SelectNodes("gradepic_list/gradepic"))
                {
                    gradepicNodes.Add(gradepicNode);
                }
                gradepicNodes.Sort((a, b) => b.Attributes["grade"].Value.CompareTo(a.Attributes["grade"].Value));
                pictureData._gradePicList.Clear();
                foreach (XmlNode gradepicNode in gradepicNodes)
                {
                    PictureData.HeroPic gradePic = new PictureData.HeroPic();
                    gradePic.isGradePic = true;
                    gradePic.id = gradepicNode.Attributes["grade"].Value;
                    pictureData._gradePicList.Add(gradePic, Convert.ToInt32(gradepicNode.Attributes["count"].Value));
                }

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PicListOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }

        // A picture can call its hero only while the player has no hero of the same person.
        public static bool CheckCall(uint heroCode)
        {
            return GameData._pictureData.CanCall((int)heroCode);
        }
    }
}
