/*
 * Drives the end-of-map cherry screens of a daily dungeon: a prompt to go home or continue, a
 * monster popup that fades in, holds and fades out, and a reward panel. Init builds the page once,
 * fills in the button labels and cherry icon, and keeps OnClick registered until Uninit.
 * ActivateInput or ActivateReward then hides the main dungeon page and shows one panel, and
 * Deactivate restores the dungeon page. Update runs the popup fade only after Bn_go starts it, and
 * closes everything when the fade out ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DgDailyCherryAcuqireUi
{
	private	GameObject		_pageUi			= null;
	private	GameObject		_cherryInput	= null;
	private	UILabel			_cherryInput_Title	= null;
	private	GameObject		_monsterPopup	= null;
	private	GameObject		_rewardCheck	= null;
	private	GameObject		_rewardView		= null;
	private	GameObject		_rewardPerfectView		= null;

	// state
	private	bool			_isActivate		= false;
	private	bool			_isCherry		= false;

	// Monster Popup
	private enum MONSTERPOPUP
	{
		none		= 0,
		active		= 1,
		idle		= 2,
		destroy		= 3,
	}
	/// <summary>
	/// Seconds for the fade in, the fully visible hold and the fade out of the monster popup.
	/// </summary>
	private float			_monsterPopupActiveTime		= 1.0f;
	private float 			_monsterPopupIdleTime		= 2.0f;
	private float 			_monsterPopupDestroyTime	= 1.0f;

	private float 			_timer						= 0.0f;
	private MONSTERPOPUP	_monsterPopupStep			= MONSTERPOPUP.none;
	private	UISprite		_cherryInputSprite			= null;

	public bool	IsActivate()
	{
		return _isActivate;
	}

	public void	Init()
	{
		_pageUi =  Util.AddUiPage(10, "UiPage/UI_Reward_Daily", true, true, true, true);

		_cherryInput = _pageUi.transform.FindChild("Anchor/cherry_input").gameObject;

		ArrayList data = null;
		// Row 130 holds the prompt title format at index 0 and the home and go button labels at
		// indexes 1 and 2.
		TableData.GetTableList("db_popupString", "130", out data);

		_cherryInput.transform.FindChild("Bn_home/Label").GetComponent<UILabel>().text =  data[1] as string;
		_cherryInput.transform.FindChild("Bn_go/Label").GetComponent<UILabel>().text   =  data[2] as string;

		_cherryInput_Title = _cherryInput.transform.FindChild("Label").GetComponent<UILabel>();
		_cherryInputSprite = _cherryInput.transform.FindChild("Sprite").GetComponent<UISprite>();
		
		_monsterPopup	  = _pageUi.transform.FindChild("Anchor/monster_popup").gameObject;
		_rewardCheck	  = _pageUi.transform.FindChild("Anchor/booty_check").gameObject;
		_rewardView		  = _pageUi.transform.FindChild("Anchor/booty_check/Item").gameObject;
		_rewardView.SetActive(false);
		
		_rewardPerfectView		  = _pageUi.transform.FindChild("Anchor/booty_check/Item_Bonus").gameObject;
		_rewardPerfectView.SetActive(false);
        
		// The icon comes from the first cherry node, in table order, whose prize has a non-empty
		// cherry name. If no node has one, the sprite is left as it is.
		foreach(KeyValuePair<int,DgNode> iter in Pj1._dungeon._nodeTable)
		{
			if(iter.Value.GetNodeType() == DgNode.Type.Cherry)
			{
				string cherryType = iter.Value._prizeData.GetCherryName();
				if(cherryType != string.Empty)
				{
					_cherryInputSprite.spriteName = CherryUtil.GetCherrySpriteName(cherryType);
					break;
				}
			}
		}

		_cherryInput.SetActive(false);
		_monsterPopup.SetActive(false);
		_rewardCheck.SetActive(false);

		// The page itself stays visible; the Activate methods show the panels inside it.
		_pageUi.SetActive(true);

		// Call Back
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}

	public void Uninit()
	{
		// Call Back
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		
		UnityEngine.Object.Destroy(_pageUi);
		_pageUi = null;
	}

	public void Update()
	{
		switch(_monsterPopupStep)
		{
			case MONSTERPOPUP.active:

				_timer += Time.deltaTime;
				// The timer is clamped so the alpha ends at exactly 1 and the equality check below
				// can fire. With 0.3 s frames the timer goes 0.3, 0.6, 0.9, then 1.2, which is
				// clamped to 1.0, and the step moves to idle.
				if(_timer >= _monsterPopupActiveTime)
				{
					_timer = _monsterPopupActiveTime;
			   	}

				float alpha = _timer / _monsterPopupActiveTime;
				ProcessMonsterPopupAlpha(alpha);

				if(_timer == _monsterPopupActiveTime)
				{
					_monsterPopupStep = MONSTERPOPUP.idle;
					_timer = 0;
				}

				break;
			
			case MONSTERPOPUP.idle:

				_timer += Time.deltaTime;
				if(_timer >= _monsterPopupIdleTime)
				{
					_monsterPopupStep = MONSTERPOPUP.destroy;
					_timer = 0;
				}
				break;

			case MONSTERPOPUP.destroy:

				_timer += Time.deltaTime;
				if(_timer >= _monsterPopupDestroyTime)
				{
					_timer = _monsterPopupDestroyTime;
			   	}
				
				// Fades from 1 to 0 over _monsterPopupDestroyTime, then resets the step and closes
				// all panels through Deactivate.
				float destAlpha = 1.0f - (_timer / _monsterPopupDestroyTime);
				ProcessMonsterPopupAlpha(destAlpha);
				
				if(_timer == _monsterPopupDestroyTime)
				{
					_monsterPopupStep = MONSTERPOPUP.none;
					_timer = 0;
					Deactivate();
				}
				break;
		}
	}

	public void	ActivateInput()
	{
		// Both Activate methods do nothing while a panel is already showing.
		if(_isActivate)
			return;
		
		Pj1._dungeon._dungeonUi._pageUi.SetActive(false);

		_isActivate = true;
		_isCherry	= false;

		// Only a cherry node that still has its type object counts. When none is left, the map is
		// marked clear and the screen closes at once.
		foreach(KeyValuePair<int,DgNode> iter in Pj1._dungeon._nodeTable)
		{
			if(iter.Value.GetNodeType() == DgNode.Type.Cherry && iter.Value.IsNodeTypeObj())
			{
				_isCherry 	= true;
				break;
			}
		}

		if(_isCherry == false)
		{
			Pj1._dungeon._isMapClear = true;
			Deactivate();
			return;
		}


		ArrayList data = null;
		TableData.GetTableList("db_popupString", "130", out data);

		string strText = data[0] as string;
		// Turns a literal backslash-n in the table text into a line break before the total cherry
		// count is inserted.
		strText = strText.Replace(@"\n", "\n");
		_cherryInput_Title.text = string.Format(strText, GameData._dungeonData._totalCherryCount.ToString());
		_cherryInput.SetActive(true);
	}

	public void	ActivateReward(string typeName, int cherryCount, string bonusName, int bonusCount)
	{
		if(_isActivate)
			return;
		
		Pj1._dungeon._dungeonUi._pageUi.SetActive(false);
		
		_isActivate = true;
		_rewardCheck.SetActive(true);

		
		// The two-item view is used only when a real bonus name comes with a positive count;
		// otherwise the single-item view shows the cherry reward.
		if(bonusName != "empty" && bonusCount > 0)
		{
			_rewardPerfectView.SetActive(true);

			// PERFECT 보상 획득
			_rewardPerfectView.transform.FindChild ("Item_bonus1/Label_title").GetComponent<UILabel>().text = CherryUtil.GetStrValue(typeName, "title");
			_rewardPerfectView.transform.FindChild ("Item_bonus1/Label_value").GetComponent<UILabel>().text = cherryCount.ToString();
			_rewardPerfectView.transform.FindChild ("Item_bonus1/Sprite_cherry").GetComponent<UISprite>().spriteName = CherryUtil.GetCherrySpriteName(typeName);

			_rewardPerfectView.transform.FindChild ("Item_bonus2/Label_title").GetComponent<UILabel>().text = CherryUtil.GetStrValue(bonusName, "title");
			_rewardPerfectView.transform.FindChild ("Item_bonus2/Label_value").GetComponent<UILabel>().text = bonusCount.ToString();
			_rewardPerfectView.transform.FindChild ("Item_bonus2/Sprite_cherry").GetComponent<UISprite>().spriteName = CherryUtil.GetCherrySpriteName(typeName);
		}
		else
		{
			_rewardView.SetActive(true);
			
			_rewardView.transform.FindChild ("Label_title").GetComponent<UILabel>().text = CherryUtil.GetStrValue(typeName, "title");
			_rewardView.transform.FindChild ("Label_value").GetComponent<UILabel>().text = cherryCount.ToString();
			_rewardView.transform.FindChild ("Sprite_cherry").GetComponent<UISprite>().spriteName = CherryUtil.GetCherrySpriteName(typeName);
		}
	}

	// 비활성
	public void	Deactivate()
	{
		Pj1._dungeon._dungeonUi._pageUi.SetActive(true);
		
		_cherryInput.SetActive(false);
		_monsterPopup.SetActive(false);
		_rewardCheck.SetActive(false);
		
		_isActivate = false;
	}

	public void	OnClick(GameObject uiObj)
	{
		if(_isActivate == false)
			return;

		switch(uiObj.name)
		{
		// CherryInput
		case "Bn_home":
			Pj1._dungeon._isMapClear = true;
			Deactivate();
			break;
		case "Bn_go":
			_monsterPopupStep = MONSTERPOPUP.active;
			_timer = 0;

			_cherryInput.SetActive(false);
			_monsterPopup.SetActive(true);
			// Sets every popup child to alpha 0 as the popup appears, so the fade in starts from
			// invisible.
			ProcessMonsterPopupAlpha(0.0f);
			break;

		// Reward
		case "Bn_reward_ok":
			Deactivate();
			break;



		}
	}

	private void ProcessMonsterPopupAlpha(float alpha)
	{
		// Only direct children are faded. Each child gets its UILabel alpha set if it has one,
		// otherwise its UISprite alpha.
		for (int i = 0; i < _monsterPopup.transform.childCount; i++)
		{
			UILabel uiLabel = _monsterPopup.transform.GetChild(i).GetComponent<UILabel>();
			if(uiLabel != null)
			{
				uiLabel.color = new Color(uiLabel.color.r, uiLabel.color.g, uiLabel.color.b, alpha);
				continue;
			}
			
			UISprite uiSprite = _monsterPopup.transform.GetChild(i).GetComponent<UISprite>();
			if(uiSprite != null)
			{
				uiSprite.color = new Color(uiSprite.color.r, uiSprite.color.g, uiSprite.color.b, alpha);
				continue;
			}	
		}
	}
}
