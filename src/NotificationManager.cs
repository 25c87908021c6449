using UnityEngine;
using System;
using IgaworksCore;
using IgaworksUnity;
#if UNITY_ANDROID
using IgaworksUnityAOS;
#elif UNITY_IPHONE
using IgaworksUnityIOS;
#endif

public class NotificationManager
{
	private enum ContentID //key, notification_custom.ccd
	{
		Invalid = 0,

		식량완충 = 1,
		투기장포인트완충 = 2,
		투기장다음시즌 = 3,
		무료그림 = 4,
		파견완료 = 5,
		
		식량지급 = 11,
		금화지급 = 12,
		은화지급 = 13,
		그림지급 = 14,
		고급그림지급 = 15,
		경험치두배 = 16,
		은화두배 = 17,
		
		End = 18,
	}
	
	private static NotificationManager _instance = null;

	public static NotificationManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NotificationManager();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// 로그인 시점, 쌓인 정보들을 한번에 셋팅
	/// </summary>
	public void SetData()
	{
		bool HasInGameLanguage = false;
		var targetKey = string.Format("{0}_InGame_Language", GameData._userData._userNid); //InGame_Language, IGAWORKS의 설정값
		if (PlayerPrefs.HasKey(targetKey) == true)
		{
			var data = PlayerPrefs.GetString(targetKey);
			if (data == Pj1._languageCode)
			{
				HasInGameLanguage = true;
			}
		}
		if (HasInGameLanguage == false)
		{
			if (BuildConfig._platform == BuildConfig.Platform.Android)
			{
				IgaworksUnityPluginAOS.LiveOps.setTargetingData("InGame_Language", Pj1._languageCode);
			}
			else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
			{
				LiveOpsPluginIOS.LiveOpsSetTargetingStringData(Pj1._languageCode, "InGame_Language");
			}
			PlayerPrefs.SetString(targetKey, Pj1._languageCode);
		}
		
		var offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.UtcNow);
		string utc_offset = offset.TotalHours.ToString();
		if (BuildConfig._platform == BuildConfig.Platform.Android)
		{
			IgaworksUnityPluginAOS.LiveOps.setTargetingData("UTC_Offset", utc_offset);
			IgaworksUnityPluginAOS.LiveOps.setTargetingData("Connected_Server", Pj1._server.ToString());
		}
		else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
		{
			LiveOpsPluginIOS.LiveOpsSetTargetingStringData(utc_offset, "UTC_Offset");
			LiveOpsPluginIOS.LiveOpsSetTargetingStringData(Pj1._server.ToString(), "Connected_Server");
		}
		
		SetUserId();
		
		if (BuildConfig._platform == BuildConfig.Platform.Android)
		{
			IgaworksUnityPluginAOS.LiveOps.initialize();
		}
		else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
		{
			LiveOpsPluginIOS.LiveOpsInitPush();
		}
	}
	
	public void SetUserId()
	{
		var targetKey = string.Format("{0}_IgaworksSettedUserId", GameData._userData._userNid);
		if (PlayerPrefs.HasKey(targetKey) == false)
		{
			if (BuildConfig._platform == BuildConfig.Platform.Android)
			{
				IgaworksUnityPluginAOS.LiveOps.setTargetingData("UserName", GameData._userData._userSid);
			}
			else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
			{
				LiveOpsPluginIOS.LiveOpsSetTargetingStringData(GameData._userData._userSid, "UserName");
			}
			PlayerPrefs.SetInt(targetKey, 1);
		}		

		if (BuildConfig._platform == BuildConfig.Platform.Android)
		{
			IgaworksUnityPluginAOS.Common.setUserId(GameData._userData._userNid);
		}
		else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
		{
			IgaworksCorePluginIOS.SetUserId(GameData._userData._userNid);
		}
	}
	
	/// <summary>
	/// 로그인 시점, 이전 로컬 push를 삭제
	/// </summary>
	public void Clear()
	{
		for(var id = ContentID.식량완충; id < ContentID.End; ++id)
		{
			var tempId = GetId(id);
			if (BuildConfig._platform == BuildConfig.Platform.Android)
			{
				IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(tempId);
			}
			else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
			{
				LiveOpsPluginIOS.LiveOpsCancelLocalPush(tempId);
			}
		}
	}
	
	public void SetLocalPushNotification()
	{
		if(GameData._userData._userSid == string.Empty) return;
		
		SetFoodFullChargeNotify();
		SetFreePicChargeNotify();
		SetPvPTicketFullChargeNotify();
		SetPvPSeasonUpdateNotify();
		SetDispatchCompleteNotify();
	}
	
	/******************************************/
	/* notification: use case                */
	/******************************************/
	
	/// <summary>
	/// 식량 완충
	/// </summary>
	///	식량이 최대가 아닐 경우, 시간이 지나 증가할 때까지 시간 어림잡아 소요
	///	코드가 필요한 건, 두딘이 식량을 완충했을 때 재갱신을 위해서임
	public void SetFoodFullChargeNotify()
	{
		if (GameData._userData._food < GameData._userData._foodMax)
		{
			var currentTime = Util.GetUnixTimestampUtcNow(true);
			var diffTime = (GameData._userData._foodUpdateTime - currentTime);
			
			if (GameData._userData._food < GameData._userData._foodMax - 1)
			{
				int needCount = GameData._userData._foodMax - GameData._userData._food + 1; //max + 1
				var needTime = needCount * GameData._userData._foodUpdateInterval;
				if (needTime > 0)
				{
					diffTime += needTime;
				}
			}
			if (BuildConfig._platform == BuildConfig.Platform.Android)
			{
				AddNotification(diffTime, ContentID.식량완충);
			}
			else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
			{
				var when = currentTime + diffTime;
				string date = GetIOSpushDate(when);
				AddNotification(date, ContentID.식량완충);
			}
		}
	}
	
	/// <summary>
	/// 그림 무료 충전
	/// </summary>
	public void SetFreePicChargeNotify()
	{
		var currentTime = Util.GetUnixTimestampUtcNow(true);
		long free_time = (long)GameData._pictureData.next_time;
		
		if (currentTime < free_time)
		{
			if (BuildConfig._platform == BuildConfig.Platform.Android)
			{
				long diffTime = free_time - currentTime;
				AddNotification(diffTime, ContentID.무료그림);
			}
			else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
			{
				string date = GetIOSpushDate(free_time);
				AddNotification(date, ContentID.무료그림);
			}
		}
	}
	
	/// <summary>
	/// 투기장 포인트 완충
	/// </summary>
	///	시간으로 체력이 들어오는 컨텐츠, StaminaInfo
	public void SetPvPTicketFullChargeNotify()
	{
		if (PvpData._curTicket < PvpData._maxTicket)
		{
			long plrTime = (long)(PvpData._lastUpdate + PvpData._interval);
			var currentTime = Util.GetUnixTimestampUtcNow(true);
			var diffTime = plrTime - currentTime;
			
			if (PvpData._curTicket < PvpData._maxTicket - 1)
			{
				int needCount = PvpData._maxTicket - PvpData._curTicket + 1; //max + 1
				var needTime = needCount * (long)PvpData._interval;
				if (needTime > 0)
				{
					diffTime += needTime;
				}
			}
			if (BuildConfig._platform == BuildConfig.Platform.Android)
			{
				AddNotification(diffTime, ContentID.투기장포인트완충);
			}
			else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
			{
				var when = currentTime + diffTime;
				string date = GetIOSpushDate(when);
				AddNotification(date, ContentID.투기장포인트완충);
			}
		}
	}
	
	/// <summary>
	/// 투기장 새 시즌 갱신
	/// </summary>
	public void SetPvPSeasonUpdateNotify()
	{
		var currentTime = Util.GetUnixTimestampUtcNow(true);
		long nextSeason = (long)PvpData._nextSeason;
		
		if (currentTime < nextSeason)
		{
			if (BuildConfig._platform == BuildConfig.Platform.Android)
			{
				long diffTime = nextSeason - currentTime;
				long temp = 0;
				diffTime += temp;
				AddNotification(diffTime, ContentID.투기장다음시즌);
			}
			else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
			{
				string date = GetIOSpushDate(nextSeason);
				AddNotification(date, ContentID.투기장다음시즌);
			}
		}
	}
	
	/// <summary>
	/// 파견 완료
	/// </summary>
	public void SetDispatchCompleteNotify()
	{
		long when = GameData._dispatchData.GetLastCompleteTime();
		if(when > 0)
		{
			long currentTime = Util.GetUnixTimestampUtcNow(true);
			if (when > currentTime)
			{
				if (BuildConfig._platform == BuildConfig.Platform.Android)
				{
					long diffTime = when - currentTime;
					AddNotification(diffTime, ContentID.파견완료);
				}
				else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
				{
					string date = GetIOSpushDate(when);
					AddNotification(date, ContentID.파견완료);
				}
			}
		}
	}
	
	/******************************************/
	/* notification: base                     */
	/******************************************/
	private void AddNotification(long when, ContentID contentId)
	{
		int id = GetId(contentId);
		string contentText = GetContentText(id);
		IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(when, contentText, id, true);
	}
	
	private void AddNotification(string date, ContentID contentId)
	{
		int id = GetId(contentId);
		string contentText = GetContentText(id);
		string contentTitle = GetContentTitle();
		LiveOpsPluginIOS.LiveOpsRegisterLocalPushNotification(id, date, contentText, contentTitle, null, 0, null);
	}
	
	private string GetContentText(int id) //TextDefineTable - string TABLE
	{
		var key = id.ToString();
		var text = TableData.GetStr("db_notification", key, "text");
		return text;
	}
	
	private string GetContentTitle()
	{
		var text = TableData.GetStr("db_text_ui", "sns_invite_title", "text");
		return text;
	}
	
	private int GetId(ContentID contentId)
	{
		int id = (int)(contentId); //1~18
		return id;
	}
	
	private string GetIOSpushDate(long when)
	{
		DateTime tempWhen = Util.GetDateTime(when);
		string date = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", tempWhen.Year, tempWhen.Month, tempWhen.Day, tempWhen.Hour, tempWhen.Minute, tempWhen.Second);//yyyy/mm/dd/hh/mn/ss(여기서만 date override)
		return date;
	}
}
