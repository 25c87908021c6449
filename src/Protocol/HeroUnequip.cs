/*
 * Unequips one item from a hero in two calls that must run in order. UnequipItem records the item
 * in a static field and builds the request from its hero id and part, and ProcessOutput reads that
 * field when the reply arrives. On success the item's stat bonus is taken off the hero, the item's
 * hero id is cleared and an unequip event is raised. On failure a popup shows a message for the
 * known result codes. The field is reset to null at the end either way, so only one unequip can be
 * pending at a time.
 */
using System.Xml;

namespace Protocol
{
    public class HeroUnequip
    {
        /// <summary>
        /// Holds the item between the request and the reply; it is null when no unequip is pending.
        /// </summary>
        private static ItemData.Item _eqItemData = null;

        public static XmlDocument UnequipItem(ItemData.Item eqItemData)
        {
            _eqItemData = eqItemData;

            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "hero_unequip_input", true, true);
            XmlElement heroUnequipNode = resNode.AppendChild(inputDoc.CreateElement("hero_unequip")) as XmlElement;
            heroUnequipNode.SetAttribute("hero_id", eqItemData._heroId.ToString());
            heroUnequipNode.SetAttribute("part", eqItemData._part);

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode resNode = outputDoc.DocumentElement;

            Util.Assert(resNode.Attributes["type"].Value == "hero_unequip_output");

            string resultCode = resNode["result"].FirstChild.Value;

            if (resultCode == "success")
            {
                HeroData.Hero heroData = GameData._heroData.GetHeroData(_eqItemData._heroId);
                // 장비 착용에 대한 보너스로 들어있던 능력치를 제거한다
                heroData.AddItemBonus(_eqItemData, true);
                // The hero id is cleared only after the bonus is removed, because the hero was
                // looked up by this id.
                _eqItemData._heroId = 0;

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.HeroUnequipOutput, null);
            }
            else
            {
                string message = string.Empty;

                switch (resultCode)
                {
                case "invalid":
                    message = resultCode + " : 잘못된 user_hero_id 혹은 잘못된 user_item_id 등의 값 에러";
                    break;
                case "database error":
                    message = resultCode + " : 데이터 베이스 에러";
                    break;
                case "no empty stock slot":
                    message = resultCode + " : 창고에 빈자리가 없습니다.";
                    break;
                default:
                    break;
                }

                // Codes not listed above leave the message empty, so the popup text is blank.
                CommonUi.SetDevErrorPopup(message);
            }

            _eqItemData = null;
        }
    }
}
