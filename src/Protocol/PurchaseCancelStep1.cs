/*
 * Sends a purchase cancel request that carries the developer payload and the product id. On a
 * success reply it raises the PurchaseCancelStep1Putput game event with the whole reply document.
 */
using System.Xml;

// using Pj;

namespace Protocol
{
	//구매 취소
	public class PurchaseCancelStep1
	{
		public PurchaseCancelStep1(){}
		
		public static XmlDocument MakeInput(string developer_payload, string product_id)
		{
			XmlDocument doc = new XmlDocument();
			
			XmlNode node = Common.WriteInputHeader(doc, "purchase_cancel_step1_input", true, true);
			XmlElement buyElement = node.AppendChild(doc.CreateElement("purchase_cancel_step1")) as XmlElement;

			buyElement.SetAttribute("developer_payload", developer_payload);
			buyElement.SetAttribute("product_id", product_id);
			
			return doc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode nodePrt = outputDoc.DocumentElement as XmlNode;		
			Util.Assert(nodePrt.Attributes.GetNamedItem("type").Value == "purchase_cancel_step1_output", string.Empty);
			
			string result = nodePrt["result"].FirstChild.Value;											

			// Any other result is dropped with no popup or event, so listeners hear only about
			// cancels that succeeded.
			if(result == "success")
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PurchaseCancelStep1Putput, outputDoc);
			}
		}
	}
}
