/*
 * Moves the device's guest account onto Facebook (platform "2") or Google (platform "3").
 * MakeInput must run first: it remembers the target in _targetPlatform and sends the stored guest
 * id and password together with the new platform's access token. ProcessOutput reads that field to
 * decide what to do. On success it saves the new login data and clears the guest credentials. When
 * the server reports already_exist, it logs out of the target platform. MemberPlatformChangeOutput
 * is raised after every result.
 */
namespace Protocol
{
	using System;
	using System.Xml;
	using UnityEngine;
	
	public class MemberPlatformChange
	{
		/// <summary>
		/// Shared between MakeInput and ProcessOutput, and holds the value from the latest
		/// MakeInput call.
		/// </summary>
		private static string _targetPlatform = string.Empty;
		public static XmlDocument MakeInput(string targetPlatform, string accessToken)
		{
			_targetPlatform = targetPlatform;
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "member_platform_change_input", true, true);

			string lastLoginedPlatform = HtLocalLoginData.LoadLastLoginedPlatform();
			// Only a guest login ("1") can be converted.
			Util.Assert(lastLoginedPlatform == "1", string.Empty);
			var guestId = HtLocalLoginData.LoadGuestId();
			var guestPwd = HtLocalLoginData.LoadGuestPwd();

			var memberPlatformChangeNode = root.AppendChild(doc.CreateElement("member_platform_change")) as XmlElement;
			memberPlatformChangeNode.SetAttribute("account", guestId);
			memberPlatformChangeNode.SetAttribute("password", guestPwd);
			memberPlatformChangeNode.SetAttribute("target_platform", targetPlatform);
			// The os attribute is added only on Android and iPhone builds.
			if(BuildConfig._platform == BuildConfig.Platform.Android
					|| BuildConfig._platform == BuildConfig.Platform.iPhone)
			{
				memberPlatformChangeNode.SetAttribute("os", BuildConfig.os);
			}

			// The token sits on a nested platform element, not on member_platform_change itself.
			var platformNode = memberPlatformChangeNode.AppendChild(doc.CreateElement("platform")) as XmlElement;
			platformNode.SetAttribute("access_token", accessToken);

			return doc;
		}

		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			
			Util.Assert(rootNode != null
				&& rootNode.Name == "res"
				&& rootNode.Attributes.GetNamedItem("type").Value == "member_platform_change_output", string.Empty);
			
			XmlNode resultNode = rootNode["result"];
			Util.Assert(resultNode != null, string.Empty);
			string result = resultNode.FirstChild.Value;

			if(result == "success")
			{
				if(_targetPlatform == "2")
				{
					HtLocalLoginData.SaveFacebookLoginData(FB.UserId, VELSABEX.FacebookLogin._name);
					// The guest id and password are removed only after the Facebook data is saved.
					HtLocalLoginData.ClearGuestIdPwd();
				}
				else if(_targetPlatform == "3")
				{
					string email = VELSABEX.GoogleLogin.GetEmailAddress();
					HtLocalLoginData.SaveGoogleLoginData(email);
					HtLocalLoginData.ClearGuestIdPwd();
				}
				else
				{
					Util.Assert(false, string.Empty);
				}
			}
			else if(result == "already_exist")
			{
				// already_exist logs out of the target platform and shows PLATFORM_ALREADY_EXIST.
				// The stored guest login is not cleared on this path.
				switch(_targetPlatform)
				{
				case "2":
					VELSABEX.FacebookLogin.Logout();
					break;

				case "3":
					VELSABEX.GoogleLogin.Logout();
					break;
				
				default:
					Util.Assert(false, string.Empty);
					break;
				}
				CommonUi._basicMsgBox.Activate(null, (int)ResultCode.PLATFORM_ALREADY_EXIST, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
			}
			else
			{
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, result));
			}
			
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MemberPlatformChangeOutput, outputDoc);
		}
	}
}
