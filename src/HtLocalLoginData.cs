/*
 * Saves and reads the last login platform and account strings through OptionConfig under two key
 * sets: Login_Platform, Login_Account and Login_FBUserName, and LoginData0 to LoginData2. The save
 * methods write a platform number plus account fields. The load methods return an empty string
 * unless the stored platform matches, and TryLoad falls back from a Login_ key to its LoginData
 * key. Clearing writes empty strings instead of removing keys.
 */
using System.Xml.Schema;
using UnityEngine;



public class HtLocalLoginData
{
    /// <summary>
    /// Platform numbers are kept as strings and compared against the loaded platform string.
    /// </summary>
    static  public readonly string kGuestPlatformNo = "1";
    static  public readonly string kFacebookPlatformNo = "2";
    static  public readonly string kGooglePlatformNo = "3";

    public HtLocalLoginData()
	{
	}

    public static bool IsFirstLogin()
    {
        // Only the presence of the keys matters, not their values, and PlayerPrefs is read here
        // directly.
        if ( UnityEngine.PlayerPrefs.HasKey("LoginData0") == false && UnityEngine.PlayerPrefs.HasKey("Login_Platform") == false)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A non-null primary value wins even when empty; the secondary is read only when the primary
    /// is null, and the default only when both are. For example, a null Login_Platform with
    /// LoginData0 set to "1" gives "1".
    /// </summary>
    private static  string TryLoad(string primaryKey, string secondaryKey, string defaultValue)
    {
        string result;
        
        result = OptionConfig.LoadStr(primaryKey);
        
        if (result == null)
        {
            result = OptionConfig.LoadStr(secondaryKey);
            if (result == null)
            {
                result = defaultValue;
            }
        }
        
        return result;
    }

    public static  void ClearAllLoginData()
    {
        OptionConfig.SaveStr("Login_Platform", string.Empty);
        OptionConfig.SaveStr("Login_Account", string.Empty);
        OptionConfig.SaveStr("Login_FBUserName", string.Empty);
        OptionConfig.SaveStr("LoginData0", string.Empty);
        OptionConfig.SaveStr("LoginData1", string.Empty);
        OptionConfig.SaveStr("LoginData2", string.Empty);
    }

    public static  void ClearGuestIdPwd()
    {
        OptionConfig.SaveStr("LoginData1", string.Empty);
        OptionConfig.SaveStr("LoginData2", string.Empty);
    }

    public static  void SaveGuestLoginData(string id, string pwd)
    {
        // The guest platform goes into both platform keys, and the id and password go only into
        // the LoginData keys.
        OptionConfig.SaveStr("Login_Platform", kGuestPlatformNo);
        OptionConfig.SaveStr("LoginData0", kGuestPlatformNo);
        OptionConfig.SaveStr("LoginData1", id);
        OptionConfig.SaveStr("LoginData2", pwd);
    }

    public static  void SaveFacebookLoginData( string userId , string userName )
    {
        // DEV builds show the user id in a message box.
        if (BuildConfig._config == BuildConfig.Config.DEV)
        {
            Util.MsgBox("SaveFacebookLoginData\n userId: " + userId, null, Util.MsgBoxBtnType.OK);
        }
        OptionConfig.SaveStr("Login_Platform", kFacebookPlatformNo);
        OptionConfig.SaveStr("Login_Account", userId);
        OptionConfig.SaveStr("Login_FBUserName", userName);
    }

    public static  void SaveGoogleLoginData(string googleEmail)
    {
        OptionConfig.SaveStr("Login_Platform", kGooglePlatformNo);
        OptionConfig.SaveStr("Login_Account", googleEmail);
    }

    public static  string LoadLastLoginedPlatform()
    {
        // Login_Platform is preferred, with LoginData0 as the fallback and an empty string as the
        // default.
        string result = TryLoad("Login_Platform", "LoginData0", string.Empty);


        return result;
    }

    public static  string LoadGuestId()
    {
        string result = string.Empty;
        
        string platform = OptionConfig.LoadStr("LoginData0");
        // The id is returned only when LoginData0 holds the guest number; a stored null becomes
        // empty.
        if (platform != null && platform == kGuestPlatformNo)
        {
            result = OptionConfig.LoadStr("LoginData1");
            
            if (result == null)
            {
                result = string.Empty;
            }
        }
        
        return result;
    }

    public static  string LoadGuestPwd()
    {
        string result = string.Empty;
        
        string platform = OptionConfig.LoadStr("LoginData0");
        if (platform != null && platform == kGuestPlatformNo)
        {
            // Same platform check as LoadGuestId, reading LoginData2.
            result = OptionConfig.LoadStr("LoginData2");
            
            if (result == null)
            {
                result = string.Empty;
            }
        }
        
        return result;
    }
	
	public static string LoadFacebookUserId()
	{
		string result = string.Empty;
		

		if(LoadLastLoginedPlatform()==kFacebookPlatformNo){
		
			// Login_Account is used, falling back to LoginData1 when it is null.
			result = TryLoad("Login_Account", "LoginData1", string.Empty);
		}

		return result;
	}
	
	public static string LoadFacebookUserName()
	{
		string result = string.Empty;
		
		if(LoadLastLoginedPlatform()==kFacebookPlatformNo){
			// The user name has no fallback key; null becomes empty.
			result = OptionConfig.LoadStr("Login_FBUserName");
			
			if (result == null)
			{
				result = string.Empty;
			}
		}
		
		return result;
	}

    public static string LoadGoogleEmail()
    {
        string result = string.Empty;
		
        if(LoadLastLoginedPlatform()==kGooglePlatformNo){
				
            // Same lookup as the Facebook id, gated on the Google platform number.
            result = TryLoad("Login_Account", "LoginData1", string.Empty);
        }

        return result;
    }


}
