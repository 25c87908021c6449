/*
 * Registers a user name for the current nid and handles the reply. Unlike the other requests, its
 * header is written with the last flag false, and IMS register info is added. From the reply, the
 * server's nid, sid and optional cs_code are stored and any messages are received. The result
 * prefix then picks the next intro page or a message box. UsernameRegisterOutput is raised with
 * the result for each recognised prefix.
 */
namespace Protocol
{
	using UnityEngine;
	using System;
	using System.Xml;

	public class UsernameRegister
	{
		public static XmlDocument MakeInput(string username)
		{		
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "username_register_input", true, false);
			IMS_GMS_Support.WriteIMSRegisterInfo(xmlDoc, rootNode);
			
			// 유저 ID
			XmlElement userIdNode = rootNode.AppendChild(xmlDoc.CreateElement("user")) as XmlElement;
			userIdNode.SetAttribute("nid", GameData._userData._userNid);

			XmlElement devInfoNode = rootNode.AppendChild(xmlDoc.CreateElement("username")) as XmlElement;
			devInfoNode.AppendChild(xmlDoc.CreateTextNode(username));

			return xmlDoc;
		}
		
		public static void ProcessOutput(GameObject mgr, XmlDocument outputDoc)
		{
			string result = string.Empty;
			
			XmlNode rootNode = outputDoc.DocumentElement;
			if (rootNode != null && rootNode.Name == "res" && rootNode.Attributes.GetNamedItem("type").Value == "username_register_output")
			{
				XmlNode resultNode = rootNode["result"];
				Util.Assert(resultNode != null);
				result = resultNode.FirstChild.Value;
				
				XmlNode userNode = rootNode["user"];
				if (userNode != null)
				{
					// nid and sid are stored whenever a user element is present, whatever the
					// result.
					GameData._userData._userNid = userNode.Attributes["nid"].Value;
					GameData._userData._userSid = userNode.Attributes["sid"].Value;
					
					NotificationManager.Instance.SetUserId();

					// cs_code is optional; an absent or empty value keeps the code already stored.
					if (userNode.Attributes["cs_code"] != null && userNode.Attributes["cs_code"].Value.Length > 0)
					{
						GameData._userData._userCSCode = userNode.Attributes["cs_code"].Value;
					}
				}

				XmlNodeList messages = rootNode.SelectNodes("messages");
				MessageList.RecieveMessageList(messages);
			}
			else
			{
				Util.Assert(false);
			}
			
			bool errCheck = false;

			// Results are matched by prefix, so for example "success_x" counts as success.
			if (result.StartsWith("success"))
			{
				ClientStepReport.ReportClientStep("UsernameRegister success", 0);

				Util.Assert(GameData._userData._userSid.Length > 0);	// update기능이 따로 있으므로, 이쪽은 session id 가 존재해야 함.
				// A symbol index of -1 means none has been chosen yet, so the symbol page is shown
				// before Camp.
				if (GameData._userData._symbolIndex == -1)
				{
					mgr.SendMessage("SetPage", IntroStage.Page.SymbolSel);
				}
				else
				{
					mgr.SendMessage("SetPage", IntroStage.Page.Camp);
				}
			}
			else if (result.StartsWith("duplicated"))
			{
				// These message boxes pass no handler, so closing them changes no page here.
				CommonUi._basicMsgBox.Activate(null, 89, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
			}
			else if (result.StartsWith("prohibited_words"))
			{
				CommonUi._basicMsgBox.Activate(null, 97, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
			}
			else if (result.StartsWith("illegal"))
			{
				CommonUi._basicMsgBox.Activate(null, 82, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
			}
			else
			{
				Util.Assert(false);
				// An unknown result skips the output event entirely.
				errCheck = true;
			}
			
			if (!errCheck)
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.UsernameRegisterOutput, result);
			}
		}
	}	
}
