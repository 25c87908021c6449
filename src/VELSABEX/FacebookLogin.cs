/*
 * Wraps Facebook SDK init and login in static state and reports the result through one stored
 * callback. Init, or a repeated Init, runs FB_Init_CB, which marks the class initialized and, if a
 * user is already logged in, asks for the name. Login stores the handler and callback data, then
 * either shows the login or goes straight to the name query. FB_Name_CB reads the name and calls
 * the handler with the login flag, the callback data and the access token.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VELSABEX {
	public class FacebookLogin {
		public delegate void OnLoginResult(bool success, string callbackData, string additionalData);

		static bool			_isInited		= false;
		public static string _name			= string.Empty;
		static OnLoginResult	_loginResultHandler;
		static string		_loginResultCallbackData;

		public static void Init() {
			if(_isInited) {
				// 이미 초기화가 되어 있는 상황에서 호출 되었다.
				FB_Init_CB();
			}
			else {
				// FB 초기화~!
				FB.Init(FB_Init_CB);
			}
		}
		static void FB_Init_CB() {
			_isInited	= true;
			if(FB.IsLoggedIn) {
				FB.API("me?fields=name", Facebook.HttpMethod.GET, FB_Name_CB);
			}
		}

		public static void Login(OnLoginResult loginResultHandler, string callbackData) {
			Util.Assert(_isInited, string.Empty);
			_loginResultHandler			= loginResultHandler;
			_loginResultCallbackData	= callbackData;
			
			if(FB.IsLoggedIn) {
				// Already logged in, so no SDK result exists; FB_Login_CB never reads its
				// argument.
				FB_Login_CB(null);
			}
			else {
				FB.Login("user_friends", FB_Login_CB);
			}
		}
		static void FB_Login_CB(FBResult result) {
			if(FB.IsLoggedIn) {
				FB.API("me?fields=name", Facebook.HttpMethod.GET, FB_Name_CB);
			}
			else {
				FB_Name_CB(null);
			}
		}
		
		public static void Logout() {
			FB.Logout();
			_name	= string.Empty;
		}
		
		static void FB_Name_CB(FBResult result) {
			if(result != null) {
				if(result.Text != null) {
					Dictionary<string, object> json	= (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.Text);
					_name		= json.ContainsKey("name") ? (string)json["name"] : string.Empty;
				}
			}
			
			// The handler is kept after this call, so a later name query from FB_Init_CB calls it
			// again.
			if(_loginResultHandler != null) {
				_loginResultHandler(FB.IsLoggedIn, _loginResultCallbackData, FB.AccessToken);
			}
		}
		
		public static bool IsLoggedIn() {
			if(_isInited == false) {
				return	false;
			}
			return	FB.IsLoggedIn;
		}
	}
}
