/*
 * Shows one tutorial tip popup at a time, built from a prefab chosen by TipType, and steps through
 * its Step_0, Step_1, … children. Steps advance either on a timer taken from each step's Animator
 * or through the up and down buttons, wrapping at both ends. Opening a tip notifies every
 * registered change handler, saves the battle player's play order and pauses battle, dungeon and
 * tutorial manager. DestroyTipView undoes each of these and unregisters the click handler. Update
 * must be called every frame: it advances steps and closes the view once the view or its Animator
 * is gone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialTipViewUi
{
	//==================================================
	// defines
	//==================================================

	public enum TipType
	{
		/// <summary>
		/// Values index _tipObjectName and TutorialUi's button array, so the order and the count of
		/// five must stay aligned with both: Dice maps to "Tutorial_Chapter_Dice", Chest to
		/// "Tutorial_Chapter_Box", and so on.
		/// </summary>
		Dice,
		Chest,
		Card,
		Daily,
		Battle,
	}

	//==================================================
	// members
	//==================================================

	// UI
	public string[] 		_tipObjectName =
	{
		"Tutorial_Chapter_Dice", "Tutorial_Chapter_Box", "Tutorial_Chapter_Card", "Tutorial_Daily", "Tutorial_Battle"
	};
	/// <summary>
	/// Callbacks told true when a tip opens and false when it closes; registration rejects
	/// duplicates by assertion.
	/// </summary>
	private List<TutorialTipViewChangeHandler> _tutorialTipViewHandlerList = new List<TutorialTipViewChangeHandler>();
	/// <summary>
	/// Battle play order to restore on close; recorded only when no view was held, so switching
	/// between tip types keeps the original order rather than the forced Pause.
	/// </summary>
	private BattlePlayer.PlayOrder			_preBattleState = BattlePlayer.PlayOrder.Pause;

	private GameObject						_currentTipView					= null;
	private Animator						_currentAnimator				= null;
	/// <summary>
	/// 0 means the current step's countdown hasn't started; otherwise the Time.time it started at,
	/// with _curLength holding the Animator state's length in seconds.
	/// </summary>
	private float							_curTime						= 0;
	private float							_curLength						= 0;

	private int								_currentStep					= 0;
	/// <summary>
	/// Index of the last Step_ child found, used as the wrap target when stepping down from Step_0.
	/// </summary>
	private int								_maxStep						= 0;
	private GameObject						_upBtnGo						= null;
	private GameObject						_downBtnGo						= null;

	/// <summary>
	/// DestroyTipView returns early while this is false, so repeated close calls do nothing.
	/// </summary>
	private bool							_isActive						= false;
 
	//==================================================
	// interface
	//==================================================

	public delegate void				TutorialTipViewChangeHandler(bool active);

	public void							RegisterTutorialTipViewChangeHandler(TutorialTipViewChangeHandler newHandler)
	{
		// Delegates to the same method on the same object compare equal, so registering one method
		// twice trips this assertion.
		Util.Assert( _tutorialTipViewHandlerList.Contains(newHandler) == false );

		_tutorialTipViewHandlerList.Add(newHandler);
	}

	public void							UnRegisterTutorialTipViewChangeHandler(TutorialTipViewChangeHandler handler)
	{
		bool								isUnReg	= true;

		// Asserts the handler is registered; List.Remove then drops its first occurrence.
		Util.Assert( _tutorialTipViewHandlerList.Contains(handler) == isUnReg );

		_tutorialTipViewHandlerList.Remove(handler);
	}

	//-----------------------------------------------
	public bool							IsActive()
	{
		return _isActive;
	}

	public void							Init()
	{
	}

	//-----------------------------------------------

	public void						Uninit()
	{
		DestroyTipView();
	}

	//-----------------------------------------------
	// 상황에 맞는 팝업 생성 처리
	public void							CreateTipView(TipType type)
	{
		// Handlers hear about the open before any view work, including the early return below for
		// an already open view of the same type.
		_isActive = true;

		for(int i = 0; i < _tutorialTipViewHandlerList.Count; ++i) 
		{
			_tutorialTipViewHandlerList[i].Invoke(_isActive);
		}
					
		bool		isFirstCreate = true;

		// 이전 tipview가 생성되어 있다면 처리..
		if (_currentTipView != null)
		{
			isFirstCreate = false;

			// Same tip type: the existing object is reused and put back on Step_0; the early
			// return skips the step count, the timer reset and the pause calls below.
			if (_currentTipView.name == _tipObjectName[(int)type])
			{
				_currentTipView.SetActive(true);

				if( _currentStep > 0 )
				{
					_currentTipView.transform.FindChild("Tip_Popup/Step_" + _currentStep).gameObject.SetActive(false);
					_currentTipView.transform.FindChild("Tip_Popup/Step_0").gameObject.SetActive(true);
					_currentStep = 0;
				}

				return;
			}
			else
			{
				// A different tip type: the old object is destroyed and rebuilt, while
				// isFirstCreate stays false so the click handler isn't registered twice and
				// _preBattleState is kept.
				UnityEngine.Object.Destroy(_currentTipView);
				_currentTipView = null;
			}
		}

		// tip view 생성
		_currentTipView = Util.AddUiPage("UiTutorial/" + _tipObjectName[(int)type], true, true, true, true);

		if (_currentTipView == null) 
		{
			Util.Assert(false);
		}

		_currentTipView.SetActive (true);
		_currentTipView.name = _tipObjectName [(int)type];

		// 카드 튜토리얼 예외 처리.. 하드 코딩 되어 있음..
		if( type == TipType.Card )
		{
			// Card tutorial labels come from fixed card IDs: Card1 to Card4 under Step_0/Cards get
			// sprite, name and description for IDs 5, 9, 15 and 10 in that order.
			uint[]		cardID = new uint[4];

			cardID[0]= 5;
			cardID[1]= 9;
			cardID[2]= 15;
			cardID[3]= 10;

			for( int i = 1; i <= 4; i++ )
			{
				Transform	child		= _currentTipView.transform.FindChild("Tip_Popup/Step_0/Cards/Card"+i);
				string		spriteName	= CardUtil.GetCardSpriteName(cardID[i-1]);
				string		name		= CardUtil.GetCardName(cardID[i-1]);
				string		desc		= CardUtil.GetCardDesc(cardID[i-1]);
				child.GetComponent<UISprite>().spriteName = spriteName;
				child.FindChild("Label_Name").GetComponent<UILabel>().text = name;
				child.FindChild("Label_Text").GetComponent<UILabel>().text = desc;
			}

			// The array is reused with only its first three entries overwritten, so Step_1's
			// Background Card1 to Card3 get names and descriptions for IDs 1, 2 and 3; the fourth
			// value is not read.
			cardID[0]= 1;
			cardID[1]= 2;
			cardID[2]= 3;

			for( int i = 1; i <= 3; i++ )
			{
				Transform	child		= _currentTipView.transform.FindChild("Tip_Popup/Step_1/Background/Card"+i);
				string		name		= CardUtil.GetCardName(cardID[i-1]);
				string		desc		= CardUtil.GetCardDesc(cardID[i-1]);
				child.FindChild("Label_Name").GetComponent<UILabel>().text = name;
				child.FindChild("Label_Text").GetComponent<UILabel>().text = desc;
			}

			{
				// The Card2 directly under Step_1, not the one under Background, gets card 6's
				// text, with no sprite set.
				Transform	child		= _currentTipView.transform.FindChild("Tip_Popup/Step_1/Card2");
				string		name		= CardUtil.GetCardName(6);
				string		desc		= CardUtil.GetCardDesc(6);
				child.FindChild("Label_Name").GetComponent<UILabel>().text = name;
				child.FindChild("Label_Text").GetComponent<UILabel>().text = desc;
			}
		}

		if( isFirstCreate )
		{
			// Registered only on a first create; DestroyTipView unregisters it when it removes the
			// view.
			Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		}

		// The prefab must have Bn_Up and Bn_Down under its root, since .gameObject is read
		// straight from each lookup.
		_upBtnGo	= _currentTipView.transform.FindChild("Bn_Up").gameObject;
		_downBtnGo	= _currentTipView.transform.FindChild("Bn_Down").gameObject;

		GameObject		go = _currentTipView.transform.FindChild("Tip_Popup/Step_0").gameObject;

		go.SetActive(true);
		// Each step's Animator drives its auto-advance; a step without one leaves this null, and
		// the next Update then closes the tip.
		_currentAnimator	= go.GetComponent<Animator>();
		_curTime			= 0.0f;
		_curLength			= 0.0f;
		_currentStep		= 0;
		_maxStep			= 0;

		// Counts consecutive Step_N children: with Step_0 and Step_1 present the loop stops at 2
		// and _maxStep becomes 1; a gap in the numbering ends the count early.
		for( ; ; )
		{
			Transform		child = _currentTipView.transform.FindChild("Tip_Popup/Step_"+_maxStep);

			if( child == null )
			{
				_maxStep--;
				break;
			}

			_maxStep++;
		}

		if( Pj1._battlePlayer != null )
		{
			if( isFirstCreate )
			{
				_preBattleState				= Pj1._battlePlayer._playOrder;
			}
			// Battle is forced to Pause on every create, but its previous order is saved only on
			// the first.
			Pj1._battlePlayer._playOrder	= BattlePlayer.PlayOrder.Pause;
		}

		if( Pj1._dungeon != null )
		{
			Pj1._dungeon.SetPause(true);
		}

		if( Pj1._tutorialMgr != null )
		{
			Pj1._tutorialMgr.SetPause(true);
		}
	}

	//-----------------------------------------------
	// 튜토리얼 팝업 비활성화 처리
	public void						DestroyTipView()
	{
		if (!_isActive)
		{
			return;
		}

		_isActive = false;

		for(int i = 0; i < _tutorialTipViewHandlerList.Count; ++i) 
		{
			_tutorialTipViewHandlerList[i].Invoke(_isActive);
		}

		// The click handler is unregistered only when a view object was held, matching the
		// registration made when it was built; UnloadUnusedAssets runs after the Destroy call.
		if (_currentTipView != null)
		{
			UnityEngine.Object.Destroy(_currentTipView);
			_currentTipView = null;

			ResourcesBundle.UnloadUnusedAssets();
			Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		}

		if( Pj1._battlePlayer != null )
		{
			// Restores whatever order was last saved, or Pause if none was saved before.
			Pj1._battlePlayer._playOrder = _preBattleState;
		}

		if( Pj1._dungeon != null )
		{
			Pj1._dungeon.SetPause(false);
		}

		if( Pj1._tutorialMgr != null )
		{
			Pj1._tutorialMgr.SetPause(false);
		}
	}

	//-----------------------------------------------

	public void						OnClick(GameObject uiObj)
	{
		// Buttons are told apart by GameObject name; any other name is ignored.
		switch (uiObj.name) 
		{
			case "Bn_Close":
			{
				DestroyTipView();
			}
			break;

			case "Bn_Up":
			{
				// Up moves to Step_(n+1), or wraps to Step_0 after the last one: with _maxStep 2,
				// Up at step 2 finds no Step_3 and goes to 0.
				Transform	child		= _currentTipView.transform.FindChild("Tip_Popup/Step_"+(_currentStep+1));
				bool		isLoop		= false;

				if( child == null )
				{
					child		= _currentTipView.transform.FindChild("Tip_Popup/Step_0");
					isLoop		= true;
				}

				if( child != null )
				{
					_currentTipView.transform.FindChild("Tip_Popup/Step_"+_currentStep).gameObject.SetActive(false);
				
					// GetComponentsInChildren skips inactive objects by default, so this zeroes
					// skeleton.Time only on skeletons still active after the old step was hidden
					// and before the new one is shown.
					SkeletonAnimation[] animations = _currentTipView.GetComponentsInChildren<SkeletonAnimation>();
					for(int i = 0; i < animations.Length; ++i)
					{
						animations[i].skeleton.Time = 0.0f;
					}

					child.gameObject.SetActive(true);
					_currentAnimator	= child.gameObject.GetComponent<Animator>();

					if( !isLoop )
					{
						_currentStep++;
					}
					else
					{
						_currentStep		= 0;
					}

					// Zeroing the timer makes Update read the new step's Animator length and
					// restart the auto-advance countdown from this click.
					_curTime			= 0.0f;
					_curLength			= 0.0f;
				}
			}
			break;

			case "Bn_Down":
			{
				// Down from step 0 looks for "Step_-1", finds nothing and wraps to _maxStep.
				Transform	child		= _currentTipView.transform.FindChild("Tip_Popup/Step_"+(_currentStep-1));
				bool		isLoop		= false;

				if( child == null )
				{
					child		= _currentTipView.transform.FindChild("Tip_Popup/Step_"+_maxStep);
					isLoop		= true;
				}

				if( child != null )
				{
					_currentTipView.transform.FindChild("Tip_Popup/Step_"+_currentStep).gameObject.SetActive(false);
				
					SkeletonAnimation[] animations = _currentTipView.GetComponentsInChildren<SkeletonAnimation>();

					for(int i = 0; i < animations.Length; ++i)
					{
						animations[i].skeleton.Time = 0.0f;
					}

					child.gameObject.SetActive(true);
					_currentAnimator	= child.gameObject.GetComponent<Animator>();

					if( !isLoop )
					{
						_currentStep--;
					}
					else
					{
						_currentStep		= _maxStep;
					}

					_curTime			= 0.0f;
					_curLength			= 0.0f;
				}
			}
			break;
		}
	}

	//-----------------------------------------------

	public void						Update()
	{
		// UI
		if( _currentAnimator != null && _currentTipView != null )
		{
			// The length is polled until it is non-zero, so a step whose Animator reports 0 never
			// starts its countdown; a length of 2.5 read at Time.time 10 advances on the first
			// frame at or after 12.5.
			if( _curTime == 0 )
			{
				_curLength = _currentAnimator.GetCurrentAnimatorStateInfo(0).length;

				if( _curLength != 0 )
				{
					_curTime		= Time.time;
				}
			}
			else if( _curTime + _curLength <= Time.time )
			{
				// Same forward step and wrap to Step_0 as the Up button.
				Transform	child		= _currentTipView.transform.FindChild("Tip_Popup/Step_"+(_currentStep+1));
				bool		isLoop		= false;

				if( child == null )
				{
					child		= _currentTipView.transform.FindChild("Tip_Popup/Step_0");
					isLoop		= true;
				}

				if( child != null )
				{
					_currentTipView.transform.FindChild("Tip_Popup/Step_"+_currentStep).gameObject.SetActive(false);

					SkeletonAnimation[] animations = _currentTipView.GetComponentsInChildren<SkeletonAnimation>();
					for(int i = 0; i < animations.Length; ++i)
					{
						animations[i].skeleton.Time = 0.0f;
					}

					child.gameObject.SetActive(true);
					_currentAnimator	= child.gameObject.GetComponent<Animator>();

					if( !isLoop )
					{
						_currentStep++;
					}
					else
					{
						_currentStep = 0;
					}

					_curTime			= 0.0f;
					_curLength			= 0.0f;
				}
			}
		}
		else
		{
			// Reached every frame while nothing is open; DestroyTipView then returns at its
			// _isActive check.
			DestroyTipView();
		}
	}
}
