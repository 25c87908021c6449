/*
 * Sends an account and SHA-1 password as text elements to sign up, then reacts to the result.
 * Success switches the intro page to Login through the given manager, and duplicated shows
 * IDDUPLICATED. An illegal or unknown result shows a developer popup.
 */
namespace Protocol
{
	using System;
	using System.Xml;
	using UnityEngine;
	
	public class MemberSignUpOld
	{
		public static XmlDocument MakeInput(string account, string sha1pwd)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "member_signup_input", false, false);
			
			var accountNode = root.AppendChild(doc.CreateElement("account")) as XmlElement;
			accountNode.AppendChild(doc.CreateTextNode(account));
			var passwordNode = root.AppendChild(doc.CreateElement("password")) as XmlElement;
			passwordNode.AppendChild(doc.CreateTextNode(sha1pwd));
				
			return doc;
		}
		
		public static void ProcessOutput(GameObject mgr, XmlDocument outputDoc)
		{
			string resultCode = string.Empty;

			// Prints the raw response text before parsing it.
			Util.Print(GameData._wwwText);

			XmlNode rootNode = outputDoc.DocumentElement;
			if(rootNode != null
				&& rootNode.Name == "res"
				&& rootNode.Attributes.GetNamedItem("type").Value == "member_signup_output")
			{
				XmlNode resultNode = rootNode["result"];
				Util.Assert(resultNode != null, string.Empty);
				resultCode = resultNode.FirstChild.Value;
			}
			else
			{
				// A root that does not match leaves resultCode empty, and an empty code falls
				// through to the unknown-error branch.
				Util.Assert(false, string.Empty);
			}

			if(resultCode == "success")
			{
				// SendMessage calls SetPage with Login on the components of mgr.
				mgr.SendMessage("SetPage", IntroStage.Page.Login);
			}
			else if(resultCode == "duplicated")
			{//id 중복			
				CommonUi._basicMsgBox.Activate(null, (int)ResultCode.IDDUPLICATED, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
			}
			else
			{
				string errMsg = string.Empty;
				if(resultCode == "illegal")
				{//wrong id or pwd
					errMsg = "illegal. 잘못된 아이디 혹은 암호";
				}
				else
				{
					errMsg = "알 수 없는 에러";
					Util.Assert(false, string.Empty);
				}
				CommonUi.SetDevErrorPopup(errMsg);
			}
		}
	}
}
