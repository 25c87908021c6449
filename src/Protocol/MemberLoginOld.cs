/*
 * Sends a login request with the dev account from GameData inside a hive element and applies the
 * reply. On success it sets the server locale and stored MCC, saves the account and hashed
 * password to PlayerPrefs, and copies the token and user ids and the optional symbol index into
 * GameData. An invalid result shows IDDOES_NOT_EXIST and other results show a developer popup.
 * MemberLoginOutput is raised in every case.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Protocol
{
	public class MemberLoginOld
	{
		/// <summary>
		/// vid and sessionkey do not reach the request, and the platform is fixed to dev.
		/// </summary>
		public static XmlDocument MakeInput(string vid = null, string sessionkey = null)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "member_login_input", false, false);
				
			IMS_GMS_Support.WriteIMSLoginInfo(doc, root);

			var memberLoginNode = root.AppendChild(doc.CreateElement("hive")) as XmlElement;
			memberLoginNode.SetAttribute("platform", "dev");
			memberLoginNode.SetAttribute("account", GameData._userData._account);
			memberLoginNode.SetAttribute("password", GameData._userData._sha1pwd);
			return doc;
		}
		
		public static void ProcessOutput(GameObject mgr, XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			
			Util.Assert(rootNode != null
				&& rootNode.Name == "res"
				&& rootNode.Attributes.GetNamedItem("type").Value == "member_login_output", string.Empty);
			XmlNode resultNode = rootNode["result"];
			Util.Assert(resultNode != null, string.Empty);
			string result = resultNode.FirstChild.Value;

			if(result == "success")
			{						
				XmlNode serverLocaleNode = rootNode["server_locale"];
				if(serverLocaleNode != null
					&& serverLocaleNode.FirstChild != null
					&& serverLocaleNode.FirstChild.Value.Length > 0)
				{
					// The integer is cast to Util.Server. The MCC is derived and saved only when
					// none is stored yet.
					Util._serverLocale = (Util.Server)Convert.ToInt32(serverLocaleNode.FirstChild.Value);
					string serverMCC = OptionConfig.GetServerMCC();
					if(serverMCC == null || serverMCC == string.Empty)
					{
						serverMCC = Util.GetServerMCC(Util._serverLocale.ToString());
						OptionConfig.SetServerMCC(serverMCC);
					}
				}
				else
				{
					Util.Assert(false, string.Empty);
				}

				// Persists the account and SHA-1 password that MakeInput sent.
				PlayerPrefs.SetString("account", GameData._userData._account);
				PlayerPrefs.SetString("sha1pwd", GameData._userData._sha1pwd);

				XmlNode tokenNode = rootNode["token"];
				Util.Assert(tokenNode != null, string.Empty);
				GameData._userData._tokenNid = tokenNode.Attributes["nid"].Value;				
				GameData._userData._tokenSid = tokenNode.Attributes["sid"].Value;
				
				XmlNode userNode = rootNode["user"];
				Util.Assert(userNode != null, string.Empty);
				GameData._userData._userNid = userNode.Attributes["nid"].Value;

				// sid is optional; an absent or empty value keeps the previous _userSid.
				if(userNode.Attributes["sid"] != null && userNode.Attributes["sid"].Value.Length > 0)
				{
					GameData._userData._userSid = userNode.Attributes["sid"].Value;
				}

				// symbol is optional, and when present its text must parse as an integer.
				XmlNode symbolNode = rootNode["symbol"];
				if(symbolNode != null)
				{
					GameData._userData._symbolIndex = Convert.ToInt32(symbolNode.FirstChild.Value);
				}
			}
			else if(result == "invalid")
			{
				CommonUi._basicMsgBox.Activate(null, (int)ResultCode.IDDOES_NOT_EXIST, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
			}
			else
			{
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, result));
			}
						
			// Raised after every branch, including failures.
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MemberLoginOutput, outputDoc);
		}
	}
}
