// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: by default one plain local user.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new LocalPlatform();
		public static ILocalUser localUser => Active.localUser;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string userName { get; }
		string id { get; }
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void Authenticate(ILocalUser user, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}

	public class LocalUser : ILocalUser
	{
		public string userName => "Local User";
		public string id => "0";
		public bool authenticated { get; internal set; }
	}

	public class LocalPlatform : ISocialPlatform
	{
		readonly LocalUser user = new LocalUser();
		public ILocalUser localUser => user;
		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			this.user.authenticated = true;
			callback?.Invoke(true);
		}
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log($"Social.ReportProgress {achievementID} {progress}");
			callback?.Invoke(user.authenticated);
		}
		public void ShowAchievementsUI() => Debug.Log("Social.ShowAchievementsUI");
	}
}
