/*
 * Builds a hero_reset request that names one hero by id under a hero element, inside the standard
 * request header; no local game state is read or changed.
 */
using System.Xml;

namespace Protocol
{
    public class HeroReset
    {
        public static XmlDocument MakeInput(uint heroUid)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode resNode = Common.WriteInputHeader(inputDoc, "hero_reset_input", true, true);
            XmlElement item = resNode.AppendChild(inputDoc.CreateElement("hero")) as XmlElement;
            item.SetAttribute("id", heroUid.ToString());
            return inputDoc;
        }
    }
}
