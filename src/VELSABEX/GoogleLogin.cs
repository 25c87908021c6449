/*
 * Activates the Google Play Games platform, signs in through Unity's Social API, then polls for
 * the user's email, access token and user ID before reporting the outcome to one stored callback.
 * Login runs Init when needed and stores the handler. The sign-in callback sets _isLogined and, if
 * a handler was given, starts WaitForUserInfo on Pj1._gameMgr. _isInited and _isLogined are
 * public, so GooglePGS reads them to decide whether to report achievements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace VELSABEX {
	public class GoogleLogin {
		public delegate void OnLoginResult(bool success, string callbackData, string additionalData);

		public static bool _isInited		= false;
		public static bool _isLogined		= false;
		static OnLoginResult	_loginResultHandler;
		static string			_loginResultCallbackData;
		/// <summary>
		/// Number of polling passes allowed after the first. Because the loop breaks when try_cnt
		/// passes 30, it runs 32 passes of 0.2 s each, about 6.4 s.
		/// </summary>
		private const int wait_count = 30;
		
		public static void Init() {
			// A second call trips the assert, and the early return below then makes the call do
			// nothing.
			Util.Assert(_isInited == false, string.Empty);
			
			if(_isInited) {
				return;
			}
			
    		if (BuildConfig._config == BuildConfig.Config.DEV) {
        		// BUILD_DEV? You must be running a .dev version, and want to debug.
        		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
    		}
    		// Activate Google Play Games platform
    		GooglePlayGames.PlayGamesPlatform.Activate();
    		
    		// 스크린 타이머를 끈다.
    		Screen.sleepTimeout = SleepTimeout.NeverSleep;

    		_isInited	= true;
		}
		
		public static void Login(OnLoginResult loginResultHandler, string callbackData) {
			if(_isInited == false) {
				Init();
			}
			
			_loginResultHandler			= loginResultHandler;
			_loginResultCallbackData	= callbackData;
			
			// A null handler, as from ShowAchievementsUI, only updates _isLogined and starts no
			// polling.
			Social.Active.Authenticate(Social.localUser, (bool success) => {
							HtLog.Log(string.Format("login success : {0}", success));
							
							_isLogined = success;
							
							if(_loginResultHandler != null) {
								// Pj1._gameMgr must exist by now, because the coroutine runs on
								// it.
								Pj1._gameMgr.StartCoroutine(WaitForUserInfo() );
							}
							
							return;
			});
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		
		static IEnumerator WaitForUserInfo() {
			string emailAddress = string.Empty;
			string accessToken = string.Empty;
			string idToken = string.Empty;
			
			int try_cnt = 0;
			// Each pass fetches only the values still empty and waits 0.2 s. It stops once all
			// three values are present, sign-in is lost, or the tries run out.
			while(true) {
				
				if(_isLogined) {
					if(emailAddress == string.Empty || emailAddress == null) {
						emailAddress = GooglePlayGames.PlayGamesPlatform.Instance.GetUserEmail();
					}
					if(accessToken == string.Empty || accessToken == null) {
						accessToken = GooglePlayGames.PlayGamesPlatform.Instance.GetAccessToken();
					}
					if(idToken == string.Empty || idToken == null) {
						idToken = GooglePlayGames.PlayGamesPlatform.Instance.GetUserId();
					}
				}
				
				yield return new WaitForSeconds(0.2f);
				// Denied API access counts as signed out, so the break check below ends the loop.
				if(GooglePlayGames.Android.AndroidTokenClient.apiAccessDenied) {
					_isLogined = false;
				}
				if((emailAddress != string.Empty && emailAddress != null
				    && accessToken != string.Empty && accessToken != null
				    && idToken != string.Empty && idToken != null)
				    || !_isLogined) break;
				// 구글애드몹 에러는 무시하고 계속(내부에러)
				if(GooglePlayGames.Android.AndroidTokenClient.internalError
				   && emailAddress != null && emailAddress != string.Empty) {
					AndroidJavaClass  playerClass= new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
					AndroidJavaClass staticClass = new AndroidJavaClass("permission_request.PermissionRequest");
					staticClass.CallStatic("PermissionRequestActive", currentActivity, emailAddress);
				}
				if(try_cnt++>wait_count) break;
			}
			
			// Only the login flag reaches the handler, and the third argument is always empty.
			// After a timeout the flag can still be true while some values are missing.
			_loginResultHandler(_isLogined, _loginResultCallbackData, string.Empty);
			
			// Clearing the handler stops a finished login from being reported twice.
			_loginResultHandler = null;
			_loginResultCallbackData = null;
    		
		}
		public static void Logout() {
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			_isLogined = false;
		}
		
		/// <summary>
		/// Queries the platform again and asserts on a null or empty token; a null token is still
		/// returned.
		/// </summary>
		public static string GetAccessToken() {
			string accessToken	= string.Empty;
								
			accessToken	= GooglePlayGames.PlayGamesPlatform.Instance.GetAccessToken();
			if(accessToken == null || accessToken == string.Empty) {
				Util.Assert(false, string.Format("Error AccessToken : {0}", accessToken));
			}
			return	accessToken;
		}
		
		/// <summary>
		/// A null email becomes string.Empty after the assert, so callers never receive null.
		/// </summary>
		public static string GetEmailAddress() {
			string emailAddress	= string.Empty;
								
			emailAddress	= GooglePlayGames.PlayGamesPlatform.Instance.GetUserEmail();
			if(emailAddress == null || emailAddress == string.Empty) {
				if(emailAddress == null) {
					Debug.LogError("email is null");
				} else {
					Debug.LogError("email is empty");
				}
				Util.Assert(false, string.Format("Error EmailAddress : {0}", emailAddress == null ? "null":"string.Empty"));
				emailAddress	= string.Empty;
			}
			return	emailAddress;
		}
	}
}
