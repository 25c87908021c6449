/*
 * Moves a hero between the regular and irregular rosters through a hero_rearrange request.
 * MakeInput writes the request and also applies the move to the local hero lists at once, before
 * any reply arrives. ProcessOutput then replaces local hero data with the server's hero list on
 * success. On failure it shows a developer error popup with the message type and result code.
 */
using System.Xml;

namespace Protocol
{
    public class HeroRearrange
    {
        public static XmlDocument MakeInput(HeroData.Hero hero, HeroArrange targetArrange)
        {
            // Rearranging a hero to the roster it is already on is not allowed.
            Util.Assert(hero._arrange != targetArrange);

            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "hero_rearrange_input", true, true);
            XmlElement heroNode = resNode.AppendChild(inputDoc.CreateElement("hero_rearrange")) as XmlElement;
            heroNode.SetAttribute("id", hero._id.ToString());
            // Any target other than Regular is written as "irregular"; the switch below rejects
            // values outside the two cases.
            heroNode.SetAttribute("state", targetArrange == HeroArrange.Regular ? "regular" : "irregular");

            switch (targetArrange)
            {
                case HeroArrange.Regular:
                    GameData._heroData._irregularHeroDataList.Remove(hero);
                    // Regular heroes go back in through AddHeroData, while irregular ones are
                    // added to their list directly.
                    GameData._heroData.AddHeroData(hero, true);
                    break;

                case HeroArrange.Irregular:
                    GameData._heroData._regularHeroDataList.Remove(hero);
                    GameData._heroData._irregularHeroDataList.Add(hero);

                    // 비정규로 강등시 장착중이던 아이템은 착용해제된다
                    {
                        // Items the hero wears are unequipped locally by clearing their hero id
                        // and part, so they count as stock items without waiting for the server.
                        System.Collections.Generic.List<ItemData.Item> eqItemList = GameData.GetEqItemList(hero._id);
                        foreach (ItemData.Item eqItem in eqItemList)
                        {
                            eqItem._heroId = 0;
                            eqItem._part = string.Empty;
                        }
                    }
                    break;

                default:
                    Util.Assert(false);
                    break;
            }

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;
            Util.Assert(resNode.Attributes.GetNamedItem("type").Value == "hero_rearrange_output");
            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                XmlNode heroListNode = resNode["herolist"];
                // Hero nodes under herolist overwrite local hero data, so the server's view
                // replaces the move done in MakeInput.
                Common.UpdateHeroDataList(heroListNode.SelectNodes("./hero"));
            } 
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", resNode.Attributes["type"].Value, resultCode));
            }
        }
    }
}
