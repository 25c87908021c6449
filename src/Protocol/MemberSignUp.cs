/*
 * Creates an account for the dev, guest, Facebook or Google platform and stores the resulting
 * login locally. Each MakeInput_ variant records its platform code in _platform, and the guest
 * variant also generates and keeps _guestId and _guestPwd. ProcessOutput relies on these fields to
 * save the right credentials, so it must follow the matching MakeInput_ call. A success result and
 * a duplicated result are handled the same way, and MemberSignupOutput is raised in all cases.
 */
namespace Protocol
{
	using System;
	using System.Security.Cryptography;
	using System.Xml;
	using UnityEngine;
	
	public class MemberSignUp
	{
		/// <summary>
		/// Platform code of the last sign-up request: 100 for dev, 1 for guest, 2 for Facebook and
		/// 3 for Google.
		/// </summary>
		private static string _platform = "1";
		/// <summary>
		/// Generated guest credentials, which are sent in the request and later saved by
		/// ProcessOutput.
		/// </summary>
		private static string _guestId = string.Empty;
		private static string _guestPwd = string.Empty;

		public static XmlDocument MakeInput_Dev()
		{
			_platform = "100";
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "member_signup_input", false, false);
			
			var memberSignUpNode = root.AppendChild(doc.CreateElement("member_signup")) as XmlElement;
			memberSignUpNode.SetAttribute("platform", _platform);
			memberSignUpNode.SetAttribute("account", GameData._userData._account);
			memberSignUpNode.SetAttribute("password", GameData._userData._sha1pwd);
				
			return doc;
		}

		public static XmlDocument MakeInput_Guest()
		{
			_platform = "1";
			_guestId = string.Empty;
			// The nested Min and Max calls give a1 = 65, a2 = 122, n1 = 48 and n2 = 57. These are
			// the character code ranges kept from the OS string.
			int a1 = Math.Min(Math.Min(Math.Min(97, 122), 65), 90);
			int a2 = Math.Max(Math.Max(Math.Max(97, 122), 65), 90);
			int n1 = Math.Min(Math.Min(48, 49), 57);
			int n2 = Math.Max(Math.Max(48, 49), 57);
			string os = SystemInfo.operatingSystem;
			string uniqueId = SystemInfo.deviceUniqueIdentifier;
			// Leaves room for the device id within 112 characters. With a 40-character id, n = 72,
			// so at most 72 filtered OS characters are taken.
			int n = 112 - uniqueId.Length;
			for(int i=0 ; i<os.Length && _guestId.Length < n ; ++i)
			{
				char c = os.ToCharArray()[i];
				if((a1 <= c && c <= a2) || (n1 <= c && c <= n2))
					_guestId += c;
			}
			// The id is then padded with underscores to exactly 112, the timestamp is appended,
			// and padding repeats up to exactly 128. For example, a 10-character timestamp gives
			// 122 characters plus 6 underscores.
			_guestId += uniqueId;
			Util.Assert(_guestId.Length <= 112, string.Empty);
			while(_guestId.Length < 112)
				_guestId += "_";
			Util.Assert(_guestId.Length == 112, string.Empty);
			_guestId += Util.GetUnixTimestampUtcNow(false);
			Util.Assert(_guestId.Length <= 128, string.Empty);
			while(_guestId.Length < 128)
				_guestId += "_";
			Util.Assert(_guestId.Length == 128, string.Empty);

			_guestPwd = string.Empty;
			var rng = new RNGCryptoServiceProvider();
			var buffer = new byte[1];
			// Builds a 64-digit password one random byte at a time.
			for(int i=0 ; i<64 ; ++i)
			{
				do
				{
					rng.GetBytes(buffer);
				}
				while(buffer[0] >= 252);
				_guestPwd += (buffer[0] % 9).ToString();
			}
			Util.Assert(_guestPwd.Length == 64, string.Empty);


			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "member_signup_input", false, false);
			
			var memberSignUpNode = root.AppendChild(doc.CreateElement("member_signup")) as XmlElement;
			memberSignUpNode.SetAttribute("platform", _platform);
			memberSignUpNode.SetAttribute("account", _guestId);
			memberSignUpNode.SetAttribute("password", _guestPwd);

			return doc;
		}

		public static XmlDocument MakeInput_Facebook()
		{
			_platform = "2";
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "member_signup_input", false, false);
			
			var memberSignUpNode = root.AppendChild(doc.CreateElement("member_signup")) as XmlElement;
			memberSignUpNode.SetAttribute("platform", _platform);
			memberSignUpNode.SetAttribute("access_token", FB.AccessToken);
				
			return doc;
		}

		public static XmlDocument MakeInput_Google()
		{
			_platform = "3";
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "member_signup_input", false, false);
			
			var memberSignUpNode = root.AppendChild(doc.CreateElement("member_signup")) as XmlElement;
			memberSignUpNode.SetAttribute("platform", _platform);
			memberSignUpNode.SetAttribute("access_token", VELSABEX.GoogleLogin.GetAccessToken());
			if(BuildConfig._platform == BuildConfig.Platform.Android
					|| BuildConfig._platform == BuildConfig.Platform.iPhone)
			{
				memberSignUpNode.SetAttribute("os", BuildConfig.os);
			}

			return doc;
		}

		public static void ProcessOutput(GameObject mgr, XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			
			Util.Assert(rootNode != null
				&& rootNode.Name == "res"
				&& rootNode.Attributes.GetNamedItem("type").Value == "member_signup_output", string.Empty);

			XmlNode resultNode = rootNode["result"];
			Util.Assert(resultNode != null, string.Empty);
			string result = resultNode.FirstChild.Value;

			// duplicated is handled like success, so the credentials are still saved.
			if(result == "success" || result == "duplicated")
			{
				// A dev sign-up (100) stores nothing locally.
				if(_platform == "1")
				{
					HtLocalLoginData.SaveGuestLoginData(_guestId, _guestPwd);
				}
				else if(_platform == "2")
				{
					HtLocalLoginData.SaveFacebookLoginData(FB.UserId, VELSABEX.FacebookLogin._name);
				}
				else if(_platform == "3")
				{
					var email = VELSABEX.GoogleLogin.GetEmailAddress();
					HtLocalLoginData.SaveGoogleLoginData(email);
				}
			}
			else
			{
				Util.Assert(false, string.Empty);
			}

			// Raised even after the failure assertion.
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MemberSignupOutput, outputDoc);
				
		}
	}
}
