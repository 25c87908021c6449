/*
 * Sends a request to activate the marker with the given code and handles the reply. Success raises
 * MarkerActiveOutput with the response, while any other result only shows a developer error popup
 * and raises no event.
 */
using System.Xml;
using UnityEngine;

namespace Protocol
{
	public class MarkerActive
	{
		public static XmlDocument MakeInput(string markerCode)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "marker_active_input", true, true);

			var markerActiveNode = root.AppendChild(doc.CreateElement("marker_active")) as XmlElement;
			markerActiveNode.SetAttribute("code", markerCode);

			return doc;
		}

		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "marker_active_output", string.Empty);
			string resultCode = rootNode["result"].FirstChild.Value;
			if(resultCode == "success")
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MarkerActiveOutput, outputDoc);
			}
			else
			{
				string errMsg = string.Empty;
				// The codes invalid and token_failed get fixed messages, and unknown codes are
				// shown with the raw code appended.
				switch(resultCode)
				{
				case "invalid":
					errMsg = "invalid : 기타잘못된 경우";
					break;
				case "token_failed":
					errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
					break;
				default:
					errMsg = "Unkonwn Result Code. " + resultCode;
					break;
				}
				CommonUi.SetDevErrorPopup(errMsg);
			}
		}
	}
}
