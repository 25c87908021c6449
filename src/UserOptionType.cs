/// <summary>
/// Per-user options that OptionConfig saves in PlayerPrefs (User_{nid}A/B).
/// </summary>
public class UserOptionType
{
	public int _autoBattlePlay;
	public int _autoBattlePlay2x;
	public bool _autoChapterPlay;
	public int _tutorialStep;
	public int _lastPlayMap;
	public int _lastPlayUnit;
	public int[] _useCard = new int[3];
	public bool _cbtSurvey;
	public long _rejection_limitedSale;
	public bool _cpiDisable;
	public bool _openedAdvancedArena;
	public int _last_adv_tier;

	public UserOptionType()
	{
		Clear();
	}

	// Manual 1x battles, no saved map or cards, and -1: no final tutorial step pending.
	public void Clear()
	{
		_autoBattlePlay = (int)UserData.BtPlayMode.Manual;
		_autoBattlePlay2x = (int)UserData.BtAutoMode.X1;
		_autoChapterPlay = false;
		_tutorialStep = -1;
		_lastPlayMap = 0;
		_lastPlayUnit = 0;
		for (int i = 0; i < _useCard.Length; i++)
			_useCard[i] = 0;
		_cbtSurvey = false;
		_rejection_limitedSale = 0L;
		_cpiDisable = false;
		_openedAdvancedArena = false;
		_last_adv_tier = (int)AdvancedArenaData.Tier.Invalid;
	}
}
