/*
 * Keeps the auto and manual play buttons in line with the saved auto-play setting. Only one of
 * them is visible at a time: the one that switches to the other mode. The dice button is enabled
 * only in manual play. Init also covers a tutorial case, where both mode buttons are hidden and
 * the dice button stays enabled. OnClick flips the setting and stores it through OptionConfig, and
 * ButtonReflash re-applies the current setting.
 */
using UnityEngine;

public class DgHandAutoAction  {

	public GameObject _diceAutoModeGo;
	public GameObject _diceHandModeGo;
	
	#region Interface
	
	public void Init(GameObject pageUi)
    {
		Transform anchor = pageUi.GetComponent<Transform>().FindChild("Anchor");
		_diceAutoModeGo = anchor.FindChild("Bn_dice/Bn_auto").gameObject;
		_diceHandModeGo = anchor.FindChild("Bn_dice/Bn_hand").gameObject;

		// The tutorial flag takes priority over the saved auto-play value, so a tutorial always
		// plays by hand.
		if (TutorialGlobalData._dungeonAutoBtnDisable)
		{
			_diceHandModeGo.SetActive(false);
			_diceAutoModeGo.SetActive(false);
			
			Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceBtnState(true);
		}
		else if(GameData._userData._autoPlay)
		{
			_diceHandModeGo.SetActive(true);
			_diceAutoModeGo.SetActive(false);

			Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceBtnState(false);
		}
		else
		{
			_diceHandModeGo.SetActive(false);
			_diceAutoModeGo.SetActive(true);

			Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceBtnState(true);
		}
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}
	
	public void Update()
    {
	}
	
	public void Clear()
    {
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
	}
	
	/// <summary>
	/// Unlike Init, this does not check the tutorial flag, so calling it during the tutorial shows
	/// a mode button again.
	/// </summary>
	public void ButtonReflash()
	{
		if (GameData._userData._autoPlay)
		{
			_diceAutoModeGo.SetActive(false);
			_diceHandModeGo.SetActive(true);
			
			Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceBtnState(false);
		}
		else
		{
			_diceAutoModeGo.SetActive(true);
			_diceHandModeGo.SetActive(false);
			
			Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceBtnState(true);
		}
	}
	
	public void OnClick(GameObject uiObj)
    {
		if (Pj1._dungeon._cardUseAction.IsActive())
		{
			return;
		}
		
        if (Pj1._dungeon._dungeonUi._dgCardDeckAction.isActive())
        {
            return;
        }
        if (Pj1._dungeon._dungeonUi._dgCardDeckAction.IsStopAction())
        {
            return;
        }

		// Besides the card guards, clicks are also ignored while the option popup is open.
		if (Pj1._optionPopupPage.IsActive())
		{
			return;
		}
		switch (uiObj.name)
		{
		case "Bn_auto":
			// The new mode is written to user data and to OptionConfig; the dice button is
			// disabled because auto play rolls without it.
			GameData._userData._autoPlay = true;
			_diceAutoModeGo.SetActive(false);
			_diceHandModeGo.SetActive(true);
			OptionConfig.SetAutoChapterPlay(GameData._userData._autoPlay);
			
			Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceBtnState(false);
			
			break;
		case "Bn_hand":
			GameData._userData._autoPlay = false;
			_diceAutoModeGo.SetActive(true);
			_diceHandModeGo.SetActive(false);
			OptionConfig.SetAutoChapterPlay(GameData._userData._autoPlay);
			
			Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceBtnState(true);
			break;
		}
	}
	#endregion	
}
