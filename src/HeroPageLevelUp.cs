/*
 * Drives the hero level-up page: the player picks a number of Exp1 cherries with a slider or
 * plus/minus buttons, sees a preview of the resulting level, gauge fill and stats, and sends a
 * request to spend them. Init looks up the UI objects and registers click and game-event handlers.
 * Active resets the selection each time the page is shown, and Update recomputes the preview
 * whenever the slider moves or a button sets a flag. While isRequest is set, Update and OnClick do
 * nothing until the HeroDevelopExpOutput event calls RecieveUsedExpCherry, which queues timed
 * effects under a "LevelUp_N" key that Active and Deactive later clear through the previous key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeroPageLevelUp {
	//---------------------------------------------------------
	private bool _isActive = false;

	//---------------------------------------------------------
	private HeroPage _heroPage;

	//---------------------------------------------------------
	GameObject			_levelUpPageGo;
	GameObject			_lockLevelUpGo;
	UILabel				_levelLabel;
	UILabel				_expLabel;
	GameObject			_expCherrySpriteGo1;
	GameObject			_expCherrySpriteGo2;
	GameObject			_expCherrySpriteGo3;
	GameObject			_expCherrySpriteGo4;
	GameObject			_overGo;
	GameObject			_bnUseExpGo;
	GameObject			_bnUseExpDisableGo;
	UISprite			_sprt_bar1;
	UISprite			_sprt_bar2;
	UISprite			_fgSprt;
	GameObject			_bnMinusGo;
	GameObject			_bnPlusGo;
	/// <summary>
	/// Last slider value Update has seen; Update compares against it every frame to detect slider
	/// movement.
	/// </summary>
	float _silderValue;
	/// <summary>
	/// Level the current selection would reach, clamped to HeroData.kMaxLevel; Preview builds the
	/// "after" column and Bn_UseExp builds its after-snapshot from it.
	/// </summary>
	int					_resultLevel;
	/// <summary>
	/// Number of cherries currently selected, shared by the slider logic, the plus/minus buttons
	/// and the request.
	/// </summary>
	int					_cherryCount;
	float				_canTotalExp;
	UISlider			_cherrySlider;
	int					_levelTotalPower;
	/// <summary>
	/// Code of the hero that last received cherries; nonzero tells Active that effects from that
	/// run still need clearing.
	/// </summary>
	uint				_developedHeroCode;
	/// <summary>
	/// Before/after hero copies taken at click time; SetStatUp diffs the stats of the two entries
	/// once the server answers.
	/// </summary>
	HeroData.Hero[]		tempHero = new HeroData.Hero[2];
	/// <summary>
	/// Asks the next Update to recompute the selection and preview.
	/// </summary>
	bool				_expSliderChangeFlag;
	/// <summary>
	/// Set by the plus/minus buttons so Update keeps _cherryCount as set rather than deriving it
	/// again from the slider value.
	/// </summary>
	bool				_expButtonChangeFlag;
	FxHeroFinalStats	_fxHeroFinalStats;
	/// <summary>
	/// Keys of altar effects started by PlayFx, destroyed by Active and Deactive.
	/// </summary>
	List<int>			_alterFxKey = new List<int>();
	Dictionary<ItemUtil.Atrb, string>[]	finalStatDic = new Dictionary<ItemUtil.Atrb, string>[2];

	/// <summary>
	/// Predicted in RequestUsedExpCherry, read by RecieveUsedExpCherry and SuccessFx, and cleared
	/// at the end of SuccessFx.
	/// </summary>
	bool isLevelUp;
	/// <summary>
	/// True from sending a request until its response event arrives; blocks Update and OnClick
	/// meanwhile.
	/// </summary>
	bool isRequest;
	static Dictionary<string, int> atd;

	//---------------------------------------------------------
	static int _fxInstanceKey = 0;
	/// <summary>
	/// Must run before any other member, since they all dereference the objects found here; each
	/// path must exist under levelUpPageGo or the lookup throws.
	/// </summary>
	public void Init(HeroPage heroPage, GameObject levelUpPageGo) {
		_heroPage = heroPage;

		_levelUpPageGo		= levelUpPageGo;
		_lockLevelUpGo		= _levelUpPageGo.transform.Find("Lock_LevelUp").gameObject;
		// Hidden here; Active decides whether the lock overlay is shown.
		_lockLevelUpGo.SetActive(false);
		_cherrySlider		= _levelUpPageGo.transform.Find("Slider").GetComponent<UISlider>();
		UIEventListener eventListener = UIEventListener.Get(_cherrySlider.gameObject);
		eventListener.onSelect += OnExpSliderSelect;
		UIProgressBar progressBar = _cherrySlider.gameObject.GetComponent<UIProgressBar>();
		progressBar.onDragFinished = OnExpSliderDrag;
		_levelLabel		= _levelUpPageGo.transform.FindChild("ExpCherryView/Label_Count").GetComponent<UILabel>();
		_expLabel		= _levelUpPageGo.transform.FindChild("ExpCherryView/Label_Exp").GetComponent<UILabel>();
		_expCherrySpriteGo1	= _levelUpPageGo.transform.FindChild("ExpCherry/Sprite_ExpCherry_1").gameObject;
		_expCherrySpriteGo2	= _levelUpPageGo.transform.FindChild("ExpCherry/Sprite_ExpCherry_2").gameObject;
		_expCherrySpriteGo3	= _levelUpPageGo.transform.FindChild("ExpCherry/Sprite_ExpCherry_3").gameObject;
		_expCherrySpriteGo4	= _levelUpPageGo.transform.FindChild("ExpCherry/Sprite_ExpCherry_4").gameObject;
		_overGo				= _levelUpPageGo.transform.FindChild("ExpCherry/Over").gameObject;
		_bnUseExpGo			= _levelUpPageGo.transform.FindChild("Bn_UseExp").gameObject;
		_bnUseExpDisableGo	= _levelUpPageGo.transform.FindChild("Bn_UseExp_Disable").gameObject;
		_sprt_bar1			= _levelUpPageGo.transform.FindChild("Exp_Value/Exp_Gage/ProgressBar/PreviewBar_1").GetComponent<UISprite>();
		_sprt_bar2			= _levelUpPageGo.transform.FindChild("Exp_Value/Exp_Gage/ProgressBar/PreviewBar_2").GetComponent<UISprite>();
		_fgSprt				= _levelUpPageGo.transform.FindChild("Exp_Value/Exp_Gage/ProgressBar/Foreground").GetComponent<UISprite>();
		_bnMinusGo			= _levelUpPageGo.transform.FindChild("Bn_Minus").gameObject;
		_bnPlusGo			= _levelUpPageGo.transform.FindChild("Bn_Plus").gameObject;

		_fxHeroFinalStats = new FxHeroFinalStats();
		_fxHeroFinalStats.Init();

		// Both registrations are keyed by this instance and are undone in Uninit.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	void OnExpSliderSelect(GameObject go, bool state) {
		_expSliderChangeFlag = true;
	}

	void OnExpSliderDrag() {

	}

	/// <summary>
	/// Unregisters the handlers first, so no click or game event reaches the fields after they are
	/// set to null.
	/// </summary>
	public void Uninit() {
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		_fxHeroFinalStats.Uninit();
		_fxHeroFinalStats = null;
		_alterFxKey.Clear();

		_cherrySlider		= null;
		_lockLevelUpGo		= null;
		_levelLabel			= null;
		_expLabel			= null;
		_expCherrySpriteGo1	= null;
		_expCherrySpriteGo2	= null;
		_expCherrySpriteGo3	= null;
		_expCherrySpriteGo4	= null;
		_overGo				= null;
		_bnUseExpGo			= null;
		_bnUseExpDisableGo	= null;
		_sprt_bar1			= null;
		_sprt_bar2			= null;
		_fgSprt				= null;
		_bnMinusGo			= null;
		_bnPlusGo			= null;

		_heroPage = null;
		_levelUpPageGo = null;
	}

	public bool IsActive() {
		return _isActive;
	}

	public void Active() {
		// A previous request finished on this page: redraw that hero's list entry and tear down
		// the effects left from that run.
		if (_developedHeroCode != 0) {
			_heroPage._heroNaviPage._heroNaviScrollList.Draw(_developedHeroCode);
			// When the page now shows a different hero, pending callbacks of the last run are
			// dropped and the model is returned to idle.
			if (_developedHeroCode != _heroPage.GetHero()._code) {
				Pj1._gameMgr.FxCallbackClear(string.Format("LevelUp_{0}", _fxInstanceKey - 1), false);
				_heroPage.HeroIdle();
			}
			_developedHeroCode = 0;
			_fxHeroFinalStats.Clear();
			for (int i = 0; i < _alterFxKey.Count; i++) {
				Pj1._fxMgr.DestroyFx(_alterFxKey[i]);
			}
			_alterFxKey.Clear();
		}

		_isActive = true;
		isRequest = false;

		// The preview starts one level above the current level, clamped to the maximum.
		_resultLevel = _heroPage.GetHero()._level + 1;
		_cherryCount = 0;
		_cherrySlider.value = 0;
		if (_resultLevel > HeroData.kMaxLevel) {
			_resultLevel = HeroData.kMaxLevel;
		}

		ExpCherryInfoView();
		Preview();
		// Makes the first Update after activation recompute the preview.
		_expSliderChangeFlag = true;
		_levelUpPageGo.SetActive(true);

		// Locks when the hero is above the user level, or above its own max level, or sits at
		// either limit with less than 1000 exp left: exp 9500 with nextExp 10000 gives 10500 >
		// 10000, so it locks.
		bool lockActive = false;
		if (_heroPage.GetHero()._level > GameData._userData._level) {
			lockActive = true;
		} else if (_heroPage.GetHero()._level == GameData._userData._level ||
			_heroPage.GetHero()._level == _heroPage.GetHero().GetMaxLevel()) {
				if (_heroPage.GetHero()._exp+1000 > _heroPage.GetHero()._nextExp) {
					lockActive = true;
				}
		} else if (_heroPage.GetHero()._level > _heroPage.GetHero().GetMaxLevel()) {
			lockActive = true;
		}
		_lockLevelUpGo.SetActive(lockActive);
		
		if (lockActive){
			// Label_002 is shown at the absolute maximum level; otherwise Label_001 or Label_003
			// depending on whether the hero's own cap exceeds the user level.
			bool isMax = _heroPage.GetHero()._level == HeroData.kMaxLevel;
			if (isMax) {
				_lockLevelUpGo.transform.FindChild("Label_001").gameObject.SetActive(false);
				_lockLevelUpGo.transform.FindChild("Label_002").gameObject.SetActive(true);
				_lockLevelUpGo.transform.FindChild("Label_003").gameObject.SetActive(false);
			}else{
				if(_heroPage.GetHero().GetMaxLevel() > GameData._userData._level){
					_lockLevelUpGo.transform.FindChild("Label_001").gameObject.SetActive(true);
					_lockLevelUpGo.transform.FindChild("Label_003").gameObject.SetActive(false);
				}else{
					_lockLevelUpGo.transform.FindChild("Label_001").gameObject.SetActive(false);
					_lockLevelUpGo.transform.FindChild("Label_003").gameObject.SetActive(true);
				}
				_lockLevelUpGo.transform.FindChild("Label_002").gameObject.SetActive(false);
			}

		}

	}

	/// <summary>
	/// Resets the selection, hides the page and drops any effects and callbacks left from the last
	/// run.
	/// </summary>
	public void Deactive() {
		_isActive = false;
		_cherryCount = 0;
		_canTotalExp = 0;
		_resultLevel = 2;
		_cherrySlider.value = 0;
		_levelUpPageGo.SetActive(false);

		for (int i = 0; i < _alterFxKey.Count; i++) {
			Pj1._fxMgr.DestroyFx(_alterFxKey[i]);
		}
		_alterFxKey.Clear();
		
		_fxHeroFinalStats.Clear();

		Pj1._gameMgr.FxCallbackClear(string.Format("LevelUp_{0}", _fxInstanceKey-1), false);
		_heroPage.HeroIdle();
	}

	/// <summary>
	/// Polled every frame; it does nothing while the page is inactive or a request is in flight.
	/// </summary>
	public void Update() {
		if (!IsActive()) {
			return;
		}
		if (isRequest) {
			return;
		}

		try{
			if (_silderValue != _cherrySlider.value) {
				_expSliderChangeFlag = true;
				_silderValue = _cherrySlider.value;
			}

			if (_expSliderChangeFlag) {
				_expSliderChangeFlag = false;

				// The slider value (0 to 1) is scaled by the owned count and truncated: 7 cherries
				// at value 0.5 gives 3.
				int newExpCherryCount = (int)(GameData._userData._cherryCntDict[GameData.Cherry.Exp1] * _cherrySlider.value);
				// Skips work if the count is unchanged, except when the user owns no cherries or a
				// button set the count.
				if (GameData._userData._cherryCntDict[GameData.Cherry.Exp1] != 0 && (_expButtonChangeFlag == false) && newExpCherryCount == _cherryCount) {
					return;
				}
				if (_expButtonChangeFlag == false) {
					_cherryCount = newExpCherryCount;
				}
				_expButtonChangeFlag = false;
				
				// Selection exceeds what the level cap can absorb: hide the slider behind a
				// warning box (MsgBoxHandler shows it again), clamp the count and move the slider
				// to match.
				if (_cherryCount > GetTotalExpCountLevelUp()) {
					_cherrySlider.gameObject.SetActive(false);

					int title = 135;
					if(_heroPage.GetHero().GetMaxLevel() > GameData._userData._level){
						title = 114;
					}
					CommonUi._basicMsgBox.Activate(MsgBoxHandler, title, null, "Warning_LevelUp");
					_cherryCount = GetTotalExpCountLevelUp();
					if (_cherryCount == 1) {
						_cherrySlider.value = _silderValue = 0;
					} else {
						_cherrySlider.value = _silderValue = _cherryCount / (float)GameData._userData._cherryCntDict[GameData.Cherry.Exp1];
					}
				}
				
				_levelLabel.text		= _cherryCount.ToString();
				// Each cherry is counted as 1000 exp in this view and in the gauge below.
				_expLabel.text			= string.Format("Exp {0}", Util.GetComma(_cherryCount * 1000));
				// Up to four cherry sprites are shown, with the Over object from five on.
				_expCherrySpriteGo1.SetActive(_cherryCount >= 1);
				_expCherrySpriteGo2.SetActive(_cherryCount >= 2);
				_expCherrySpriteGo3.SetActive(_cherryCount >= 3);
				_expCherrySpriteGo4.SetActive(_cherryCount >= 4);
				_overGo.SetActive(_cherryCount >= 5);
				_bnUseExpGo.SetActive(_cherryCount > 0);
				_bnUseExpDisableGo.SetActive(_cherryCount <= 0);

				int fgDepth = _fgSprt.depth;
				int exp = _heroPage.GetHero()._exp + (_cherryCount * 1000);
				// Still within the current level: bar1 shows the new fill under the foreground,
				// e.g. exp 400 plus 2 cherries = 2400 of 5000 gives 0.48.
				if (exp <= _heroPage.GetHero()._nextExp) {
					_sprt_bar1.fillAmount = exp / (float)_heroPage.GetHero()._nextExp;
					_sprt_bar2.fillAmount = 0;
					_sprt_bar1.depth = fgDepth - 1;
					_sprt_bar2.depth = fgDepth - 2;
					_resultLevel = _heroPage.GetHero()._level + 1;
					if (_resultLevel > HeroData.kMaxLevel) {
						_resultLevel = HeroData.kMaxLevel;
					}
				} else {
					// The selection passes the next level, so walk the level table to find where
					// it ends.
					Dictionary<string, long> result = GetResultAddExp(exp);
					long level			= result["Level"];
					long nextLvExp		= result["NextLvExp"];
					long remainExp		= result["RemainExp"];

					_resultLevel = (int)level;
					// Bars alternate by the parity of levels gained, with the bar holding the
					// partial fill on top: gaining 2 levels draws a partial bar1 at fgDepth+2 over
					// a full bar2, while gaining 1 draws a partial bar2 over a full bar1 kept
					// under the foreground.
					if ((level - _heroPage.GetHero()._level) % 2 == 0) {
						_sprt_bar1.fillAmount = remainExp / (float)nextLvExp;
						_sprt_bar2.fillAmount = 1.0f;
						_sprt_bar1.depth = fgDepth + 2;
						_sprt_bar2.depth = fgDepth + 1;
					} else {
						_sprt_bar1.fillAmount = 1.0f;
						_sprt_bar2.fillAmount = remainExp / (float)nextLvExp;
						if (level-_heroPage.GetHero()._level == 1) {
							_sprt_bar1.depth = fgDepth - 1;
						} else {
							_sprt_bar1.depth = fgDepth + 1;
						}
						_sprt_bar2.depth = fgDepth + 2;
					}
				}
				Preview();
			}

			// Advances the floating stat-change labels each frame.
			_fxHeroFinalStats.Update();
		}catch{}
	}

	/// <summary>
	/// totalExp includes the hero's current exp. Starting from the surplus over nextExp, each pass
	/// raises the level and subtracts that level's cost until the remainder goes negative; adding
	/// the last cost back gives exp into the final level. With nextExp 1000, total 2500 and costs
	/// 1200 then 1500: 1500, 300, then -1200, so Level is two higher, RemainExp 300 and NextLvExp
	/// 1500.
	/// </summary>
	Dictionary<string, long> GetResultAddExp(int totalExp) {
		int level = _heroPage.GetHero()._level;
		int beforeLvRemainExp = totalExp - _heroPage.GetHero()._nextExp;
		int forwardLvRemainExp = _heroPage.GetHero()._nextExp;
		while (beforeLvRemainExp >= 0) {
			level++;
			if (level > HeroData.kMaxLevel) {
				level = HeroData.kMaxLevel;
			}
			forwardLvRemainExp = (int)HtCore.eval_hero_levelup_exp(level);
			beforeLvRemainExp = beforeLvRemainExp - forwardLvRemainExp;
		}

		Dictionary<string, long> result = new Dictionary<string, long>() {
			{"Level", level},
			{"RemainExp", beforeLvRemainExp+forwardLvRemainExp},
			{"NextLvExp", forwardLvRemainExp}
		};

		return result;
	}

	/// <summary>
	/// Returns true only when it handled the event; it ignores everything while the page is
	/// inactive.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
		if (!IsActive()) {
			return false;
		}

		switch (gameEvent) {
			case Pj1.GameEvent.HeroDevelopExpOutput: {
					RecieveUsedExpCherry();
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Dispatches on the clicked object's name and ignores clicks while inactive or while a request
	/// is in flight.
	/// </summary>
	public void OnClick(GameObject uiObj) {
		if (!IsActive()) {
			return;
		}
		if (isRequest) {
			return;
		}

		switch(uiObj.name) {
			// Each of these buttons snapshots the hero before the request, so SetStatUp can later
			// diff before and after.
			case "Bn_Use_1": {
				SnapshotHero(GameData.Cherry.Exp1);
				RequestUsedExpCherry(GameData.Cherry.Exp1);
				break;
			}
			case "Bn_Use_2": {
				SnapshotHero(GameData.Cherry.Exp2);
				RequestUsedExpCherry(GameData.Cherry.Exp2);
				break;
			}
			case "Bn_Use_3": {
				SnapshotHero(GameData.Cherry.Exp3);
				RequestUsedExpCherry(GameData.Cherry.Exp3);
				break;
			}
			case "Bn_UseExp": {
				// Uses the level already previewed in _resultLevel for the after-snapshot, instead
				// of recomputing it from the cherry exp table.
				tempHero = new HeroData.Hero[2];
				tempHero[0] = _heroPage.GetHero().Copy();
				tempHero[1] = tempHero[0].Copy();
				tempHero[1]._level = _resultLevel;
				RequestUsedExpCherry(GameData.Cherry.Exp1);
				break;
			}

			// Moves the slider to match the new count and sets the button flag, because truncating
			// value × owned count may not give back the same integer.
			case "Bn_Minus": {
				if (_cherryCount > 0) {
					_cherryCount--;
					if (_cherryCount == 0) {
						_cherrySlider.value = 0;
					} else {
						_cherrySlider.value = _cherryCount / (float)GameData._userData._cherryCntDict[GameData.Cherry.Exp1];
					}
					_expSliderChangeFlag = true;
					_expButtonChangeFlag = true;
				}
				break;
			}
			case "Bn_Plus": {
				// Only adds while below both the owned count and the level-cap limit; at the limit
				// it shows the same warning as Update.
				if (_cherryCount < GameData._userData._cherryCntDict[GameData.Cherry.Exp1]) {
					if (_cherryCount < GetTotalExpCountLevelUp()) {
						_cherryCount++;
						_cherrySlider.value = _cherryCount / (float)GameData._userData._cherryCntDict[GameData.Cherry.Exp1];
						_expSliderChangeFlag = true;
						_expButtonChangeFlag = true;
					}else{
						
						_cherrySlider.gameObject.SetActive(false);
						
						int title = 135;
						if(_heroPage.GetHero().GetMaxLevel() > GameData._userData._level){
							title = 114;
						}
						CommonUi._basicMsgBox.Activate(MsgBoxHandler, title, null, "Warning_LevelUp");
					}
				}
				break;
			}

			case "Bn_Help": {
				CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.레벨강화);
				break;
			}
		}
	}

	/// <summary>
	/// Unlike the slider view's 1000 per cherry, this uses the per-type exp from kCherryExpDict;
	/// the level is raised only when the total reaches nextExp.
	/// </summary>
	void SnapshotHero(GameData.Cherry expCherry) {
		tempHero = new HeroData.Hero[2];
		tempHero[0] = _heroPage.GetHero().Copy();
		tempHero[1] = tempHero[0].Copy();
		int exp = tempHero[0]._exp + (int)(GameData.kCherryExpDict[expCherry] * _cherryCount);
		if (exp >= tempHero[0]._nextExp) {
			tempHero[1]._level = (int)GetResultAddExp(exp)["Level"];
		}
	}

	/// <summary>
	/// Builds three text columns (current values, values at _resultLevel, stat names) plus the
	/// level labels and power gain; the after column and Label_Next stay blank while the level
	/// would not change.
	/// </summary>
	void Preview() {
		finalStatDic[0] = new Dictionary<ItemUtil.Atrb, string>();
		finalStatDic[1] = new Dictionary<ItemUtil.Atrb, string>();
		// This local array shadows the field of the same name, and entry 0 is the live hero rather
		// than a copy.
		HeroData.Hero[] tempHero = new HeroData.Hero[2];
		tempHero[0] = _heroPage.GetHero();
		tempHero[1] = tempHero[0].Copy();
		tempHero[1]._level = _resultLevel;
		for (int i = 0; i < finalStatDic.Length; i++) {
			finalStatDic[i] = Formula.GetHtCoreFinalStat(tempHero[i], null, true, true, true);
		}

		string[] statBuffer = new string[3];
		statBuffer[0] = statBuffer[1] = statBuffer[2] = string.Empty;
		// Classes 1 and 2 show 물공 and 필공, and every other class shows 마공. The defense,
		// speed and life stats follow for all classes.
		if (_heroPage.GetHero()._classType == (byte)GameData.HeroClass.AttackerMagicSingle || _heroPage.GetHero()._classType == (byte)GameData.HeroClass.AttackerMagicMulti) {
			statBuffer[0] += string.Format("[ffffff]{0}", Util.GetComma(finalStatDic[0][ItemUtil.Atrb.물공]));
			if (tempHero[1]._level != tempHero[0]._level) {
				statBuffer[1] += string.Format("[ffff33]{0}", Util.GetComma(finalStatDic[1][ItemUtil.Atrb.물공]));
			}
			statBuffer[2] += string.Format("{0}", ItemUtil.GetAtrbTypeName(ItemUtil.Atrb.물공));

			statBuffer[0] += "\n";
			statBuffer[1] += "\n";
			statBuffer[2] += "\n";

			statBuffer[0] += string.Format("[ffffff]{0}", Util.GetComma(finalStatDic[0][ItemUtil.Atrb.필공]));
			if (tempHero[1]._level != tempHero[0]._level) {
				statBuffer[1] += string.Format("[ffff33]{0}", Util.GetComma(finalStatDic[1][ItemUtil.Atrb.필공]));
			}
			statBuffer[2] += string.Format("{0}", ItemUtil.GetAtrbTypeName(ItemUtil.Atrb.필공));
		} else {
			statBuffer[0] += string.Format("[ffffff]{0}", Util.GetComma(finalStatDic[0][ItemUtil.Atrb.마공]));
			if (tempHero[1]._level != tempHero[0]._level) {
				statBuffer[1] += string.Format("[ffff33]{0}", Util.GetComma(finalStatDic[1][ItemUtil.Atrb.마공]));
			}
			statBuffer[2] += string.Format("{0}", ItemUtil.GetAtrbTypeName(ItemUtil.Atrb.마공));
		}

		foreach (ItemUtil.Atrb atrbType in new ItemUtil.Atrb[]{ItemUtil.Atrb.물방, ItemUtil.Atrb.마방, ItemUtil.Atrb.필방, ItemUtil.Atrb.공속, ItemUtil.Atrb.생명}) {
			// Separators are added only to non-empty columns, so no column starts with a blank
			// line.
			if (statBuffer[0] != string.Empty) {
				statBuffer[0] += "\n"; 
			}
			if (statBuffer[1] != string.Empty) {
				statBuffer[1] += "\n"; 
			}
			if (statBuffer[2] != string.Empty) {
				statBuffer[2] += "\n"; 
			}
			statBuffer[0] += string.Format("[ffffff]{0}", Util.GetComma(finalStatDic[0][atrbType]));
			if (tempHero[1]._level != tempHero[0]._level) {
				statBuffer[1] += string.Format("[ffff33]{0}", Util.GetComma(finalStatDic[1][atrbType]));
			}
			statBuffer[2] += string.Format("{0}", ItemUtil.GetAtrbTypeName(atrbType));
		}

		_levelUpPageGo.transform.Find("Exp_Value/Label_Cur").GetComponent<UILabel>().text			= tempHero[0]._level.ToString();
		if (tempHero[1]._level != tempHero[0]._level) {
			_levelUpPageGo.transform.Find("Exp_Value/Label_Next").GetComponent<UILabel>().text		= "[ffff33]" + tempHero[1]._level.ToString();
		} else {
			_levelUpPageGo.transform.Find("Exp_Value/Label_Next").GetComponent<UILabel>().text		= string.Empty;
		}

		_levelUpPageGo.transform.Find("Exp_Value/Stats/Before/Label_Text").GetComponent<UILabel>().text	= statBuffer[0];
		_levelUpPageGo.transform.Find("Exp_Value/Stats/After/Label_Text").GetComponent<UILabel>().text	= statBuffer[1];
		_levelUpPageGo.transform.Find("Exp_Value/Stats/Name/Label_Text").GetComponent<UILabel>().text	= statBuffer[2];

		// Power gain shown is the difference between the after and before heroes' total power.
		_levelTotalPower = tempHero[1].GetTotalPower() - tempHero[0].GetTotalPower();
		_levelUpPageGo.transform.Find("Exp_Value/TotalPower/Label_power").GetComponent<UILabel>().text	= "[ffff33]+" + _levelTotalPower.ToString();
	}

	/// <summary>
	/// Refreshes the slider range and the exp gauge from the current hero; with no Exp1 cherries
	/// the slider is greyed out, its colliders disabled and the title switched to the no-cherry
	/// text.
	/// </summary>
	void ExpCherryInfoView() {
		_canTotalExp			= GetTotalExpSameUserLevel(_heroPage.GetHero()._level);
		int expCherryCount		= (int)GameData._userData._cherryCntDict[GameData.Cherry.Exp1];

		_levelUpPageGo.transform.Find("ExpCherryView/Label_Count").GetComponent<UILabel>().text			= "0";
		_levelUpPageGo.transform.Find("ExpCherryView/Label_Exp").GetComponent<UILabel>().text			= string.Empty;
		_cherrySlider.value																				= 0;
		_cherrySlider.transform.Find("Label_Min").GetComponent<UILabel>().text							= "0";
		_cherrySlider.transform.Find("Label_Max").GetComponent<UILabel>().text							= expCherryCount.ToString();
		if (expCherryCount == 0) {
			Color noCherryColor = new Color(0x5c / 255.0f, 0x5f / 255.0f, 0x5f / 255.0f, 0xAD / 255.0f);
			_cherrySlider.foregroundWidget.color = noCherryColor;
			_cherrySlider.backgroundWidget.color = noCherryColor;
			_cherrySlider.thumb.GetComponent<UISprite>().color = noCherryColor;
			_levelUpPageGo.transform.Find("Label_Title").GetComponent<UILabel>().text					= TableData.GetStr("db_text_ui", "msg_no_exp_cherry", "text");
		} else {
			Color existCherryColor = new Color(1, 1, 1, 1);
			_cherrySlider.foregroundWidget.color = existCherryColor;
			_cherrySlider.backgroundWidget.color = existCherryColor;
			_cherrySlider.thumb.GetComponent<UISprite>().color = existCherryColor;
			_levelUpPageGo.transform.Find("Label_Title").GetComponent<UILabel>().text					= TableData.GetStr("db_cherry", "exp", "title");
		}
		_cherrySlider.GetComponent<BoxCollider>().enabled													= expCherryCount > 0;
		_cherrySlider.thumb.collider.enabled																= expCherryCount > 0;
		_cherrySlider.transform.Find("Label_Max").gameObject.SetActive(expCherryCount > 0);
		_cherrySlider.transform.Find("Label_Min").gameObject.SetActive(expCherryCount > 0);

		float cur				= (float)_heroPage.GetHero()._exp;
		// nextExp of 0 falls back to the level's cost so the division below has a nonzero divisor.
		float max				= _heroPage.GetHero()._nextExp == 0 ? (float)HtCore.eval_hero_levelup_exp(_heroPage.GetHero()._level) : (float)_heroPage.GetHero()._nextExp;
		float percent			= cur / max;
		string heroLevel		= string.Format("Lv{0}", _heroPage.GetHero()._level);
		string heroExp			= string.Format("[be8836]{0}[ffffff]/{1}", _heroPage.GetHero()._exp, _heroPage.GetHero()._nextExp);
		_levelUpPageGo.transform.Find("Exp_Value/Exp_Gage/ProgressBar").GetComponent<UIProgressBar>().value	= percent;
		_levelUpPageGo.transform.Find("Exp_Value/Exp_Gage/Label_Level").GetComponent<UILabel>().text			= heroLevel;
		_levelUpPageGo.transform.Find("Exp_Value/Exp_Gage/Label_Exp").GetComponent<UILabel>().text				= heroExp;
		_levelUpPageGo.transform.Find("Exp_Value/Exp_Gage/ProgressBar/PreviewBar_1").GetComponent<UISprite>().fillAmount	= percent;
		_levelUpPageGo.transform.Find("Exp_Value/Exp_Gage/ProgressBar/PreviewBar_2").GetComponent<UISprite>().fillAmount	= 0f;

	}

	/// <summary>
	/// A zero count only resets the selection; too few owned cherries returns without sending.
	/// Otherwise the count is deducted locally right after the request is sent, before the server
	/// answers.
	/// </summary>
	void RequestUsedExpCherry(GameData.Cherry expCherry) {
		if (_cherryCount <= 0) {
			_cherryCount = 0;
			_cherrySlider.value = 0;
			_expSliderChangeFlag = true;
			return;
		}

		uint cherryCount = GameData._userData._cherryCntDict[expCherry];
		if (cherryCount < (uint)_cherryCount) {
			return;
		}

		isRequest = true;
			
		HeroData.Hero hero = _heroPage.GetHero();
		Pj1.RequestWww("hero_develop_exp", Protocol.HeroDevelopExp.MakeInput(hero._id, GameData.kCherryTypeStrDict[expCherry], _cherryCount));

		cherryCount -= (uint)_cherryCount;
		GameData._userData.SetCherry(expCherry, cherryCount);
		PlayExpPlus(expCherry);
		// A level-up is predicted only while the hero is below the user level and the added exp
		// reaches nextExp.
		if (hero._level < GameData._userData._level && hero._exp + (GameData.kCherryExpDict[expCherry] * _cherryCount) >= hero._nextExp) {
			isLevelUp = true;
		}
	}

	/// <summary>
	/// Response handler: refreshes the page at once, then queues the altar effect at 0s and the
	/// hero effect at 1.7s under the current key before playing it and advancing the key.
	/// </summary>
	void RecieveUsedExpCherry() {
		_developedHeroCode = _heroPage.GetHero()._code;
		isRequest = false;
		_cherrySlider.value = 0;
		_expSliderChangeFlag = true;
		Update();
		List<FxCallBack> fxCallBack = new List<FxCallBack>() {
			new FxCallBack(0.0f, PlayFx),
			new FxCallBack(1.7f, SuccessFx),
		};
		Pj1._gameMgr.FxCallbackAdd(string.Format("LevelUp_{0}", _fxInstanceKey), new FxCallBack(0.0f, PlayFx));
		Pj1._gameMgr.FxCallbackAdd(string.Format("LevelUp_{0}", _fxInstanceKey), new FxCallBack(1.7f, SuccessFx));
		if (isLevelUp) {
			// SetStatUp adds its stat-change callback under the same key, so it must run before
			// FxCallbackPlay.
			SetStatUp();
		} else {
			fxCallBack.Add(new FxCallBack(3.0f, CompleteFx));
		}
		Pj1._gameMgr.FxCallbackPlay(string.Format("LevelUp_{0}", _fxInstanceKey));
		_fxInstanceKey++;
	}

	void PlayExpPlus(GameData.Cherry expCherry) {
		// No reference is kept; the label object removes itself when its tween finishes.
		PlayTweenLabel tween = new PlayTweenLabel(_levelUpPageGo, expCherry);
	}

	void PlayFx() {
		int key = Pj1._fxMgr.PlayFx("Effect/Fx_HeroBuildup_levelSuccess", _levelUpPageGo.transform.Find("Sprite_Altar").position, 5.0f);
		_alterFxKey.Add(key);
	}

	/// <summary>
	/// Runs after the delay, then refreshes the gauge and preview so they show the hero's updated
	/// values.
	/// </summary>
	void SuccessFx() {
		if (!isLevelUp) {
			Pj1._fxMgr.PlayFx("Effect/Fx_HeroBuildup_levelHeroSuccess", _heroPage._heroModelGo.transform.position, 3.3f);
		} else {
			Pj1._fxMgr.PlayFx("Effect/Fx_HeroBuildup_levelHeroSuccesslevelup", _heroPage._heroModelGo.transform.position, 3.3f);
		}
		if (isLevelUp) {
			_heroPage._heroNaviPage._heroNaviScrollList.Draw(_developedHeroCode);
		}
		ExpCherryInfoView();
		Preview();
		_heroPage.HeroUp();
		isLevelUp = false;
	}

	/// <summary>
	/// Diffs the stats of the two snapshots and queues a floating label for each change plus the
	/// power gain from the last Preview; Convert.ToInt32 requires each stat string to be integer
	/// text.
	/// </summary>
	void SetStatUp() {
		Dictionary<ItemUtil.Atrb, string>[] buffer = new Dictionary<ItemUtil.Atrb, string>[2];
		for (int i = 0; i < buffer.Length; i++) {
			buffer[i] = new Dictionary<ItemUtil.Atrb, string>();
			buffer[i] = Formula.GetHtCoreFinalStat(tempHero[i], null, true, true, true);
		}
		foreach (ItemUtil.Atrb atrbTypeArr in new ItemUtil.Atrb[]{ItemUtil.Atrb.생명, ItemUtil.Atrb.공속, ItemUtil.Atrb.물공, ItemUtil.Atrb.마공, ItemUtil.Atrb.필공, ItemUtil.Atrb.물방, ItemUtil.Atrb.마방, ItemUtil.Atrb.필방}) {
			if (buffer[0][atrbTypeArr] != buffer[1][atrbTypeArr]) {
				int before = Convert.ToInt32(buffer[0][atrbTypeArr]);
				int after = Convert.ToInt32(buffer[1][atrbTypeArr]);
				_fxHeroFinalStats.Add(_levelUpPageGo.transform, atrbTypeArr, after - before);
			}
		}
		_fxHeroFinalStats.Add(_levelUpPageGo.transform, TableData.GetStr("db_text_ui", "total_power", "text"), _levelTotalPower);
		CompleteFx();

		FxCallBack fxCallBack = new FxCallBack();
		fxCallBack.startDelay = 0.25f;
		fxCallBack.EventCallBack = FxStatUp;
		Pj1._gameMgr.FxCallbackAdd(string.Format("LevelUp_{0}", _fxInstanceKey), fxCallBack);
	}

	void FxStatUp() {
		_fxHeroFinalStats.Play();
	}

	void CompleteFx() {
	}

	//---------------------------------------------------------
	class PlayTweenLabel {
		GameObject expPlusGo;
		EventDelegate endEvent;

		public PlayTweenLabel(GameObject _levelUpPageGo, GameData.Cherry expCherry) {
			expPlusGo = Util.AddUiObj(_levelUpPageGo.transform.Find("Exp_Value/Exp_Gage").gameObject, _levelUpPageGo.transform.Find("Exp_Value/Exp_Gage/Label_Exp_Plus").gameObject);
			UILabel lbl = expPlusGo.GetComponent<UILabel>();
			lbl.text = string.Format("+{0}", GameData.kCherryExpDict[expCherry]);
			endEvent = new EventDelegate(EndTween);
			expPlusGo.GetComponent<TweenAlpha>().onFinished.Add(endEvent);
			expPlusGo.SetActive(true);
		}

		void EndTween() {
			GameObject.Destroy(expPlusGo);
			expPlusGo = null;
			endEvent = null;
		}
	}

	/// <summary>
	/// Sums the level costs from curHeroLevel up to the lowest of the hero's max level, the user
	/// level and kMaxLevel; with level 3 and a cap of 5 it adds the costs of levels 3, 4 and 5.
	/// </summary>
	int GetTotalExpSameUserLevel(int curHeroLevel) {
		int totalCanExpPoint = 0;

		int maxLevel = _heroPage.GetHero().GetMaxLevel();
		if (maxLevel > GameData._userData._level) {
			maxLevel = GameData._userData._level;
		}

		for (int i = curHeroLevel; i <= HeroData.kMaxLevel && i <= maxLevel; i++) {
			totalCanExpPoint += (int)HtCore.eval_hero_levelup_exp(i);
		}

		return totalCanExpPoint;
	}

	/// <summary>
	/// Returns the largest n with n × 1000 below the exp still absorbable: 2500 left gives 2, 3000
	/// left also gives 2, and 0 or less gives 0. It also returns 0 when no hero is available.
	/// </summary>
	int GetTotalExpCountLevelUp() {
		if (_heroPage == null) {
			return 0;
		}
		if (_heroPage.GetHero() == null) {
			return 0;
		}

		int leftPoint = GetTotalExpSameUserLevel(_heroPage.GetHero()._level);
		leftPoint = leftPoint - _heroPage.GetHero()._exp;
		int count = 0;
		for (; (count * 1000) < leftPoint; count++) { }
		count--;
		if (count < 0) {
			count = 0;
		}
		return count;
	}

	/// <summary>
	/// Shows the slider again once the level-up warning box, tagged "Warning_LevelUp", is answered.
	/// </summary>
	void MsgBoxHandler(BasicMsgBox.Button btn, object d1, object d2) {
		string s = d1 as string;
		if (s != null) {
			if (s == "Warning_LevelUp") {
				_cherrySlider.gameObject.SetActive(true);
			}
		}
	}
}
