using System.Xml;

namespace Protocol
{
    /// <summary>
    /// A request document as DevPage holds it: made from a MakeInput result and passed on as one.
    /// </summary>
    public class InputData
    {
        XmlDocument _doc;

        public static implicit operator InputData(XmlDocument doc)
        {
            return new InputData { _doc = doc };
        }

        public static implicit operator XmlDocument(InputData inputData)
        {
            return inputData == null ? null : inputData._doc;
        }
    }
}
