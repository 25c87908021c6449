/*
 * Runs the dungeon's tip menu: a main button opens or closes a spread of tip buttons, and each tip
 * button closes the spread and opens one tutorial tip view. Init finds the objects by path under
 * the page and registers OnClick with the game manager, and Clear removes that registration.
 * Clicks are ignored while a card use is active or while the card deck action is active or
 * stopped.
 */
using UnityEngine;

public class DgDungeonTipAction {

	private GameObject _tipMainBtn;
	private GameObject _tipBtnSpread;
	private GameObject _tipCardBtn;
	private GameObject _tipBoxBtn;
	private GameObject _tipBattleBtn;
	private GameObject _tipTempleBtn;
	
	#region Interface
	
	public void Init(GameObject pageUi)
    {
		// Every child below is found by a fixed path, so renaming these objects in the prefab
		// breaks Init.
		Transform tipNode = pageUi.GetComponent<Transform>().FindChild("Anchor/UpsideUI_NodeItem/Tutorial");
		
		
		_tipMainBtn = tipNode.FindChild("btn_Tutorial").gameObject;
		
		_tipBtnSpread = tipNode.FindChild("spread").gameObject;
		
		_tipCardBtn = tipNode.FindChild("spread/Tip_Card").gameObject;
		
		_tipBoxBtn = tipNode.FindChild("spread/Tip_Box").gameObject;
		
		_tipBattleBtn = tipNode.FindChild("spread/Tip_Battle").gameObject;
		
		_tipTempleBtn = tipNode.FindChild("spread/Tip_Dice").gameObject;
		
		// The spread starts closed, and the main button toggles it.
		_tipBtnSpread.SetActive(false);
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}
	
	public void Update()
    {
	}
	
	public void Clear()
    {
		// Removes the handler registered in Init, so no click reaches this object after the page
		// is torn down.
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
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
		
		// Dispatch is by the clicked object's name, so these strings must match the child names
		// found in Init.
		switch (uiObj.name)
		{
		case "btn_Tutorial":

            if (_tipBtnSpread.activeSelf == false)
            {
                _tipBtnSpread.SetActive(true);
            }
            else
            {
                _tipBtnSpread.SetActive(false);
            }

			break;
		case "Tip_Card":

            _tipBtnSpread.SetActive(false);

            Pj1._tutorialTipViewUi.CreateTipView(TutorialTipViewUi.TipType.Card);

			break;
		case "Tip_Box":
			{
                _tipBtnSpread.SetActive(false);

                Pj1._tutorialTipViewUi.CreateTipView(TutorialTipViewUi.TipType.Chest);
            }
			break;
		case "Tip_Battle":

                _tipBtnSpread.SetActive(false);

                Pj1._tutorialTipViewUi.CreateTipView(TutorialTipViewUi.TipType.Battle);
   
			break;
		case "Tip_Dice":

                _tipBtnSpread.SetActive(false);

                Pj1._tutorialTipViewUi.CreateTipView(TutorialTipViewUi.TipType.Dice);

			break;
		}
	}
	
	#endregion	
}
