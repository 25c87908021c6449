/*
 * Drives the per-hero battle header UI and the defeat result page. BtHeroUi animates the HP and SP
 * sliders toward target ratios, shows state-skill icons in a row of slots, and restarts event
 * effects and the state label. Its Update must run every frame for the gauge tweens and the
 * delayed "Buff_Turn" animations to advance. BtResultLosePage builds its page once in Init and is
 * reset in Activate for each defeat. It then runs a delayed counter animation in Update and
 * handles camp and revive buttons and their popups. Revive and camp choices become server
 * requests, and the revive reply arrives back through OnGameEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


/// <summary>
/// Init must run before any other member, because every method reads _gaugeTr, _heroUiGo or
/// _gaugeControllerDict that Init sets up.
/// </summary>
public class BtHeroUi
{
	/// <summary>
	/// Tweens one UISlider from its current value to a target ratio over a time window measured in
	/// Time.time; a zero duration snaps to the target on the next Update.
	/// </summary>
	private class GaugeController
	{
		private UISlider _slider;
		private bool     _isProgressing;
		private float    _startRatio;
		private float    _targetRatio;
		private float    _startTime;
		private float    _endTime;

		public GaugeController(UISlider slider)
		{
			_slider = slider;
		}

		/// <summary>
		/// progressStartTime is an absolute Time.time value, not a delay; with both defaults
		/// endTime is 0, so the next Update jumps straight to the target. An out-of-range ratio is
		/// only logged, and the value is still applied.
		/// </summary>
		public void SetGauge(float gaugeRatio, float progressStartTime = 0.0f, float progressDur = 0.0f)
		{
			if (0 <= gaugeRatio && gaugeRatio <= 1) {
			}
			else {
				Debug.LogError(string.Format("Invalid Gauge Ratio: {0}", gaugeRatio));
			}
			Util.Assert(0 <= progressDur);
			_isProgressing  = true;
			// Starts from whatever the slider shows now, so a new call during a running tween
			// continues smoothly from the partly moved value.
			_startRatio     = _slider.value;
			_targetRatio    = gaugeRatio;
			_startTime      = progressStartTime;
			_endTime        = progressStartTime + progressDur;
        }

		public void Update()
		{
			var curTime = Time.time;

			if (_isProgressing) {
				// The end check comes first, so a zero-length window never reaches the division
				// below. Before _startTime the slider is left unchanged.
				if (curTime >= _endTime) {
					_slider.value   = _targetRatio;
					_isProgressing = false;
				}
				else if (curTime >= _startTime) {
					Util.Assert(curTime >= _startTime);
					Util.Assert(_endTime > _startTime);

					// Linear interpolation, e.g. start 0.8, target 0.5, window 10.0 to 10.5: at
					// Time.time 10.25 the fraction is 0.5 and the slider shows 0.65.
					var ratio   = (curTime - _startTime) / (_endTime - _startTime);
					_slider.value = _startRatio + (_targetRatio - _startRatio) * ratio;
				}
			}
		}
	}

	/// <summary>
	/// Links one shown icon object to the state skill it represents; removal and wriggle find icons
	/// by comparing _stateSkillId.
	/// </summary>
	private class StateSkillIconData
	{
		public StateSkillId  _stateSkillId;
		public GameObject    _iconGo;
	}

	private BtHero           _btHero;
	public  GameObject       _heroUiGo;
	public  Transform        _gaugeTr;
	private Dictionary<GaugeType, GaugeController> _gaugeControllerDict;

	/// <summary>
	/// Substrings of a skill row's state_change attribute that let an attacker-side icon be shown;
	/// both icon lookup and IsShowExtraBuffFx test against this list.
	/// </summary>
	private string[]     kAttackerStateSkillIconShowStateList = { "absorbed_phy_def", "absorbed_spr_def", "guarded", };

	public  enum  GaugeType
	{
		Hp,
		Sp,
	};

	public  enum  EventType
	{
		CounterAtk,
		Critical,
		Evade,
		Rampage,
	};

	public enum CountType {
		Damage,
		DamageEx,
		Critical,
		CriticalEx,
		Heal,
	};

	/// <summary>
	/// Animators waiting to play "Buff_Turn"; Update plays them once Time.time passes
	/// _buffTurnTime, then empties the list.
	/// </summary>
	private List<Animator> _buffTurnAnimatorList = new List<Animator>();
	private float _buffTurnTime = -1f;

	public void Init(BtHero btHero, BtHero.Side heroSide, GameObject uiBattlePageGo, int heroClass)
	{
		_btHero = btHero;

		var gaugeUiTrParent = uiBattlePageGo.transform;

        // The turn highlight call below reads _gaugeTr, so these lookups must come before it.
        _heroUiGo = _btHero._heroCmpt.GetHeroHeaderUi();
        _heroUiGo.SetActive(true);
        _gaugeTr = _heroUiGo.transform.Find("Gauge");

        SetGaugeTurnHighlight(false);


        var hpGaugeImage = _gaugeTr.Find("Slider_Hp/Foreground_hp").GetComponent<UISprite>();
		// HP foreground sprite depends on side. The SP sprite depends on heroClass, with classes 1
		// and 2 using "battle_gage_spr" and all others "battle_mana".
		hpGaugeImage.spriteName = (heroSide == BtHero.Side.Left) ? "battle_gage_hp2" : "battle_gage_hp"; //아군
        var spGaugeImage = _gaugeTr.Find("Slider_Sp/Foreground").GetComponent<UISprite>();
        spGaugeImage.spriteName = (heroClass == 1 || heroClass == 2) ? "battle_gage_spr" : "battle_mana";

        _gaugeControllerDict = new Dictionary<GaugeType, GaugeController>();
		_gaugeControllerDict.Add(GaugeType.Hp, new GaugeController(_gaugeTr.Find("Slider_Hp").GetComponent<UISlider>()));
        _gaugeControllerDict.Add(GaugeType.Sp, new GaugeController(_gaugeTr.Find("Slider_Sp").GetComponent<UISlider>()));

        var stateTr = _gaugeTr.Find("State");
		// The slot list is static and shared by every hero UI. It is built from the first UI's
		// State_0 and State_1 spacing, e.g. x 0 and 30 give 0, 30, 60 up to 570 across 20 slots.
		if (kStateIconLocalPosList == null) {
			kStateIconLocalPosList = new List<Vector3>();
			var trState0 = stateTr.Find("State_0");
			var trState1 = stateTr.Find("State_1");
			Util.Assert(trState0 != null);
			Util.Assert(trState1 != null);

			var diffX = trState1.localPosition.x - trState0.localPosition.x;

			int count = 20;
			for (int i = 0; i < count; ++i) {
				var localPos = trState0.localPosition;
				localPos.x += diffX * i;
				kStateIconLocalPosList.Add(localPos);
			}
		}

		// Hides every icon slot, including State_0, which stays in place as the template that
		// AddStateSkillIcon clones.
		for (int i = 0; i < stateTr.childCount; ++i) {
			stateTr.GetChild(i).gameObject.SetActive(false);
		}
	}

	public void Uninit()
	{
		_gaugeControllerDict = null;
		_gaugeTr = null;
		_heroUiGo = null;
	}

	public void Update()
	{
		foreach (var gaugeCont in _gaugeControllerDict.Values) {
			gaugeCont.Update();
		}

		// Time.time is fixed within a frame, so the strict comparison makes "Buff_Turn" start on a
		// later frame than the "Buff_Idle" that WriggleStateSkillIcon played.
		if (_buffTurnAnimatorList.Count > 0 && Time.time > _buffTurnTime) {
			for (int i = 0; i < _buffTurnAnimatorList.Count; ++i) {
				_buffTurnAnimatorList[i].Play("Buff_Turn");
			}
			_buffTurnAnimatorList.Clear();
		}
	}

	public void SetGaugeVisible(bool isVisible)
	{
		_gaugeTr.gameObject.SetActive(isVisible);
	}

	public void SetLevelTextOnGaugeUi(int level, uint heroCode)
	{
		_gaugeTr.Find("Label_Lv").GetComponent<UILabel>().text = level.ToString();
		_gaugeTr.Find("sprite_LevelBG").GetComponent<UISprite>().spriteName = Util.GetHeroGradeBgSpriteName(heroCode.ToString());
	}

	public void SetGaugeTurnHighlight(bool isHighlightOn)
    {
        Transform tr = _gaugeTr.Find("Sprite_TurnHighlight");
        tr.gameObject.SetActive(isHighlightOn);
    }

    /// <summary>
    /// gaugeUiShowTime is not read here; only the ratio and the timing pair are passed to the
    /// slider's controller.
    /// </summary>
    public void SetGauge(GaugeType gaugeType, float gaugeRatio, float gaugeUiShowTime = 0f, float progressStartTime = 0f, float progressDur = 0f)
	{
		// Only Hp and Sp controllers exist, both added in Init.
		Util.Assert(_gaugeControllerDict.ContainsKey(gaugeType));

		if (0 <= gaugeRatio && gaugeRatio <= 1 && 0 <= progressDur) {
		}
		else {
			Debug.LogError(string.Format("gaugeRatio({0}), progressDur({1})", gaugeRatio, progressDur));
		}

		var gaugeContr = _gaugeControllerDict[gaugeType];
        gaugeContr.SetGauge(gaugeRatio, progressStartTime, progressDur);
    }

	/// <summary>
	/// Returns true if at least one state skill cast by this hero has a skill-table row whose
	/// state_change contains a listed state. A row of that same skill must also count as a debuff
	/// for BtUtil. The two matches may come from different rows.
	/// </summary>
	public bool IsShowExtraBuffFx(List<StateSkillId> stateSkillIdList)
	{
		bool isShowExtraBuffFx = false;
		foreach (var stateSkillId in stateSkillIdList) {
			// Instance ids are compared as strings because _iid is held as text.
			if (stateSkillId._attackerIid.ToString() == _btHero._iid) {
				bool isValidSkill = false;
				bool hasDebuff = false;
				// Skill details are looked up by skill_code in the skill XML table, which may hold
				// several rows for one code.
				var detailNodeList = Pj1._battlePlayer._dbSkillHtcoreDoc.SelectNodes(string.Format("./res/table/row[@skill_code='{0}']", stateSkillId._skillCode));
				Util.Assert(detailNodeList.Count > 0);
				foreach (XmlNode detailNode in detailNodeList) {
					var stateChange = detailNode.Attributes["state_change"].Value;
					foreach (var tmp in kAttackerStateSkillIconShowStateList) {
						if (stateChange.Contains(tmp)) {
							isValidSkill = true;
						}
						if (BtUtil.IsDebuffStateContains(stateChange)) {
							hasDebuff = true;
						}
					}
				}

				if (isValidSkill && hasDebuff) {
					isShowExtraBuffFx = true;
				}
			}
		}
		return isShowExtraBuffFx;
	}

	/// <summary>
	/// Returns null when no icon should be shown, which makes AddStateSkillIcon skip the skill. A
	/// target always gets the skill's icon. An attacker gets one only if the skill's state_change
	/// matches the list above.
	/// </summary>
	private string GetStateSkillIconSpriteName(StateSkillId stateSkillId)
	{
		string stateSkillIconSpriteName = null;
		// 1) 타겟 관점의 아이콘인 경우.
		if (stateSkillId._targetIid.ToString() == _btHero._iid) {
			stateSkillIconSpriteName = stateSkillId._skillicon;
		}
		// 2) 공격자 관점의 아이콘인 경우.
		else if (stateSkillId._attackerIid.ToString() == _btHero._iid) {
			bool isValidSkill = false;
			var detailNodeList = Pj1._battlePlayer._dbSkillHtcoreDoc.SelectNodes(string.Format("./res/table/row[@skill_code='{0}']", stateSkillId._skillCode));
			Util.Assert(detailNodeList.Count > 0);
			foreach (XmlNode detailNode in detailNodeList) {
				var stateChange = detailNode.Attributes["state_change"].Value;
				foreach (var tmp in kAttackerStateSkillIconShowStateList) {
					if (stateChange.Contains(tmp)) {
						isValidSkill = true;
					}
				}
			}

			if (isValidSkill) {
				// For skill code 200075 seen from the attacker side, "_a" is appended to the icon
				// name; every other skill uses the icon name unchanged.
				if (stateSkillId._skillCode == 200075)
				{
					stateSkillIconSpriteName = stateSkillId._skillicon + "_a";
				}
				else
				{
					stateSkillIconSpriteName = stateSkillId._skillicon;
				}
			}
		}
		else {
			// Neither target nor attacker matched, so the skill must have no attacker at all.
			Util.Assert(stateSkillId._attackerIid == 0);
		}
		return stateSkillIconSpriteName;
	}

	private static List<Vector3>        kStateIconLocalPosList	= null;	// 최초 Init 호출시 (1회) 초기화 됨.
	/// <summary>
	/// List order equals slot order: entry i sits at kStateIconLocalPosList[i], which
	/// RemoveStateSkillIcon relies on when sliding icons left.
	/// </summary>
	private List<StateSkillIconData>    _stateSkillIconDataList	= new List<StateSkillIconData>();

	public void AddStateSkillIcon(StateSkillId addStateSkillId)
	{
		var stateSkillIconSpriteName = GetStateSkillIconSpriteName(addStateSkillId);
		if (stateSkillIconSpriteName == null) {
			return;
		}

		HtLog.Log(string.Format("AddStateSkillIcon _attackerIid({0}), _targetIid({1}), _skillCode({2})",
			addStateSkillId._attackerIid, addStateSkillId._targetIid, addStateSkillId._skillCode));
		var stateTr = _gaugeTr.Find("State");
		GameObject addedGo  = null;

		// Looks for a State_N child that no tracked icon owns, starting at the current count.
		// Objects of removed icons can then be reused. For example, with State_1 and State_2
		// tracked, the search skips State_2 and clones a new State_3.
		int nameIdx = _stateSkillIconDataList.Count;
		var existTr = stateTr.Find(string.Format("State_{0}", nameIdx));
		while (existTr != null && _stateSkillIconDataList.Exists(d => d._iconGo == existTr.gameObject)) {
			++nameIdx;
			existTr = stateTr.Find(string.Format("State_{0}", nameIdx));
		}
		if (existTr == null) {
			// Each clone is made from State_0 and renamed so later searches by name can find it.
			addedGo = Util.AddUiObj(stateTr.gameObject, stateTr.Find("State_0").gameObject);
			addedGo.name    = string.Format("State_{0}", nameIdx);
		}
		else {
			addedGo = existTr.gameObject;
		}

        HtHide bmHide = addedGo.GetComponent<HtHide>();
		if (bmHide != null) {
			// Sets _targetTime to -1 on a reused or cloned object's HtHide before it is shown.
			bmHide._targetTime	= -1.0f;
		}

		addedGo.SetActive(true);

		// The slot comes from the list count, not from nameIdx, so an object's name and its
		// position can differ. The count must stay below 20, the number of precomputed slots.
		int idx             = _stateSkillIconDataList.Count;
		addedGo.transform.localPosition  = kStateIconLocalPosList[idx];

		var stateTexture    = addedGo.GetComponent<UITexture>();
        Util.SetSkillIcon(stateTexture, stateSkillIconSpriteName);

        var animator        = addedGo.GetComponent<Animator>();
		animator.Play("Buff_ani");
		
		var stateSkillIconData	= new StateSkillIconData();
		stateSkillIconData._stateSkillId	= addStateSkillId;
		stateSkillIconData._iconGo			= addedGo;
		_stateSkillIconDataList.Add(stateSkillIconData);
	}

	/// <summary>
	/// Every icon matching the id plays "Buff_Idle" now and is queued for "Buff_Turn" in a later
	/// Update; each call moves _buffTurnTime to the current time.
	/// </summary>
	public void WriggleStateSkillIcon(StateSkillId wriggleStateSkillId)
	{
		for (int i = 0; i < _stateSkillIconDataList.Count; ++i) {
			var stateSkillIconData  = _stateSkillIconDataList[i];
			if (stateSkillIconData._stateSkillId == wriggleStateSkillId) {
				var animator    = stateSkillIconData._iconGo.GetComponent<Animator>();
				animator.Play("Buff_Idle");
				_buffTurnAnimatorList.Add(animator);
				_buffTurnTime   = Time.time;
			}
		}
	}

	/// <summary>
	/// Only the first matching icon is removed. It plays "Buff_disappear" and keeps its object,
	/// which AddStateSkillIcon may later reuse.
	/// </summary>
	public void RemoveStateSkillIcon(StateSkillId rmStateSkillId)
	{
		int rmIdx   = -1;
		for (int i = 0; i < _stateSkillIconDataList.Count; ++i) {
			var stateSkillIconData  = _stateSkillIconDataList[i];
			if (rmIdx == -1) {
				if (stateSkillIconData._stateSkillId == rmStateSkillId) {
					var animator    = stateSkillIconData._iconGo.GetComponent<Animator>();
					animator.Play("Buff_disappear");
					rmIdx   = i;
				}
			}
			else {
				Util.Assert(i > 0);

                // Each icon after the removed one slides over 0.3 seconds from its current x to
                // the slot one to the left, matching its index after the RemoveAt below.
                BattleUiDynamic.Add(new BattleUiDynamic.LocalPosX(stateSkillIconData._iconGo, Time.time , Time.time + 0.3f,
					stateSkillIconData._iconGo.transform.localPosition.x,
					kStateIconLocalPosList[i - 1].x));
			}
		}

		if (rmIdx != -1) {
			_stateSkillIconDataList.RemoveAt(rmIdx);
		}
	}

	public void ShowEventEffect(EventType eventType)
	{
		GameObject effectGo = null;

		switch (eventType) {
			case  EventType.CounterAtk: {
				effectGo = _heroUiGo.transform.Find("EventEffect/Effect_CounterAtk").gameObject;
			}	break;
			case  EventType.Critical: {
				effectGo = _heroUiGo.transform.Find("EventEffect/Effect_Critical").gameObject;
			}	break;
			case  EventType.Evade: {
				effectGo = _heroUiGo.transform.Find("EventEffect/Effect_Evade").gameObject;
			}	break;
			case  EventType.Rampage: {
				effectGo = _heroUiGo.transform.Find("EventEffect/Effect_Rampage").gameObject;
			}	break;
			default: {
				Util.Assert(false);
			}	break;
		}

        // Switching off first means an effect that is still showing is enabled again from inactive
        // rather than left running unchanged.
        if (effectGo.activeInHierarchy)
            effectGo.SetActive(false);
        effectGo.SetActive(true);
    }

	public void ShowStateText(string stateText)
	{
		var stateTextGo = _heroUiGo.transform.Find("Label_State").gameObject;
		if (!stateTextGo.activeInHierarchy) {
			stateTextGo.SetActive(true);
		}

		var textComp    = stateTextGo.GetComponent<UILabel>();
		textComp.text   = stateText;
	}
}


/**
 * @class	BtResultLosePage
 * 
 * @brief	A bt result lose page.
 */

public class BtResultLosePage : BtResultPage
{
	/// <summary>
	/// _activeTime is set in Activate but not read in this class.
	/// </summary>
	private float                             _activeTime   = -1.0f;
	private bool                              _isActive     = false;
	private GameObject                        _pageUi;
	private GameObject                        _campPopupUi;
	private GameObject                        _retryPopupUi;
	private GameObject                        _counterUi;
	private SkeletonAnimation                 _countersSkel;
	private GameObject                        _rebirthBtn;
	private GameObject                        _goCameBtn;
	private GameObject                        _silverGo;
	private UILabel                           _silverLabel;
	/// <summary>
	/// _isEnd ends the page; it is set when the counter animation finishes, when camp is chosen, or
	/// when a retry reply arrives.
	/// </summary>
	private bool                              _isEnd        = false;
	private bool                              _continue     = false;
	/// <summary>
	/// Allows one revive request per activation, so repeated taps do not send duplicate requests.
	/// </summary>
	private bool                              _retryRequested;
	public  HtHorScrollList                   _htHorScrollList;
	private List<HtHorScrollListItem>         _itemList     = new List<HtHorScrollListItem>();	
	private GameObject                        _itemAttributeBtn;
	private GameObject                        _scrollUi;
	private bool                              _isCampPopup;
	private bool                              _isRetryPopup;
	/// <summary>
	/// While true a gold message box is open, and OnClick ignores every button until
	/// GoldPopupCallBack clears it.
	/// </summary>
	private bool                              _goldPopup;
	private GameObject                        _norewardLabelGo;
	private GameObject                        _infoLabelGo;
	private float							  _titleTimer = 0.0f;
	private bool							  _noRewardLabelShow = true;
    private float                             _titleTime = 1.0f;


	private static Dictionary<string, int> arf;

	/**
	 * @fn	void Init()
	 * 
	 */
	public override void Init()
	{
		// Builds the page once. Popup labels come from rows 120 and 121 of db_popupString, where
		// entries 0, 1 and 2 fill the title, the cancel button and the confirm button.
		_pageUi     = Util.AddUiPage(14, "UiPage/UI_Battle_Result_lose", true, true, true, true);
		_scrollUi   = _pageUi.transform.FindChild("Anchor/Scroll View").gameObject;
		
		_itemAttributeBtn = _pageUi.transform.FindChild("Anchor/Get_item/Item").gameObject;
		_itemAttributeBtn.SetActive(false);

		_campPopupUi = _pageUi.transform.FindChild("Anchor/Pop_up_to_camp").gameObject;
		UiUtil.SetUiLayer(_campPopupUi.transform, 27);
		
		ArrayList textList = null;
		TableData.GetTableList("db_popupString", "120", out textList);
		_campPopupUi.transform.FindChild("Label_title"    ).GetComponent<UILabel>().text  = textList[0] as string;
		_campPopupUi.transform.FindChild("Bn_camp_cancle/Label").GetComponent<UILabel>().text    = textList[1] as string;
		_campPopupUi.transform.FindChild("Bn_camp/Label"       ).GetComponent<UILabel>().text    = textList[2] as string;

		_retryPopupUi = _pageUi.transform.FindChild("Anchor/Pop_Rebirth_ask").gameObject;
		UiUtil.SetUiLayer(_retryPopupUi.transform, 15);
		
		ArrayList textList2 = null;
		TableData.GetTableList("db_popupString", "121", out textList2);
		_retryPopupUi.transform.FindChild("Label_title"    ).GetComponent<UILabel>().text   = textList2[0] as string;
		_retryPopupUi.transform.FindChild("Bn_rebirth_cancle/Label").GetComponent<UILabel>().text  = textList2[1] as string;
		_retryPopupUi.transform.FindChild("Bn_rebirth/Label"       ).GetComponent<UILabel>().text  = textList2[2] as string;

		_silverGo        = _pageUi.transform.FindChild("Anchor/get_silver" ).gameObject;
		_silverLabel     = _silverGo.transform.FindChild("Label_silver").GetComponent<UILabel>();

		_rebirthBtn      = _pageUi.transform.FindChild("Anchor/Bn_Rebirth" ).gameObject;
		_goCameBtn       = _pageUi.transform.FindChild("Anchor/Bn_go_camp").gameObject;
		Util.RegisterUIButtonMessage(_pageUi);
		_pageUi.SetActive(false);
		_campPopupUi.SetActive(false);
		
		var resultLose  = _pageUi.transform.FindChild("Anchor/Result_Lose").gameObject;
		// Raises the layer of the lose title and of the counter object by one.
		resultLose.layer++;
		
		_counterUi                = _pageUi.transform.FindChild("Anchor/Counters").gameObject;
		_countersSkel             = _counterUi.GetComponent<SkeletonAnimation>();
		_counterUi.layer++;
		_counterUi.SetActive(false);

		_norewardLabelGo = _pageUi.transform.FindChild("Anchor/noreward_label").gameObject;
		_infoLabelGo = _pageUi.transform.FindChild("Anchor/Label_title").gameObject;

		// Handlers registered here are removed in Uninit; until then OnClick and OnGameEvent
		// ignore input while the page is not active.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}
	
	/// <summary>
	/// Opening the popup freezes the counter skeleton and makes it transparent, then hides the
	/// scroll, silver and buttons; closing reverses all of it. The retry popup below follows the
	/// same pattern.
	/// </summary>
	private void ProcessCampPopup(bool active)
	{
		if (active) {
		    _countersSkel.timeScale = 0.0f;
		    if( _countersSkel.skeleton != null )	_countersSkel.skeleton.A = 0.0f;
			_isCampPopup = true;

			_campPopupUi.SetActive(true);
			_scrollUi.SetActive(false);
			_silverGo.SetActive(false);
			_rebirthBtn.SetActive(false);
			_goCameBtn.SetActive(false);
		}
		else {
			_countersSkel.timeScale = 1.0f;
			if(_countersSkel.skeleton != null)	_countersSkel.skeleton.A = 1.0f;
			_isCampPopup = false;

			_campPopupUi.SetActive(false);
			_scrollUi.SetActive(true);
			_silverGo.SetActive(true);
			_rebirthBtn.SetActive(true);
			_goCameBtn.SetActive(true);
		}
	}

	private void ProcessRetryPopup(bool active)
	{
		if (active) {
			_countersSkel.timeScale = 0.0f;
		    if( _countersSkel.skeleton != null )	_countersSkel.skeleton.A = 0.0f;
			_isRetryPopup = true;

			_retryPopupUi.SetActive(true);
			_scrollUi.SetActive(false);
			_silverGo.SetActive(false);
			_rebirthBtn.SetActive(false);
			_goCameBtn.SetActive(false);
		}
		else {
			_countersSkel.timeScale = 1.0f;
		    if( _countersSkel.skeleton != null )	_countersSkel.skeleton.A = 1.0f;
            _isRetryPopup = false;
			
			_retryPopupUi.SetActive(false);
			_scrollUi.SetActive(true);
			_silverGo.SetActive(true);
			_rebirthBtn.SetActive(true);
			_goCameBtn.SetActive(true);
		}
	}


	/**
	 * @fn	void Uninit()
	 * 
	 */
	public override void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		if( _htHorScrollList != null )	_htHorScrollList.Uninit();
		_htHorScrollList  = null;

		GameObject.Destroy(_pageUi);
		_pageUi       = null;
	}


	/**
	 * @fn	bool IsActive()
	 * 
	 * @return	true if active, false if not.
	 */
	public bool IsActive()
	{
		return _isActive;
	}


	/**
	 * @fn	void Activate(XmlNode battleResultNode)
	 * 
	 * @param	battleResultNode	The battle result node.
	 */
	public override void Activate(XmlNode battleResultNode)
	{
		// Each defeat builds a new scroll list. Items are spaced by the item background width plus
		// 30, and ActiveScrollAttribute fills each item.
		Pj1._battlePlayer._newBattleUi.Deactivate();

		_htHorScrollList = new HtHorScrollList();
		
		var itemWidth = _itemAttributeBtn.transform.FindChild("Background").GetComponent<UISprite>().width;
		var interval = itemWidth+30;
		_htHorScrollList.Init(_scrollUi, null, null, ClickCallBack, interval, itemWidth, -1, -1, 8);

		_htHorScrollList._activeScrollAttribute = ActiveScrollAttribute;
		
		_silverLabel.text = GameData._dungeonData._totalSilver.ToString();
		if(GameData._dungeonData._totalSilver == 0){
			_silverGo.SetActive(false);
		}else{
			_silverGo.SetActive(true);
		}
		
		_isActive = true;
		_pageUi.SetActive(true);
		_campPopupUi.SetActive(false);
		_isEnd    = false;
        _activeTime = Time.time;
		_retryRequested = false;

		// The current dungeon node is marked as neither won nor retried until a retry reply says
		// otherwise.
		Pj1._dungeon.GetCurNode()._monsterNodeData._isWin   = false;
		Pj1._dungeon.GetCurNode()._monsterNodeData._isRetry = false;
		Pj1._soundMgr.AddSound("evm_lose", false);
		
		ProcessInsertItemData();

		// Reads _noRewardLabelShow as left by ProcessInsertItemData and by any
		// ActiveScrollAttribute calls made so far. The no-reward label and the info label are
		// never both shown.
		_norewardLabelGo.SetActive(_noRewardLabelShow);
		_infoLabelGo.SetActive(!_noRewardLabelShow);

		Ani.Stop(_countersSkel);

		_counterUi.SetActive(false);
		
		// Restarts the Update sequence, which waits before playing the counter animation.
		_continue = false;

		Pj1._chatMgr.SetVisibleInstantly(false);
	}

	/// <summary>
	/// The item id is the prize index as text, set in ProcessInsertItemData. The prize tests run in
	/// the same order there: an unsold item, then a hero picture, then a cherry.
	/// </summary>
	private void ActiveScrollAttribute(HtHorScrollListItem item)
	{
		var selIdx         = Convert.ToInt32(item._id);
		var prizeList      = GameData._dungeonData.GetAcqPrizeList();
		var prize          = prizeList[selIdx] as Prize; 

		if(prize._itemCode != 0 && !prize._itemSelled){
			var item4User      = new ItemData.Item();
			item4User._code    = prize._itemCode;
			item4User._level   = 0;
			var itemType       = ItemUtil.GetItemType(item4User);

			var icon		   = item._go.transform.FindChild("Node_Item_Sub").GetComponent<UITexture>();
			ItemUtil.SetItemIconFromType(icon, itemType );
			
			_itemList.Add(item);

			item._go.transform.FindChild("Node_Item_Sub").gameObject.SetActive(true);
			item._go.transform.FindChild("Node_Item").gameObject.SetActive(false);
			item._go.transform.FindChild("unknown_item").gameObject.SetActive(true);
			item._go.transform.FindChild("Background").gameObject.SetActive(true);
		}else if(prize._heroPicCode != 0 ){
			var itemSprite     = item._go.transform.FindChild("Node_Item").GetComponent<UISprite>();
			itemSprite.spriteName = "02_pic";

			_itemList.Add(item);
			item._go.transform.FindChild("Node_Item_Sub").gameObject.SetActive(false);
			item._go.transform.FindChild("Node_Item").gameObject.SetActive(true);
			item._go.transform.FindChild("unknown_item").gameObject.SetActive(true);
			item._go.transform.FindChild("Background").gameObject.SetActive(true);
			
		} else if (prize.isCherry()) {
			var itemSprite     = item._go.transform.FindChild("Node_Item").GetComponent<UISprite>();
			itemSprite.spriteName = "01_cherry";

			_itemList.Add(item);
			item._go.transform.FindChild("Node_Item_Sub").gameObject.SetActive(false);
			item._go.transform.FindChild("Node_Item").gameObject.SetActive(true);
			item._go.transform.FindChild("unknown_item").gameObject.SetActive(true);
			item._go.transform.FindChild("Background").gameObject.SetActive(true);
		}

		// Any filled item clears the no-reward flag that ProcessInsertItemData set to true.
		if(item != null)
		{
			_noRewardLabelShow = false;
		}
	}
	
	/// <summary>
	/// Inserts one scroll item per prize that passes one of the three display tests; other prizes
	/// get no item and keep their index unused.
	/// </summary>
	private void ProcessInsertItemData()
	{
		_noRewardLabelShow = true;

		var prizeList = GameData._dungeonData.GetAcqPrizeList();
		for(int i = 0; i < prizeList.Count; i++){
			var prize = prizeList[i] as Prize; 
			
			HtHorScrollListItem htItem = null;
			if(prize._itemCode != 0 && !prize._itemSelled){
				htItem = _htHorScrollList.InsertItem(i.ToString(), _itemAttributeBtn, "Background");
			}else if(prize._heroPicCode != 0 ){
				htItem = _htHorScrollList.InsertItem(i.ToString(), _itemAttributeBtn, "Background");
			} else if (prize.isCherry()) {
				htItem = _htHorScrollList.InsertItem(i.ToString(), _itemAttributeBtn, "Background");
			}
		}
	}
	
	private void ClickCallBack(int selItemIdx)
	{
	}


	/**
	 * @fn	void Deactivate()
	 * 
	 */
	public override void Deactivate()
	{
		// Closes both popups first, which also restores the counter skeleton's speed and alpha.
		_isActive = false;
		ProcessCampPopup(false);
		ProcessRetryPopup(false);
		_pageUi.SetActive(false);
		
		_itemList.Clear();

		Pj1._chatMgr.SetVisibleInstantly(true);
	}


	/**
	 * @fn	void Update()
	 * 
	 */
	public override void Update()
	{
        // Waits _titleTime seconds of frame time (1 second by default), then shows the counter and
        // plays "counter_ani" once.
        if (!_continue)
        {
			_titleTimer += Time.deltaTime;
			if(_titleTimer >= _titleTime) {
                _titleTimer = 0.0f;
                _counterUi.SetActive(true);
                Ani.Play(_countersSkel, "counter_ani", null, null);
                _continue = true;
            }
		}
		
		// The page ends when the counter animation has started and then stopped playing.
		if (_continue && !Ani.IsPlaying(_countersSkel))
        {
			_isEnd = true;
		}
	}
	

	/**
	 * @fn	bool IsEnd()
	 * 
	 * @return	true if it succeeds, false if it fails.
	 */
	public override bool IsEnd()
	{
		// A give-up ends the page at once, whatever the animation state.
		if (Pj1._battlePlayer._isGiveup == true) {
			return true;
		}
		return _isEnd;
	}
	

	/**
	 * @fn	bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	 * 
	 * @param	gameEvent Event specifier.
	 * @param	eventData Information describing the event.
	 * 
	 * @return	true if it succeeds, false if it fails.
	 */
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (!IsActive()) {
			return false;
		}
		
		//
		// node_battle_retry, daily_dungeon_battle_retry.
		//
		bool result = false;
		switch (gameEvent) {
			case Pj1.GameEvent.NodeBattleRetryOutput:
			case Pj1.GameEvent.DailyDungeonBattleRetryOutput: {
				// eventData holds the gold left after the revive; -1 ends the page without a
				// retry.
				var remainedGold  = (int)eventData;
				if (remainedGold != -1) {
					_isEnd = true;
					Pj1._dungeon.GetCurNode()._monsterNodeData._isRetry = true;
					GameData._userData._gold = remainedGold;
				
					// On a paid revive, every hero in the dungeon team gets full HP before the
					// page closes.
					var team = GameData.GetTeam(GameData._dungeonData._teamId);
					for (int i=0; i<team._dpHeroList.Count; i++) {
						var dpHero   = team._dpHeroList[i];
						var hero     = GameData._heroData.GetHeroData(dpHero._id);
						hero._hp     = hero._hpMax;
					}
				}
				else {
					_isEnd = true;
				}
				result = true;
			}	break;
		}
		return result;
	}
	
	/**
	 * @fn	void OnClick(GameObject uiObj)
	 * 
	 * @param	uiObj	The user interface object.
	 */
    public void OnClick(GameObject uiObj)
    {
        if (!IsActive())
            return;

        // Buttons stay blocked while the gold message box is open.
        if (_goldPopup)
            return;

        switch (uiObj.name)
        {
            case "Bn_go_camp":
                ProcessCampPopup(true);
                break;
            case "Bn_Rebirth":
                ProcessRetryPopup(true);
                break;
            case "Bn_camp_cancle":
                ProcessCampPopup(false);
                break;
            case "Bn_rebirth_cancle":
                ProcessRetryPopup(false);
                break;
            case "Bn_camp":
                // Sends map_fail at most once, since _isEnd is set right after the request.
                if (!_isEnd)
                {
                    Pj1.RequestWww("map_fail", Protocol.MapFail.MakeInput(), true);
                    _isEnd = true;
                }
                break;
            case "Bn_rebirth":
                // If the user lacks the revive cost, a gold-buy box opens and no request is sent.
                if (GameData._userData._gold < GameData._dungeonData._battleReviveGold)
                {
                    _goldPopup = true;
                    CommonUi._basicMsgBox.Activate(GoldPopupCallBack, 7, null, null, "Gold_Buy");
                }
                else if (!_retryRequested)
                {
                    // The request uses the first id in the current node's _myNodeIdList. The
                    // protocol depends on the dungeon type, "normal" or "temple".
                    var nodeId = (DgNode.NodeId)Pj1._dungeon.GetCurNode()._myNodeIdList.ToArray()[0];
                    if (Pj1._dungeon.GetDungeonTypeName() == "normal")
                    {
                        var input = global::Protocol.NodeBattleRetry.MakeInput(Pj1._dungeon._curTurnNo, nodeId);
                        Pj1.RequestWww("node_battle_retry", input, true);
                    }
                    else if (Pj1._dungeon.GetDungeonTypeName() == "temple")
                    {
                        var input = global::Protocol.DailyDungeonBattleRetry.MakeInput(Pj1._dungeon._curTurnNo, nodeId);
                        Pj1.RequestWww("dailydungeon_battle_retry", input, true);
                    }
                    // Set even when the dungeon type matches neither name, which blocks further
                    // revive requests for this activation.
                    _retryRequested = true;
                }
                break;
        }
    }
	
	private void GoldPopupCallBack(BasicMsgBox.Button button, object customData01, object customData02)
	{
		// Only Button02 with the "Gold_Buy" tag opens the cash shop, one layer above the page.
		// Every button clears _goldPopup.
		if (button == BasicMsgBox.Button.Cancel) {
		}
		else if (button == BasicMsgBox.Button.Button02) {
			var type = customData02 as string;
			if (type == "Gold_Buy") {
				if (Pj1._dungeon._popupCashShop != null) {
					Pj1._dungeon._popupCashShop.Active(_pageUi.layer + 1);
				}
			}
		}
		_goldPopup = false;
	}
}


/**
 * @class	BtResultPage
 * 
 * @brief	A bt result page.
 */
public abstract class BtResultPage
{
	
	/// <summary>
	/// The lifecycle of a result page: Init builds it once, Activate shows it for a result, Update
	/// runs until IsEnd returns true, Deactivate hides it, and Uninit destroys it.
	/// </summary>
	public abstract void Init      ();
	public abstract void Uninit    ();
	public abstract void Activate  (XmlNode battleResultNode);
	public abstract void Deactivate();
	public abstract void Update    ();
	public abstract bool IsEnd     ();
}
