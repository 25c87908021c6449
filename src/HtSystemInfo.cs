/*
 * Supplies app and device details as strings: the version from Version, model and OS from Unity's
 * SystemInfo, while country, language, mobile country code and MAC address always return empty.
 */
using UnityEngine;

public static class HtSystemInfo {

	public static  string getAppVersion()
	{
        return Version.GetCurViewVersion();
	}
	

	public static  string getDeviceModel()
    {
        return SystemInfo.deviceModel;
	}
	
	public static  string getOsVersion()
	{   
        return SystemInfo.operatingSystem;
    }

	public static  string getCountry()
	{   
        return string.Empty;
	}

	public static  string getLanguage()
	{   
        return string.Empty;
	}

	public static  string getMobileCountryCode()
    {   
        return string.Empty;
    }

	public static  string getMacAddress()
	{
        return string.Empty;
	}
}
