/*
 * Holds tutorial flags, counters and effect records as static fields shared by all code that reads
 * or writes them. Clear restores the fields to their declared starting values, apart from
 * END_FINAL_TUTORIAL_CLIENT_STEP, which it leaves as is. SetEmphasisFx starts an emphasis effect
 * at most once per object name and keeps its id under that name.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialGlobalData
{
	public enum OutGameTutorialnServerStep { STEP_FIVE = 5 }	// values of _outGame_Tutorial_Server_Step
	public static bool			_chapterCardDeckHide = false;
	public static bool			_chapterCardDeckShowAction = false;
	/// <summary>
	/// -1 marks no value for the int scene, view and stage fields here, and Clear returns them to
	/// -1.
	/// </summary>
	public static int			_createStroyTipView = -1;
	public static List<int>		_createStoryTipButton = new List<int>();

    public static int           _createTutorialEventTipView = -1;
    public static List<int>     _createTutorialEventTipBtn = new List<int>();
	
	public static bool			_activeShopPage = true;
	public static bool			_activeGradePage = true;
	public static bool			_activeStatsPage = true;
	public static bool			_activeLevelPage = true;
	public static bool			_activeItemExtractPage = true;

    public static bool          _activePolishPage = true;
	
	/// <summary>
	/// Zero means no hero code recorded.
	/// </summary>
	public static uint			_heroPageFirstHeroCode = 0;
	
	public static Dictionary<string, float> _createStoryEndDiceFx = new Dictionary<string, float>();
	public static Dictionary<string, float> _createStoryEndCardFx = new Dictionary<string, float>();
	
	public static bool			_dungeonBackBtnDisable = false;
	public static bool			_dungeonAutoBtnDisable = false;
	public static bool			_dailyQuestBtnDisable = false;

    public static int           _dungeonBattleStartEventScene = -1;
	
	public static int			_autoChangeEventScene = -1; 
	public static int			_autoChangeEventSceneStage = -1; // BaseStage.Type
	public static string		_autoChangeEventSceneStagePageName = string.Empty;
	
	/// <summary>
	/// Effect ids keyed by object name, filled by SetEmphasisFx.
	/// </summary>
	public static Dictionary<string, int> _playEmphasisFx = new Dictionary<string, int>();
    public static int           _emphasisReservationScene = -1;
    public static string        _emphasisReservationStageName = string.Empty;
    public static string        _emphasisReservationFx = string.Empty;
    public static string        _emphasisReservationObjectName = string.Empty;

	public static int			kTutorislServerStepEnd = 8;
    public static int           _outGame_Tutorial_Server_Step = 0;

    public static int           _final_Tutorial_Client_Step = -1;
    public static int           END_FINAL_TUTORIAL_CLIENT_STEP = 8;
	
	/// <summary>
	/// Passes fxName, obj's transform and the layer number one above obj's to the effect manager
	/// and stores the returned id; a second call for an object with the same name does nothing,
	/// even with another fxName, until the entry is cleared.
	/// </summary>
	public static void SetEmphasisFx(string fxName, GameObject obj)
	{
		if(_playEmphasisFx.ContainsKey(obj.name) == false)
		{
            int fxId = Pj1._fxMgr.PlayFx(fxName, obj.transform, Vector3.zero, obj.layer + 1, -1.0f, null, false, true);
			_playEmphasisFx.Add(obj.name, fxId);
		}
	}

	/// <summary>
	/// Forgets the stored ids only; no call is made to the effect manager here.
	/// </summary>
	public static void ClearEmphasisFx()
	{
		_playEmphasisFx.Clear();
	}
	
	public static void Clear()
	{
		_chapterCardDeckHide = false;
		_chapterCardDeckShowAction = false;
		_createStroyTipView = -1;
		_createStoryTipButton.Clear();

        _createTutorialEventTipView = -1;
        _createTutorialEventTipBtn.Clear();

		_activeShopPage = true;
		_activeGradePage = true;
		_activeStatsPage = true;
		_activeLevelPage = true;
		_activeItemExtractPage = true;

        _activePolishPage = true;
		
		_heroPageFirstHeroCode = 0;
		
		_createStoryEndDiceFx.Clear();
		_createStoryEndCardFx.Clear();
		
		_dungeonBackBtnDisable = false;
		_dungeonAutoBtnDisable = false;
		_dailyQuestBtnDisable = false;
        _dungeonBattleStartEventScene = -1;
		
		_autoChangeEventScene = -1;
		_autoChangeEventSceneStage = -1;
		_autoChangeEventSceneStagePageName = string.Empty;
		
		_playEmphasisFx.Clear();

        _emphasisReservationScene = -1;
        _emphasisReservationStageName = string.Empty;
        _emphasisReservationFx = string.Empty;
        _emphasisReservationObjectName = string.Empty;

		// kTutorislServerStepEnd is a mutable static, so it is set back to its starting value of 8
		// along with the other fields.
		kTutorislServerStepEnd = 8;
        _outGame_Tutorial_Server_Step = 0;

        _final_Tutorial_Client_Step = -1;
	}
}
