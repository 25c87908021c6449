/*
 * Builds the map_fail_input request, which holds only the common header.
 */
using System.Xml;

namespace Protocol
{
    public class MapFail
    {
        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode inputNode = Common.WriteInputHeader(inputDoc, "map_fail_input", true, true);
            return inputDoc;
        }
    }
}
