/*
 * Returns build-specific values chosen by buildType: the store package name, the price currency
 * and indexed test strings for purchases. A build type with no case logs an error and gives an
 * empty string. The test-string arrays line up by index.
 */
using UnityEngine;

public class BuildInfo 
{
	public static bool		UseTestServer			= false;
	public static BuildInfo	s_Instance				= new BuildInfo();

	/// <summary>
	/// eBuildType.Max marks the build type as unset. No shown code assigns any other value.
	/// </summary>
	static eBuildType 		_buildType				= eBuildType.Max;
	public static eBuildType  buildType
	{
		get
		{
			if ( _buildType == eBuildType.Max )
			{
			}
			
			return _buildType;
		}
	}

	private static string[] InAppPids = new string[]
	{
	};

	#region Test strings
	static string[] formattedString = new string[]
	{ 
		"0.99$"
	};
	static string[] localizedTitle = new string[]
	{
		"item name"
	};
	static string[] localizedDescription = new string[]
	{
		"item Description"
	};
	#endregion

	public static string GetPackageName()
	{	
		switch ( buildType )
		{
		case eBuildType.AppStore: return "com.galrarex.platformsample.normal.freefull.apple.global.ios.universal";
		case eBuildType.Google_Global: return "com.galrarex.platformsample.normal.freefull.google.global.android.common";
		default: Debug.LogError( "[error] GetPackageName >> unknown build type" ); break;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Each lookup indexes its array directly, so an index outside the array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string GetInappPid( int idx )
	{
		return InAppPids[ idx ];
	}

	public static string GetFormattedString( int idx )
	{
		// Index 0 of the three test arrays describes one item: "0.99$", "item name" and "item
		// Description".
		return formattedString[ idx ];
	}
	
	public static string GetLocalizedTitle( int idx )
	{
		return localizedTitle[ idx ];
	}
	
	public static string GetLocalizedDescription( int idx )
	{
		return localizedDescription[ idx ];
	}

	public static string GetPriceType()
	{
		// All the store builds named here price in "USD", except Tstore, which prices in "KRW".
		switch ( buildType )
		{
		case eBuildType.AppStore: 
		case eBuildType.Google_Global: 
		case eBuildType.Google_China: 
		case eBuildType.Samsung_Apps: return "USD";
		case eBuildType.Tstore: return "KRW";

		default: Debug.LogError( "[error] GetTapJoyActionKey_TutorialClear >> unknown build type" ); break;
		}
		
		return string.Empty;
	}

	#region singleton
	private BuildInfo()
	{
	}
	#endregion

}
