/*
 * Reports hero-collection milestones to Google Play Games through Unity's Social API, using
 * VELSABEX.GoogleLogin for setup and sign-in state. Init initializes the login layer if needed and
 * always starts a login. CheckAchievement maps a hero count to an achievement ID and unlocks it
 * only while signed in. ShowAchievementsUI opens the achievements screen, or starts a login when
 * initialized but signed out.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePGS {
    /// <summary>
    /// The index order follows GetAchievementID: entries 0 to 6 match counts 10, 20, 30, 40, 55, 70
    /// and 85, and entry 7 matches the book's maximum hero count.
    /// </summary>
    public static readonly string[] achIDList =
    {
        "ACHIEVEMENT_ID_PLACEHOLDER_10", "ACHIEVEMENT_ID_PLACEHOLDER_20",
        "ACHIEVEMENT_ID_PLACEHOLDER_30", "ACHIEVEMENT_ID_PLACEHOLDER_40",
        "ACHIEVEMENT_ID_PLACEHOLDER_55", "ACHIEVEMENT_ID_PLACEHOLDER_70",
        "ACHIEVEMENT_ID_PLACEHOLDER_85", "ACHIEVEMENT_ID_PLACEHOLDER_MAX"
	};
	
	public static void Init(VELSABEX.GoogleLogin.OnLoginResult onLoginResult) {
		if(VELSABEX.GoogleLogin._isInited == false) {
			VELSABEX.GoogleLogin.Init();
		}
		VELSABEX.GoogleLogin.Login(onLoginResult, null);
	}
	
	/// <summary>
	/// A count gets an ID only on an exact match, so 55 gives entry 4 while 54 or 56 give null. The
	/// fixed counts are tested first, so if MaxHeroCount equals one of them, the earlier entry
	/// wins.
	/// </summary>
	public static string GetAchievementID (int heroCnt) {
        string achievement = null;
        
        if (heroCnt == 10){
            achievement = achIDList[0];
        }
        else if (heroCnt == 20){
            achievement = achIDList[1];
        }
        else if (heroCnt == 30){
            achievement = achIDList[2];
        }
        else if (heroCnt == 40){
            achievement = achIDList[3];
        }
        else if (heroCnt == 55){
            achievement = achIDList[4];
        }
        else if (heroCnt == 70){
            achievement = achIDList[5];
        }
        else if (heroCnt == 85){
            achievement = achIDList[6];
        }
        else if (heroCnt == GameData._bookData.MaxHeroCount){
            achievement = achIDList[7];
        }
        return achievement;
    }
	
	public static void CheckAchievement (int heroCnt) {
        // When not initialized or not signed in, the milestone is dropped rather than kept for
        // later.
        if (VELSABEX.GoogleLogin._isInited == false || VELSABEX.GoogleLogin._isLogined == false) {
            return;
        }

        string achievement = GetAchievementID(heroCnt);
        if (achievement != null) {
            // Progress of 100 unlocks the achievement outright, and a failed report only reaches
            // Util.Assert with an empty message.
            Social.ReportProgress(achievement, 100.0f, (bool success) => {
                Util.Assert(success, string.Empty);
            } );
        }
    }

    public static void ShowAchievementsUI (){
        if (VELSABEX.GoogleLogin._isInited) {
            if (VELSABEX.GoogleLogin._isLogined) {
                Social.ShowAchievementsUI();
            }
            else {
                // Starts a login with no handler instead of showing the screen; when not
                // initialized, nothing happens.
                VELSABEX.GoogleLogin.Login(null, null);
            }
        }
    }
}
