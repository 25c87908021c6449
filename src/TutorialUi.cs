/*
 * Builds the tutorial overlay and its popup page, and wires an exit-confirmation popup whose texts
 * come from row "900" of db_popupString. It keeps a queue of up to three tip buttons that slide
 * between three slot positions. CreateTip pushes a button in at slot 0 and shifts the others one
 * slot up, dropping the oldest when full. Clicking a button opens its tip through
 * Pj1._tutorialTipViewUi and slides the buttons behind it down one slot, while Update animates
 * those slides and hides the buttons while a tip view is open. Init must run first, since it finds
 * the objects the other methods use and registers the click and tip-view callbacks that Uninit
 * removes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class TutorialUi
{
	// define
	private const int			MaxTopBtnCount	= 3;
	/// <summary>
	/// Seconds a button takes to slide to its target slot; MaxTopBtnCount is the number of slots,
	/// matching the Tip_box1 to Tip_box3 children read in Init.
	/// </summary>
	private const float			MoveBtnTime		= 0.3f;

	private GameObject			_tutorialUi;			//UI_Tutorial prefab
	private GameObject			_tutorialUiPopup;		//UI_Tutorial_Popup prefab
	private GameObject			_appQuit;

	// TutorialUI root object
	private GameObject[]		_tipBtnGo;
	/// <summary>
	/// Local positions of the slots, index 0 being Tip_box1, where new buttons appear.
	/// </summary>
	private Vector3[]			_tipBtnPosition = new Vector3[MaxTopBtnCount];
	private GameObject			_tutorialBgBtn;
	private Transform			_tipBtnParent;
	/// <summary>
	/// Set by SetTipBtnVisible and reapplied by Update on every frame in which no tip view is open.
	/// </summary>
	private bool				_tipbtnActive = true;
	private class TipBtnData
	{
		public float			_moveTimer = 0.0f;
		public GameObject		_btnObject;
		public TutorialTipViewUi.TipType _tipType;
		/// <summary>
		/// Slot the button rests at; _nextPosIndex is the slot it is sliding to, or -1 while still,
		/// and _moveTimer counts seconds spent on the current slide.
		/// </summary>
		public int				_currentPosIndex = -1;
		public int				_nextPosIndex = -1;
	};
	/// <summary>
	/// Newest first: index 0 is the button added last, and older ones sit at higher slots.
	/// </summary>
	private List<TipBtnData>	_tipBtnDataList = new List<TipBtnData>();

	// Popup
	private GameObject			_exitPopup;

	//-----------------------------------------------

	public GameObject				GetTutorialGo()
	{
		return _tutorialUi;
	}

	public GameObject				GetTutorialBgBtn()
	{
		return _tutorialBgBtn;
	}

	public void						SetQuitVisible(bool flag)
	{
		_appQuit.SetActive(flag);
	}

	public bool						IsActiveExitPopup()
	{
		return _exitPopup.activeSelf;
	}
		
	//-----------------------------------------------

	public void						Init()
	{
		_tutorialUi 					= Util.AddUiPage((int)UiUtil.LayerName.UI_Tutorial, "UiPage/UI_Tutorial", true, true, true, true);
		_tutorialUiPopup				= Util.AddUiPage((int)UiUtil.LayerName.UI_Tutorial_Popup, "UiPage/UI_Tutorial_Popup", true, true, true, true);

		Transform		tutorialTrfm	= _tutorialUi.transform;
		Transform		popupTrfm		= _tutorialUiPopup.transform;

		_appQuit						= tutorialTrfm.FindChild("Anchor/Bn_TuAppQuit").gameObject;
		_appQuit.SetActive(false);

		_exitPopup						= popupTrfm.FindChild("Anchor/MsgBox_Basic").gameObject;

		Transform		subPopupTrfm	= _exitPopup.transform;

		ArrayList		data			= null;

		// Entries are read by position: the message, then the label of Bn_TuMsgBox_01 (which
		// OnClick treats as cancel), then the label of Bn_TuMsgBox_02 (which quits); a missing
		// entry leaves that label's text null.
		TableData.GetTableList("db_popupString", "900", out data);

		if( data.Count == 0 )
		{
			Util.Assert(false);
		}

		string			title			= null;
		string			cancel			= null;
		string			ok				= null;

		title						= data[0] as string;

		if( data.Count >= 2 )
		{
			cancel					= data[1] as string;
		}

		if( data.Count >= 3 )
		{
			ok						= data[2] as string;
		}
	
		subPopupTrfm.FindChild("Label_Msg").GetComponent<UILabel>().text					= title;
		subPopupTrfm.FindChild("Bn_TuMsgBox_01/Label").GetComponent<UILabel>().text			= cancel;
		subPopupTrfm.FindChild("Bn_TuMsgBox_02/Label").GetComponent<UILabel>().text			= ok;

		_tutorialUi.SetActive(true);
		_tutorialUiPopup.SetActive(true);

		_tutorialBgBtn	 				= _tutorialUi.transform.FindChild("Anchor/Tutorial_Bg").gameObject;

		// One button per TipType, indexed by its numeric value; the switch relies on the five enum
		// values being 0 to 4. All start hidden until CreateTip shows one.
		_tipBtnGo						= new GameObject[5];

		for(int i = 0; i < 5; ++i)
		{
			switch( i )
			{
				case (int)TutorialTipViewUi.TipType.Dice:
				{
					_tipBtnGo[i]		= tutorialTrfm.FindChild("Anchor/Tip/Tip_Dice").gameObject;
				}
				break;

				case (int)TutorialTipViewUi.TipType.Chest:
				{
					_tipBtnGo[i]		= tutorialTrfm.FindChild("Anchor/Tip/Tip_Box").gameObject;
				}
				break;

				case (int)TutorialTipViewUi.TipType.Card:
				{
					_tipBtnGo[i]		= tutorialTrfm.FindChild("Anchor/Tip/Tip_Card").gameObject;
				}
				break;

				case (int)TutorialTipViewUi.TipType.Daily:
				{
					_tipBtnGo[i]		= tutorialTrfm.FindChild("Anchor/Tip/Tip_Daily").gameObject;
				}
				break;

				case (int)TutorialTipViewUi.TipType.Battle:
				{
					_tipBtnGo[i]		= tutorialTrfm.FindChild("Anchor/Tip/Tip_Battle").gameObject;
				}
				break;
			}

			_tipBtnGo[i].SetActive(false);
		}

		_tipBtnParent = tutorialTrfm.FindChild("Anchor/Tip");
		_tipBtnParent.gameObject.SetActive(true);

		for(int i = 0; i < MaxTopBtnCount; ++i)
		{
			// Each slot must exist as Tip_box1, Tip_box2 and Tip_box3 under Anchor/Tip.
			Transform			poistion = _tipBtnParent.FindChild("Tip_box"+(i+1));
			if (poistion == null)
			{
				Util.Assert(false);
			}

			_tipBtnPosition[i] = poistion.localPosition;
		}

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);

		// This callback hides or shows the buttons at once when a tip view opens or closes.
		Pj1._tutorialTipViewUi.RegisterTutorialTipViewChangeHandler(TutorialTipViewChangeFeedBack);
	}

	//-----------------------------------------------

	public void						Uninit()
	{
		UnityEngine.Object.Destroy(_tutorialUi);
		UnityEngine.Object.Destroy(_tutorialUiPopup);

		_tutorialUi						= null;
		_tutorialUiPopup				= null;

		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._tutorialTipViewUi.UnRegisterTutorialTipViewChangeHandler(TutorialTipViewChangeFeedBack);
	}

	//-----------------------------------------------

	public void						Update()
	{
		List<GameObject>			removeBtnList = new List<GameObject>();

		for(int i = 0; i < _tipBtnDataList.Count; i++)
		{
			// An open tip view hides every button; otherwise visibility follows _tipbtnActive.
			if( Pj1._tutorialTipViewUi.IsActive() == true )
			{
				_tipBtnDataList[i]._btnObject.SetActive(false);
			}
			else
			{
				if( _tipbtnActive )
				{
					_tipBtnDataList[i]._btnObject.SetActive(true);
				}
				else
				{
					_tipBtnDataList[i]._btnObject.SetActive(false);
				}			
			}

			if( _tipBtnDataList[i]._nextPosIndex != -1 )
			{
				_tipBtnDataList[i]._moveTimer += Time.deltaTime;

				// Linear slide from the resting slot toward the target: direction times full
				// distance times fraction equals start + (end - start) * fraction, so after 0.15 s
				// of a 0.3 s slide the button is halfway.
				float fraction = _tipBtnDataList[i]._moveTimer / MoveBtnTime;
				if( fraction >= 1.0f )
				{
					fraction = 1.0f;
				}

				Vector3 startPos	= _tipBtnPosition[_tipBtnDataList[i]._currentPosIndex];
				Vector3 endPos		= _tipBtnPosition[_tipBtnDataList[i]._nextPosIndex];

				float dist			= Vector3.Distance(startPos, endPos) * fraction;
				Vector3 vector		= endPos - startPos;
				vector.Normalize();

				// At the end the button snaps exactly onto the slot, which becomes its resting
				// slot, and the move state resets.
				if( fraction == 1.0f )
				{
					_tipBtnDataList[i]._btnObject.transform.localPosition = endPos;

					_tipBtnDataList[i]._currentPosIndex = _tipBtnDataList[i]._nextPosIndex;
					_tipBtnDataList[i]._nextPosIndex	= -1;
					_tipBtnDataList[i]._moveTimer		= 0;
				}
				else
				{
					_tipBtnDataList[i]._btnObject.transform.localPosition = startPos + vector * dist;
				}
			}
		}

		for(int i = 0; i < removeBtnList.Count; i++)
		{
			RemoveTipBtn(removeBtnList[i]);
		}
		removeBtnList.Clear();
	}

	//-----------------------------------------------

	public void						OnClick(GameObject uiObj)
	{
		// Tip buttons are matched by object identity before the named buttons are checked.
		for(int i = 0; i < _tipBtnDataList.Count; ++i)
		{
			if (_tipBtnDataList[i]._btnObject == uiObj)
			{
				// Opening the view fires the change callback, which hides all buttons, before this
				// entry is removed.
				Pj1._tutorialTipViewUi.CreateTipView(_tipBtnDataList[i]._tipType);

				_tipBtnDataList[i]._btnObject.SetActive(false);
				_tipBtnDataList.Remove(_tipBtnDataList[i]);
				// After Remove, the entry that followed the clicked one sits at index i, so only
				// it and older entries shift down: [A@0, B@1, C@2] with B clicked becomes [A, C]
				// and C targets slot 1.
				ReflashBtnMove(i);
				return;
			}
		}

		switch (uiObj.name) 
		{
			case "Bn_TuAppQuit":
			{
				// Each branch checks the current visibility, so a click that doesn't match the
				// popup's state does nothing; opening and cancelling swap the popup and the quit
				// button.
				if (_appQuit.activeSelf) 
				{
					_exitPopup.SetActive(true);
					_appQuit.SetActive(false);
				}
			}
			break;

			case "Bn_TuMsgBox_BlackBg":
			case "Bn_TuMsgBox_Close":
			case "Bn_TuMsgBox_01":
			{
				if (_exitPopup.activeSelf) 
				{
					_exitPopup.SetActive(false);
					_appQuit.SetActive(true);
				}
			}
			break;
				
			case "Bn_TuMsgBox_02":
			{
				if (_exitPopup.activeSelf) 
				{
					Util.ApplicationQuit();
				}
			}
			break;

			default:
			break;
		}
	}

	//-----------------------------------------------

	private void				RemoveTipBtn(GameObject obj)
	{
		for(int i = 0; i < _tipBtnDataList.Count; ++i)
		{
			if (_tipBtnDataList[i]._btnObject == obj)
			{
				_tipBtnDataList[i]._btnObject.SetActive(false);
				_tipBtnDataList.Remove(_tipBtnDataList[i]);
				ReflashBtnMove(i);
				return;
			}
		}
	}

	//-----------------------------------------------

	public void				ClearTipBtn()
	{
		// Hides and forgets every button without touching slot positions, so the next CreateTip
		// starts from an empty queue.
		for(int i = 0; i < _tipBtnDataList.Count; ++i)
		{
			_tipBtnDataList[i]._btnObject.SetActive(false);
		}
		_tipBtnDataList.Clear();
	}

	//-----------------------------------------------

	private void				ReflashBtnMove(int cutIndex)
	{
		// An idle entry targets one slot below where it rests; a moving one retargets one below
		// its current target.
		for(int i = cutIndex; i < _tipBtnDataList.Count; ++i)
		{
			if( _tipBtnDataList[i]._nextPosIndex == -1 )
			{
				_tipBtnDataList[i]._nextPosIndex = _tipBtnDataList[i]._currentPosIndex - 1;
			}
			else
			{
				_tipBtnDataList[i]._nextPosIndex = _tipBtnDataList[i]._nextPosIndex - 1;
			}
		}
	}

	//-----------------------------------------------

	public void				CreateTip(TutorialTipViewUi.TipType type)
	{
		// When all three slots are taken, the last and oldest entry is hidden and dropped to make
		// room.
		if( _tipBtnDataList.Count >= MaxTopBtnCount )
		{
			_tipBtnDataList[_tipBtnDataList.Count-1]._btnObject.SetActive(false);
			_tipBtnDataList.Remove(_tipBtnDataList[_tipBtnDataList.Count-1]);
		}


		// Walks from oldest to newest so each entry compares against its older neighbour, whose
		// target is already settled.
		for(int i = _tipBtnDataList.Count-1; i >= 0; --i)
		{
			if(_tipBtnDataList[i]._nextPosIndex == -1 )
			{
				_tipBtnDataList[i]._nextPosIndex = _tipBtnDataList[i]._currentPosIndex + 1;
			}
			else
			{
				_tipBtnDataList[i]._nextPosIndex = _tipBtnDataList[i]._nextPosIndex + 1;
			}

			// A target past the last slot cancels the move and the entry stays where it is.
			if( _tipBtnDataList[i]._nextPosIndex >= MaxTopBtnCount ) 
			{
				_tipBtnDataList[i]._nextPosIndex = -1;
			}

			if( _tipBtnDataList[i]._nextPosIndex != -1 &&
				i + 1 < _tipBtnDataList.Count )
			{
				// An entry may not move onto or past the slot its older neighbour will hold,
				// resting or moving. With [A@0, B@1], B targets 2 and A targets 1, below B's 2, so
				// both move and the new button takes slot 0.
				if( _tipBtnDataList[i+1]._nextPosIndex == -1      
				 && _tipBtnDataList[i+1]._currentPosIndex <= _tipBtnDataList[i]._nextPosIndex )
				{
					_tipBtnDataList[i]._nextPosIndex = -1;
				}
				else if( _tipBtnDataList[i+1]._nextPosIndex != -1 
				 && _tipBtnDataList[i+1]._nextPosIndex <= _tipBtnDataList[i]._nextPosIndex )
				{
					_tipBtnDataList[i]._nextPosIndex = -1;
				}
			}
		}

		// 새로운 버튼 생성
		TipBtnData		data = new TipBtnData();

		data._btnObject = _tipBtnGo[(int)type];

		data._btnObject.SetActive(true);
		data._currentPosIndex		= 0;
		data._tipType				= type;

		data._btnObject.transform.parent			= _tipBtnParent;
		// The new button is placed directly at slot 0 without sliding, reparented under the tip
		// parent with unit scale.
		data._btnObject.transform.localPosition		= _tipBtnPosition[0];
		data._btnObject.transform.localScale		= Vector3.one;
		Util.RegisterUIButtonMessage(data._btnObject);

		_tipBtnDataList.Insert(0, data);
	}

	//-----------------------------------------------

	public void						SetTipBtnVisible(bool flag)
	{
		for (int i = 0; i < _tipBtnDataList.Count; ++i)
		{
			_tipBtnDataList[i]._btnObject.SetActive(flag);
		}

		// Stored so Update keeps applying the choice every frame while no tip view is open.
		_tipbtnActive = flag;
	}

	//-----------------------------------------------

	private void					TutorialTipViewChangeFeedBack(bool active)
	{
		for (int i = 0; i < _tipBtnDataList.Count; ++i)
		{
			// When showing, this ignores _tipbtnActive; Update reapplies that flag on its next
			// pass.
			if( active )
			{
				_tipBtnDataList[i]._btnObject.SetActive(false);
			}
			else
			{
				_tipBtnDataList[i]._btnObject.SetActive(true);
			}
		}
	}
}
