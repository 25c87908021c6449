/*
 * Routes every platform SDK result through ResultDelegate. That method updates Pj1._htHiveData,
 * passes login, billing and product results to their handlers, and then calls each registered
 * observer. Init must run first, because the Social_Initialize result sets the Title state that
 * the login flow begins from. Login marks an attempt as in flight, and HandleSnsLogin clears that
 * mark and moves the state to Play_GuestState or Play_HiveState.
 */
using UnityEngine;
using System.Collections.Generic;

using VelraRia;

public class HtHiveMgr
{
	/// <summary>
	/// Title states come from the auto-login type reported at initialization; Play states come from
	/// a finished login.
	/// </summary>
	public enum State
	{
		Invalid,

		Title_FirstRun,
		Title_GuestState,
		Title_HiveState,
		Title_LogoutState,

		Play_GuestState,
		Play_HiveState,
	}

    /// This callback register to HtHiveMgr for checking Hive-Activity in every SDK result received.
    public delegate void HiveResultCb( Api api, Parameter arg, Error error );

    /// Callback use when Hive Init Success
    public delegate void HiveInitResultCb();

    /// Cache callback Hive Activity
    static Dictionary< object, HiveResultCb >	_hiveResultCbDict = new Dictionary< object,HiveResultCb >();

    /// Hive Init CallBack Cache
    public static HiveInitResultCb 				_hiveInitResultCb = null;
    
    /// This callback register to HtHiveMgr for checking Hive-Activity in every SDK result received.
    public static void RegisterHiveResultCb( object owner, HiveResultCb cb )
    {
        // Each owner can hold only one callback: a second registration asserts and keeps the first
        // callback.
        if ( !_hiveResultCbDict.ContainsKey( owner ) )
        {
            _hiveResultCbDict.Add( owner, cb );
        }
        else
        {
            Util.Assert( false );
        }
    }
    /// This callback register to HtHiveMgr for checking Hive-Activity in every SDK result received.
    public static void UnregisterHiveResultCb( object owner )
    {
        if ( _hiveResultCbDict.ContainsKey( owner ) )
        {
            _hiveResultCbDict.Remove( owner );
        }
        else
        {
            Util.Assert( false );
        }
    }

	public static bool Init()
	{
		SetState( State.Invalid );
		Pj1._htHiveData._inited = HtHive.SocialInitialize( ResultDelegate );
		return Pj1._htHiveData._inited;
	}

	public static void SetState( State newState )
	{
		Pj1._htHiveData._state = newState;
	}

	/// <summary>
	/// _isLoginTrying is cleared even when the login failed, so a new attempt can start at once. On
	/// error, nothing else changes.
	/// </summary>
	public static void HandleSnsLogin(Parameter arg, Error error)
	{
		_isLoginTrying = false;
		if ( error == null ) 
		{
			// A missing or null "type" becomes an empty string, so Equals is never called on null
			// and the result is treated as a platform login.
			string type = arg.ContainsKey( "type" ) ? arg["type"] as string : null;
			type = type == null ? string.Empty : type;
			if ( type.Equals( "select" ) )
			{
				HtHive.SnsLogin_Select(arg);
			}
			else
			{
				Pj1._htHiveData._uid = arg.ContainsKey( "uid" ) ? arg["uid"] as string : null;
				// Unlike "uid", these keys are read without a check, so a result missing "vid" or
				// "sessionToken" throws KeyNotFoundException.
				Pj1._htHiveData._vid = arg["vid"] as string;
				Pj1._htHiveData._sessionToken = arg["sessionToken"] as string;
				
				//GuestState or HiveState.
				if( type.Equals( "guest" ) )
				{
					UserInfo.Instance.isGuset = true;
					SetState( State.Play_GuestState );
                }
                else
                {
					// A platform login started from guest play quits the application instead of
					// switching state.
					if( _is_GuestState_HiveLogin == true )
					{
						Util.Assert( Pj1._htHiveData._state == State.Play_GuestState, string.Empty );
						Util.ApplicationQuit();
					}
					else
					{
						UserInfo.Instance.isGuset = false;
						SetState( State.Play_HiveState );
					}
				}
			}
			
			// The waiting popup is hidden, and the push preference is sent again, after every
			// successful login except one that ends by quitting.
			CommonUi._waitingPopup.SetActive( false );
			HtHive.PushDescription_UsePush( OptionConfig.GetPushAlarm() );
		}
	}

	///	@brief Result delegate of native-sdk. All API Result receiver place.
	public static void ResultDelegate(Api api, Parameter arg, Error error)
	{
		HtLog.Log(string.Format("[ResultDelegate] Api:{0}", api.ToString()));
		HtLog.Log(arg);
		HtLog.Log(error);
		
		switch(api)
		{
			#region SNS
		case Api.Social_Initialize: 
			if(error == null)
			{
				Pj1._htHiveData._isAuthorized = (bool)arg["isAuthorized"];
				
				Pj1._htHiveData._did = arg["did"] as string;
				
				// For example, "platform" gives Title_HiveState, while a missing or unknown value
				// gives Title_FirstRun.
				string autoLoginType = arg.ContainsKey( "autoLoginType" ) ? arg["autoLoginType"] as string : null;
				autoLoginType = ( autoLoginType == null ) ? string.Empty : autoLoginType;
				HtLog.Log( string.Format( "autoLoginType is {0}.", autoLoginType ) );
				
				switch(autoLoginType)
				{
				case "guest": SetState( State.Title_GuestState ); break;
				case "platform": SetState( State.Title_HiveState ); break;
				case "authorized": SetState( State.Title_LogoutState ); break;
				default : SetState( State.Title_FirstRun ); break;
				}

                if ( _hiveInitResultCb != null )
                {
                    _hiveInitResultCb();
                }
			}
			break;

		case Api.Sns_Login : HandleSnsLogin(arg, error); break;
		case Api.Sns_Logout : 
			if(error == null) 
			{
				
			} 
			break;
		#endregion

		#region Promotion
		case Api.Promotion_Show : 
			if(error == null) 
			{
				
			} 
			break;
		case Api.Inapp_Description: 
			if(error == null) 
			{
				HtPID.HandleInappDescriptionResult(arg); 
			} 
			break;
		#endregion

		#region Billing
		case Api.Inapp_Restore: 
			HtPurchaseRalratia.HandleInappRestoreResult(arg, error); 
			break;
		case Api.Inapp_Purchase:
			HtPurchaseRalratia.HandleInappPurchaseResult(arg, error);
			break;
		#endregion
			
		default: break;
		}
		
		if(error != null)
		{

			// Cancelled and unsupported operations are ignored. A purchase FailOperation is also
			// ignored here, because HandleInappPurchaseResult already shows a message for it. Any
			// other error is logged, and in DEV builds it is also shown in a popup.
			if ( error.code == Error.Code.CancelOperation || error.code == Error.Code.NotSupported )
			{
				//skip
			}
			else if ( api == Api.Inapp_Purchase && error.code == Error.Code.FailOperation )
			{
				//skip
			}
			else
			{
				string errorString = string.Format("Hive ResultDelegate Error.\n api {0}\n arg {1}\n error {2}", api.ToString(), HtLog.Log(arg), HtLog.Log(error));
				HtLog.Log( errorString );
				
				if ( BuildConfig._config == BuildConfig.Config.DEV )
				{
					CommonUi.SetDevErrorPopup( errorString );
				}
			}
		}

        // Observers run after the internal handling above, so they see the updated state. They
        // must not register or unregister during this loop, because changing a Dictionary while
        // enumerating it throws.
        foreach ( KeyValuePair< object, HiveResultCb > cbItem in _hiveResultCbDict )
        {
            cbItem.Value( api, arg, error );
        }
	}
	
	public static bool _is_GuestState_HiveLogin	= false;
	public static bool _isLoginTrying 			= false;
	public static float _loginTryTime 			= 0.0f;
	public static bool IsLoginTryAvailable()
	{
		// Returns false only while an attempt is in flight and less than 10 seconds have passed.
		// With a login at 100.0, a check at 105.0 gives false, and a check at 110.5 gives true
		// even if no result has arrived.
		if (_isLoginTrying == true && Time.time - _loginTryTime < 10)
		{
			return false;
		}

		return true;
	}
	
    public static bool Login(HtHive.LoginType loginType, bool is_GuestState_HiveLogin)
	{
        bool t = true;
        Util.Assert( IsLoginTryAvailable() == t );
		
		if( is_GuestState_HiveLogin == true )
		{
			Util.Assert( Pj1._htHiveData._state == State.Play_GuestState , string.Empty );
		}
		
		// These are set before calling the SDK because HandleSnsLogin reads
		// _is_GuestState_HiveLogin when the result comes back.
		_is_GuestState_HiveLogin	= is_GuestState_HiveLogin;
		_isLoginTrying 				= true;
		_loginTryTime				= Time.time;

		string errorOutput = string.Empty;
		if(HtHive.SnsLogin(loginType, ref errorOutput) == false)
		{
			_isLoginTrying = false;
			Util.Assert(false, string.Format("Login Failed.\n{0}", errorOutput));
			return false;
		}
		
		return true;
	}
	
	public static void Logout()
	{
		HtHive.SnsLogout();
		// Only the vid is cleared; uid and sessionToken keep their last values.
		Pj1._htHiveData._vid = null;
		SetState(State.Title_LogoutState);
	}
}
