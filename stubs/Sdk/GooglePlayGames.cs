// Stands in for Google Play Games (PlayGamesPlatform, AndroidTokenClient): Activate makes it Social.Active; it signs in the one local user and keeps achievement progress.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public class Achievement
	{
		public string Id;
		public double Progress;
		public bool IsUnlocked { get { return Progress >= 100.0; } }
	}
}

namespace GooglePlayGames.Android
{
	public static class AndroidTokenClient
	{
		public static bool apiAccessDenied;
		public static bool internalError;
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		bool _authenticated;
		public readonly Dictionary<string, BasicApi.Achievement> Achievements = new Dictionary<string, BasicApi.Achievement>();

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return this; } }
		public string userName { get { return _authenticated ? LocalPlayer.Name : ""; } }
		public string id { get { return userName; } }
		public bool authenticated { get { return _authenticated; } }

		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			_authenticated = true;
			if (DebugLogEnabled) Debug.Log("[Play Games] signed in " + LocalPlayer.Name);
			// Sign-in here always succeeds, with no dialog, and the callback runs before
			// Authenticate returns; the real Play Games sign-in can fail and answers later.
			callback(true);
		}

		public bool IsAuthenticated() { return _authenticated; }
		public void SignOut() { _authenticated = false; }
		public string GetUserId() { return id; }
		public string GetUserEmail() { return _authenticated ? LocalPlayer.Name + "@localhost" : ""; }
		public string GetAccessToken() { return _authenticated ? "google:" + LocalPlayer.Name : ""; }

		// Progress only rises; the callback hears false when nobody is signed in.
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!_authenticated)
			{
				callback(false);
				return;
			}
			if (!Achievements.TryGetValue(achievementID, out BasicApi.Achievement a))
				Achievements[achievementID] = a = new BasicApi.Achievement { Id = achievementID };
			a.Progress = Math.Max(a.Progress, progress);
			callback(true);
		}

		public void ShowAchievementsUI()
		{
			// No achievements screen opens in this stub; each achievement's progress is only
			// logged.
			foreach (BasicApi.Achievement a in Achievements.Values)
				Debug.Log(string.Format("[Play Games] achievement {0}: {1}%", a.Id, a.Progress));
		}
	}
}
