/*
 * Builds the member_login request, either for the dev account or for the platform last used on
 * this device, and applies the server's login reply to GameData and PlayerPrefs. MakeInput records
 * the purpose and platform in static fields and clears _success, and ProcessOutput sets _success
 * once the reply reports success, so the two are called as a pair. ProcessOutput raises
 * MemberLoginOutput whatever the result. Before that, it stores tokens and user ids on success or
 * shows a message on failure.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Protocol
{
	public class MemberLogin
	{
		/// <summary>
		/// The reason for the login; MakeInput stores it in _loginPurpose.
		/// </summary>
		public enum LoginPurpose
		{
			Play,
			PlatformChange_Facebook,
			PlatformChange_Google
		}

		/// <summary>
		/// The platform code MakeInput last sent, taken from the value stored locally.
		/// </summary>
		public static LoginPurpose _loginPurpose = LoginPurpose.Play;
		public static string _loginPlatform = string.Empty;
		/// <summary>
		/// MakeInput sets this to false, and it stays false until ProcessOutput sees a success
		/// result.
		/// </summary>
		public static bool _success = false;

		/// <summary>
		/// Logs in with the account and SHA-1 password held in GameData under the fixed platform
		/// code 100. It leaves _loginPlatform and _success as they were.
		/// </summary>
		public static XmlDocument MakeInput_Dev()
		{
			_loginPurpose = LoginPurpose.Play;
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "member_login_input", false, false);
				
			IMS_GMS_Support.WriteIMSLoginInfo(doc, root);

			var memberLoginNode = root.AppendChild(doc.CreateElement("member_login")) as XmlElement;
			memberLoginNode.SetAttribute("platform", "100");
			memberLoginNode.SetAttribute("account", GameData._userData._account);
			memberLoginNode.SetAttribute("password", GameData._userData._sha1pwd);

			return doc;
		}

		public static XmlDocument MakeInput(LoginPurpose loginPurpose = LoginPurpose.Play)
		{
			_loginPurpose = loginPurpose;
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "member_login_input", false, false);
				
			IMS_GMS_Support.WriteIMSLoginInfo(doc, root);

			var memberLoginNode = root.AppendChild(doc.CreateElement("member_login")) as XmlElement;

			// "1" sends the stored guest id and password, "2" a Facebook access token, and "3" a
			// Google access token. Any other stored value leaves member_login without attributes.
			string lastLoginedPlatform = HtLocalLoginData.LoadLastLoginedPlatform();
			if(lastLoginedPlatform == "1")
			{
				var guestId = HtLocalLoginData.LoadGuestId();
				var guestPwd = HtLocalLoginData.LoadGuestPwd();
				memberLoginNode.SetAttribute("platform", lastLoginedPlatform);
				memberLoginNode.SetAttribute("account", guestId);
				memberLoginNode.SetAttribute("password", guestPwd);
			}
			else if(lastLoginedPlatform == "2")
			{
				// A Facebook login must already hold a non-empty access token.
				Util.Assert(FB.AccessToken != null && FB.AccessToken.Length > 0, string.Empty);
				memberLoginNode.SetAttribute("platform", lastLoginedPlatform);
				memberLoginNode.SetAttribute("access_token", FB.AccessToken);
			}
			else if(lastLoginedPlatform == "3")
			{
				string email = VELSABEX.GoogleLogin.GetEmailAddress();
				// The Google email is saved locally before the request is sent.
				HtLocalLoginData.SaveGoogleLoginData(email);
				memberLoginNode.SetAttribute("platform", lastLoginedPlatform);
				memberLoginNode.SetAttribute("access_token", VELSABEX.GoogleLogin.GetAccessToken());
				// The os attribute is sent only on Android and iPhone builds.
				if(BuildConfig._platform == BuildConfig.Platform.Android
					|| BuildConfig._platform == BuildConfig.Platform.iPhone)
				{
					memberLoginNode.SetAttribute("os", BuildConfig.os);
				}
			}

			_loginPlatform = lastLoginedPlatform;
			_success = false;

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
				_success = true;
				XmlNode serverLocaleNode = rootNode["server_locale"];
				if(serverLocaleNode != null
					&& serverLocaleNode.FirstChild != null
					&& serverLocaleNode.FirstChild.Value.Length > 0)
				{
					// server_locale is an integer cast to Util.Server. The MCC derived from its
					// name is stored only when no MCC was saved before, so an existing value is
					// kept.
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

				// Saves GameData's account and sha1pwd whichever platform was used for this login.
				PlayerPrefs.SetString("account", GameData._userData._account);
				PlayerPrefs.SetString("sha1pwd", GameData._userData._sha1pwd);

				XmlNode tokenNode = rootNode["token"];
				Util.Assert(tokenNode != null, string.Empty);
				// The token's nid and sid are required, and a missing attribute throws here.
				GameData._userData._tokenNid = tokenNode.Attributes["nid"].Value;				
				GameData._userData._tokenSid = tokenNode.Attributes["sid"].Value;
				
				XmlNode userNode = rootNode["user"];
				Util.Assert(userNode != null, string.Empty);
				GameData._userData._userNid = userNode.Attributes["nid"].Value;

				// The user's sid and cs_code are optional and overwrite GameData only when present
				// and non-empty.
				if(userNode.Attributes["sid"] != null && userNode.Attributes["sid"].Value.Length > 0)
				{
					GameData._userData._userSid = userNode.Attributes["sid"].Value;
				}

				// Runs after the user nid and sid have been set.
				NotificationManager.Instance.SetData();

				if(userNode.Attributes["cs_code"] != null && userNode.Attributes["cs_code"].Value.Length > 0)
				{
					GameData._userData._userCSCode = userNode.Attributes["cs_code"].Value;
				}

				XmlNode symbolNode = rootNode["symbol"];
				if(symbolNode != null)
				{
					GameData._userData._symbolIndex = Convert.ToInt32(symbolNode.FirstChild.Value);
				}
			}
			else if(result == "invalid")
			{
				// invalid shows the IDDOES_NOT_EXIST message, and other results show a developer
				// popup with the response type and result.
				CommonUi._basicMsgBox.Activate(null, (int)ResultCode.IDDOES_NOT_EXIST, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
			}
			else
			{
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, result));
			}
						
			// Raised on every path, so listeners must check the result themselves.
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MemberLoginOutput, outputDoc);
		}
	}
}
