using VelraRia;

public static class HtHive
{
	public enum Service
	{
		basePlatform,
		facebook,
		googleplus,
	}
	
	public enum LoginType
	{
		Hive,
		Guest,
	}
	
	public enum PromotionShowType
	{
		Notice,
		Event,
		Offerwall,
	}
	
	public enum SnsShowType
	{
		home,
		inquiry_inquire,
		faq,
	}
	
	public enum FriendType
	{
		game,
		other,
		all
	}
	
	const bool kUseStaging_TEST_SERVER = true;
	const bool kUseStaging_LIVE_SERVER = false;
	/// <summary>
	/// Selects the live-server value; the test-server constant is not referenced in this file.
	/// </summary>
	public const bool _useStaging = kUseStaging_LIVE_SERVER;
	
	/// <summary>
	/// Maximum length of additionalInfo for a purchase; HtPurchaseRalratia checks against the same
	/// value.
	/// </summary>
	public const int kAdditionalInfoMaxLength = 150;
	
	#region Social Api
	public static bool SocialInitialize(ResultDelegate resultDelegate)
	{
		// Always returns false, so HtHiveMgr.Init records the SDK as not initialized.
		bool ret = false;
		return ret;
	}

	/// arg["type"] is "guest" for a guest login.
	public static bool SnsLogin(LoginType loginType, ref string errorOutput)
	{
		Parameter arg = null;
		if ( loginType == LoginType.Guest )
		{
			arg = new Parameter();
			arg["type"] = "guest";
		}
		
		// Always reports success; the built arg is never used.
		return true;
	}

	public static void SnsLogout()
	{
	}

	public static void SocialShow_terms(string redirectURL = null)
	{
	}

	public static void SnsLogin_Select(Parameter arg)
	{
	}

	#endregion
	
	/// arg["type"] is "notice" 
	/// 				"event"
	/// 				"offerwall"
	///
	/// arg["forced"] can be used when case of notice. value is Boolean type.
	public static void PromotionShow(PromotionShowType showType, bool forced = false, string additionalInfo = null)
	{
		Parameter arg = new Parameter();
		switch(showType)
		{
		case PromotionShowType.Notice: arg["type"] = "notice"; break;
		case PromotionShowType.Event: arg["type"] = "event"; break;
		case PromotionShowType.Offerwall: arg["type"] = "offerwall"; break;
		// Each enum value is mapped above, so this only fires for a value cast from an int.
		default : Util.Assert(false); break;
		}
		
		if ( showType == PromotionShowType.Notice )
		{
			if ( forced )
			{
				arg["forced"] = true;
			}
			if ( additionalInfo != null )
			{
				arg["additionalInfo"] = additionalInfo;
			}
		}
		
		if ( showType == PromotionShowType.Offerwall )
		{
			int serverId = (int)Util.GetCurrentServer();
			// Builds a one-field JSON string, e.g. server 3 gives {"server":"3"}.
			arg["additionalInfo"] = "{" + string.Format("\"server\":\"{0}\"", serverId) + "}";
		}
	}

	/// arg["type"] is "home"
	///				   "inquiry/inquire"
	///				   "faq"
	public static void SnsShow(SnsShowType snsShowType)
	{
		Parameter arg = new Parameter();
		switch(snsShowType)
		{
		case SnsShowType.home: arg["type"] = "home"; break;
		case SnsShowType.inquiry_inquire: arg["type"] = "inquiry/inquire"; break;
		case SnsShowType.faq: arg["type"] = "faq"; break;
		default : Util.Assert(false); break;
		}
	}

	public static void SnsUser()
	{
	}

	/// arg["service"] is "facebook" when the facebook service is used.
	/// arg["type"] is "game" or "other" or "all"
	public static void SnsFriends(Service service, FriendType friendType)
	{
		Parameter arg = new Parameter();
		if (service == Service.facebook )
		{
			arg["service"] = "facebook";
		}
		// The enum names are lowercase, so ToString yields "game", "other" or "all".
		arg["type"] = friendType.ToString();
	}

	#region Billing Api
	/// @return Error object reference. If it is null, no error occurred.
	public static Error InappRestore()
	{
		return null;
	}
	
	/// @return Error object reference. If it is null, no error occurred.
	public static Error InappPurchase(string pid, string additionalInfo)
	{
		// A null or empty additionalInfo is accepted; only text longer than 150 characters is
		// rejected.
		if ( additionalInfo != null && additionalInfo.Length > kAdditionalInfoMaxLength )
		{
			return new Error(Error.Code.InvalidArg, "additionalInfo.Length > kAdditionalInfoMaxLength");
		}
		
		Parameter arg = new Parameter();
		arg["pid"] = pid;
		if ( additionalInfo != null && additionalInfo.Length > 0 )
		{
			arg["additionalInfo"] = additionalInfo;
		}
		
		return null;
	}
	
	/// @return Error object reference. If it is null, no error occurred.
	public static Error InappFinish()
	{
		if ( BuildConfig._platform == BuildConfig.Platform.Ralratia )
		{
			return null;
		}
		
		return null;
	}
	#endregion

	#region Transfers,
	public static void SnsPost_Googleplus()
	{
	}
	#endregion

	#region Push Register + SNS message
	public static void PushRegister()
	{
	}

	public static void PushDescription_UsePush(bool usePush)
	{
	}

	public static void SnsMessage_Hub(string msgTarget_vid)
	{
	}

	public static void SnsMessage_Facebook(string msgTarget_facebookId)
	{
	}
	#endregion

	#region Promotion
	public static bool Promotion_GetOfferwallState()
	{
		return false;
	}
	#endregion
}
