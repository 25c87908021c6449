// Stands in for the Igaworks analytics/ads/push plug-ins (IgaworksCore, AdBrix, LiveOps; Android and iOS): each call is recorded and logged.
using System.Collections.Generic;
using UnityEngine;
using IgaworksCore;
using IgaworksUnity;

namespace IgaworksCore
{
	// Every plug-in call, in order, as "Name(arg, ...)".
	public static class IgaworksCalls
	{
		public static readonly List<string> Calls = new List<string>();

		internal static void Record(string name, params object[] args)
		{
			string call = name + "(" + string.Join(", ", args) + ")";
			Calls.Add(call);
			Debug.Log("[Igaworks] " + call);
		}
	}
}

namespace IgaworksUnity
{
	// Local pushes the device would show: id -> text.
	public static class LocalPushes
	{
		public static readonly Dictionary<int, string> Pending = new Dictionary<int, string>();
	}
}

/// <summary>
/// Each method only records its call; none reaches the native Android plug-in, so no event is sent
/// and no popup is shown.
/// </summary>
public class IgaworksUnityPluginAOS
{
	public static void InitPlugin() { IgaworksCalls.Record("InitPlugin"); }

	public class Common
	{
		public static void startApplication() { IgaworksCalls.Record("Common.startApplication"); }
		public static void startSession() { IgaworksCalls.Record("Common.startSession"); }
		public static void endSession() { IgaworksCalls.Record("Common.endSession"); }
		public static void setUserId(string userId) { IgaworksCalls.Record("Common.setUserId", userId); }
	}

	public class Adbrix
	{
		public static void firstTimeExperience(string name) { IgaworksCalls.Record("Adbrix.firstTimeExperience", name); }
		public static void buy(string name) { IgaworksCalls.Record("Adbrix.buy", name); }
	}

	public class LiveOps
	{
		public static void initialize() { IgaworksCalls.Record("LiveOps.initialize"); }
		public static void resume() { IgaworksCalls.Record("LiveOps.resume"); }
		public static void enableService(bool enable) { IgaworksCalls.Record("LiveOps.enableService", enable); }
		public static void setTargetingData(string key, string value) { IgaworksCalls.Record("LiveOps.setTargetingData", key, value); }
		public static void setNotificationIconName(string name) { IgaworksCalls.Record("LiveOps.setNotificationIconName", name); }
		public static void requestPopupResource() { IgaworksCalls.Record("LiveOps.requestPopupResource"); }
		public static void showPopUp(string spaceKey) { IgaworksCalls.Record("LiveOps.showPopUp", spaceKey); }

		public static void setNormalClientPushEvent(long seconds, string contentText, int eventId, bool alwaysShow)
		{
			IgaworksCalls.Record("LiveOps.setNormalClientPushEvent", seconds, contentText, eventId, alwaysShow);
			// The text waits in Pending under its event id, replacing any earlier one; nothing is
			// shown when the seconds pass.
			LocalPushes.Pending[eventId] = contentText;
		}

		public static void cancelClientPushEvent(int eventId)
		{
			IgaworksCalls.Record("LiveOps.cancelClientPushEvent", eventId);
			LocalPushes.Pending.Remove(eventId);
		}
	}
}

public class IgaworksCorePluginIOS : MonoBehaviour
{
	public static void IgaworksCoreWithAppKey(string appKey, string hashKey, bool useIgaworksRewardServer) { IgaworksCalls.Record("IgaworksCoreWithAppKey", appKey, hashKey, useIgaworksRewardServer); }
	public static void SetCallbackHandler(string objectName) { IgaworksCalls.Record("SetCallbackHandler", objectName); }
	public static void SetUserId(string userId) { IgaworksCalls.Record("SetUserId", userId); }
}

public class IgaworksCommercePluginIOS : MonoBehaviour { }
public class IgaworksCouponPluginIOS : MonoBehaviour { }
public class IgaworksNanooPluginIOS : MonoBehaviour { }

public class AdBrixPluginIOS : MonoBehaviour
{
	public static void FirstTimeExperience(string name) { IgaworksCalls.Record("AdBrix.FirstTimeExperience", name); }
	public static void Buy(string name) { IgaworksCalls.Record("AdBrix.Buy", name); }
}

public class LiveOpsPluginIOS : MonoBehaviour
{
	public static void LiveOpsSetCallbackHandler(string objectName) { IgaworksCalls.Record("LiveOpsSetCallbackHandler", objectName); }
	public static void LiveOpsInitPush() { IgaworksCalls.Record("LiveOpsInitPush"); }
	public static void LiveOpsSetRemotePushEnable(bool enable) { IgaworksCalls.Record("LiveOpsSetRemotePushEnable", enable); }
	public static void LiveOpsSetTargetingStringData(string value, string key) { IgaworksCalls.Record("LiveOpsSetTargetingStringData", value, key); }
	public static void LiveOpsPopupGetPopups() { IgaworksCalls.Record("LiveOpsPopupGetPopups"); }
	public static void LiveOpsPopupShowPopups(string spaceKey) { IgaworksCalls.Record("LiveOpsPopupShowPopups", spaceKey); }

	public static void LiveOpsRegisterLocalPushNotification(int localPushId, string date, string body, string button, string soundName, int badgeNumber, Dictionary<string, string> customPayload)
	{
		// Sound name, badge number and custom payload are ignored, and nothing is shown at the
		// date; only the body is kept, under its id.
		IgaworksCalls.Record("LiveOpsRegisterLocalPushNotification", localPushId, date, body, button);
		LocalPushes.Pending[localPushId] = body;
	}

	public static void LiveOpsCancelLocalPush(int localPushId)
	{
		IgaworksCalls.Record("LiveOpsCancelLocalPush", localPushId);
		LocalPushes.Pending.Remove(localPushId);
	}
}
