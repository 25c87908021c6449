/*
 * Drives the stat-raising tab of a hero page. The player picks a cherry button and sees a preview
 * of what one more cherry bonus in that stat would change. Spending a cherry lowers the local
 * count and sends a hero_develop request. When the reply arrives as an UpdateHero event, fresh
 * final stats are compared against _prevStat to decide success, success or failure effects play
 * through timed callback groups named "StatsUp_" plus a running counter, and the page redraws.
 * Clicks and events are ignored until Active sets _isActive, and Deactive tears down effects and
 * callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeroPageStatsUp
{
	/// <summary>
	/// Gate for Update, OnGameEvent and OnClick; Active sets it and Deactive clears it.
	/// </summary>
	bool _isActive;

	HeroPage _heroPage;

	GameObject _statsUpPageGo;
    GameObject _lockStatsUpGo;
	/// <summary>
	/// Maps each Bn_Up button object to the cherry type it spends. Init fills it once for every
	/// type from Str to Vit, so a click resolves to its cherry from the button object alone.
	/// </summary>
	Dictionary<GameObject, GameData.Cherry> _btnStatUpDic = new Dictionary<GameObject, GameData.Cherry>();

	/// <summary>
	/// Currently selected cherry button, or null when none is picked; its Sprite_Select and
	/// Background sprite show the selection.
	/// </summary>
	GameObject _selectGo = null;
    /// <summary>
    /// Last seen final stat values keyed by stat string; an UpdateHero event counts as a success
    /// when any stat rose above its entry here.
    /// </summary>
    Dictionary<string, int> _prevStat = new Dictionary<string, int>();
    /// <summary>
    /// Total power shown by BaseStatView; SetStatUp uses it as the baseline for the power gain
    /// popup.
    /// </summary>
    int _preTotalPower = 0;

	/// <summary>
	/// Code of the hero from the last UpdateHero event; nonzero means effects from that development
	/// may remain when the tab opens again.
	/// </summary>
	uint _developedHeroCode = 0;

    FxHeroFinalStats _fxHeroFinalStats;
	
	/// <summary>
	/// Keys of failure effects started by FailFx, destroyed in Active and Deactive.
	/// </summary>
	List<int> _failFxKey = new List<int>();
    /// <summary>
    /// Index 0 holds the hero's core final stats as strings, and index 1 those with one extra
    /// cherry bonus. Preview writes them and SetStatUp later reads them to show per-attribute
    /// gains.
    /// </summary>
    Dictionary<ItemUtil.Atrb, string>[] finalStatDic = new Dictionary<ItemUtil.Atrb, string>[2];
    /// <summary>
    /// Static counter naming callback groups "StatsUp_N". PlayFx uses the current value and then
    /// increments it, so the latest group is the value minus one. It is shared by all instances.
    /// </summary>
    static int _fxInstanceKey = 0;
    /// <summary>
    /// Set by RequestReset so the next UpdateHero redraws the page instead of playing effects;
    /// cleared after that event.
    /// </summary>
    bool isReset = false;
    /// <summary>
    /// Outcome of the last PlayFx, read later by CompleteFx when its delayed callback fires.
    /// </summary>
    bool isSuccess = false;

	/// <summary>
	/// Must run before Active. It caches Lock_StatsUp, maps buttons found at paths like
	/// Right/Cherry_{name}/Bn_Up, hides the preview name and power parts, and registers the click
	/// and event handlers. A missing child path makes Find return null and the .gameObject access
	/// throw.
	/// </summary>
	public void Init(HeroPage heroPage, GameObject statsUpPageGo)
	{
		_heroPage = heroPage;

		_statsUpPageGo = statsUpPageGo;
      
        _lockStatsUpGo = _statsUpPageGo.transform.Find( "Lock_StatsUp" ).gameObject;
        _lockStatsUpGo.SetActive( false );

		for (GameData.Cherry t = GameData.Cherry.Str; t <= GameData.Cherry.Vit; ++t)
		{
			string t_name = GameData.kCherryTypeStrDict[t];
			string s = string.Format("Right/Cherry_{0}/Bn_Up", t_name);
			// Dictionary.Add throws if two cherry types resolve to the same button object.
			_btnStatUpDic.Add(_statsUpPageGo.transform.Find(s).gameObject, t);
		}

		_statsUpPageGo.transform.FindChild("Preview/Stat_Final/Label_name").gameObject.SetActive(false);
        _statsUpPageGo.transform.FindChild("Preview/Stat_Final/TotalPower").gameObject.SetActive(false);
		
		_fxHeroFinalStats = new FxHeroFinalStats();
		_fxHeroFinalStats.Init();

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

	/// <summary>
	/// Reverses Init by unregistering the handlers and dropping references; the button map is
	/// nulled, so Init must run again before reuse.
	/// </summary>
	public void Uninit()
	{
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);
        
        _fxHeroFinalStats.Uninit();
		_fxHeroFinalStats = null;

		_failFxKey.Clear();

		_btnStatUpDic.Clear();
		_btnStatUpDic = null;

		_heroPage = null;
        _lockStatsUpGo = null;
		_statsUpPageGo = null;
		_selectGo = null;
    }

	public bool IsActive()
	{
		return _isActive;
    }

    /// <summary>
    /// Opens the tab. After an earlier development, leftover failure effects and gain popups are
    /// cleared first; if the page now shows a different hero, the latest callback group is also
    /// cleared and the hero idled. It then shifts the model, redraws counts, buttons and base
    /// stats, and seeds _prevStat so the next UpdateHero can detect a rise.
    /// </summary>
    public void Active()
	{
		if (_developedHeroCode != 0)
		{
			if (_developedHeroCode != _heroPage.GetHero()._code)
			{
                // Only the latest group, counter minus one, is cleared here; Deactive clears every
                // index below the counter.
                Pj1._gameMgr.FxCallbackClear( "StatsUp_" + ( _fxInstanceKey - 1 ), false );

				_heroPage.HeroIdle();

				SetSelect();
			}

			_fxHeroFinalStats.Clear();

			for( int i = 0; i < _failFxKey.Count; ++i )
				Pj1._fxMgr.DestroyFx( _failFxKey[ i ] );

			_failFxKey.Clear();

			_developedHeroCode = 0;
		}

		_isActive = true;

		_selectGo = null;

        // Moves the model's parent 90 units left while this tab is open; Deactive returns it to
        // the origin.
        _heroPage._heroModelGo.transform.parent.localPosition = new Vector3( -90.0f, 0, 0 );

        PotentialityView();
		CherryView( true );
        BaseStatView();

        _statsUpPageGo.SetActive(true);

        // The views above return early on a null hero, so this check only skips the stat seeding,
        // the reset button and the lock.
        var heroData = _heroPage.GetHero();
        if( heroData == null )
            return;

        // Example: if str is 120 now, _prevStat["str"] becomes 120, and a later UpdateHero reading
        // 121 marks the attempt a success.
        for( int i = 0; i < GameData.kStatStrArray.Length; ++i )
        {
            string stat = GameData.kStatStrArray[ i ];
            int value = heroData.GetFinalStatValue( stat );
            _prevStat[ stat ] = value;
        }

        CommonUi._topUiOfCampPage.ActiveCherryInfo();

        ShowResetButton();

        ActiveLock();
    }

    /// <summary>
    /// Shows the lock overlay only when _potentialDev equals _potentialLimit. For example, with
    /// limit 10 and 10 used, the overlay reads 0/10 and any selection is dropped. It ends with
    /// PotentialityView, which also refreshes the reset button.
    /// </summary>
    void ActiveLock()
    {
        // 스탯 강화 횟수 제한을 모두 소진 하면 잠금 표시 노출
        var active = _heroPage.GetHero()._potentialLimit == _heroPage.GetHero()._potentialDev;
        _lockStatsUpGo.SetActive( active );

        if( active )
        {
            var limitString = string.Format( "0/{0}", _heroPage.GetHero()._potentialLimit );
            _lockStatsUpGo.transform.Find( "Potentiality/Label_Count" ).GetComponent< UILabel >().text = limitString;

            // Clearing the selection restores that button's sprites and redraws the base stats in
            // place of the preview.
            if( _selectGo != null )
                SetSelect();
        }

        PotentialityView();
    }

    /// <summary>
    /// Closes the tab and undoes Active. It destroys failure effects, clears callback groups,
    /// clears the effect manager, idles the hero, drops the selection and _prevStat, moves the
    /// model back, hides the page and switches the top bar back to cash info.
    /// </summary>
    public void Deactive()
	{
		_isActive = false;

		_fxHeroFinalStats.Clear();
        
        for(int i = 0; i < _failFxKey.Count; ++i)
			Pj1._fxMgr.DestroyFx(_failFxKey[i]);
        
        _failFxKey.Clear();

        // The counter is static and never reset, so this loop covers every group created so far,
        // including ones already cleared.
        for( int i = 0; i < _fxInstanceKey; ++i )
            Pj1._gameMgr.FxCallbackClear( "StatsUp_" + i, false );

        Pj1._fxMgr.Clear( false );

		if (_heroPage != null)
			_heroPage.HeroIdle();

		SetSelect();
        _prevStat.Clear();

        if( _heroPage != null && _heroPage._heroModelGo != null )
            _heroPage._heroModelGo.transform.parent.localPosition = new Vector3( 0, 0, 0 );

		if (_statsUpPageGo != null)
			_statsUpPageGo.SetActive(false);

        CommonUi._topUiOfCampPage.ActiveCashInfo();
    }

	/// <summary>
	/// With null, removes the current highlight and redraws the base stats. With a button, moves
	/// the highlight from any previous button to the new one without a redraw. Example: picking Str
	/// then Vit turns Str's background back to altar_stat and Vit's to altar_stat_on.
	/// </summary>
	public void SetSelect(GameObject selectGo = null)
	{
		if(selectGo == null)
		{
			if(_selectGo != null) 
			{
				_selectGo.transform.Find("Sprite_Select").gameObject.SetActive(false);
				_selectGo.transform.Find("Background").GetComponent<UISprite>().spriteName = "altar_stat";
			}
			
			// selectGo is null on this path, so the selection ends up cleared.
			_selectGo = selectGo;

            BaseStatView();

            return;
		}
		if(_selectGo != null && _selectGo != selectGo)
		{
			_selectGo.transform.Find("Sprite_Select").gameObject.SetActive(false);

			_selectGo.transform.Find("Background").GetComponent<UISprite>().spriteName = "altar_stat";
        }

		_selectGo = selectGo;
        _selectGo.transform.Find( "Sprite_Select" ).gameObject.SetActive( true );
        _selectGo.transform.Find( "Background" ).GetComponent<UISprite>().spriteName = "altar_stat_on";
    }

	/// <summary>
	/// Per-frame tick that advances the floating stat-gain popups, only while the tab is open.
	/// </summary>
	public void Update()
    {
		if(!IsActive())
			return;

		_fxHeroFinalStats.Update();
	}

	/// <summary>
	/// Handles UpdateHero, which follows a hero_develop or hero_reset request. It re-reads every
	/// final stat, flags success if any rose above _prevStat, stores the new values and records the
	/// hero code. Returns true only when it handled that event while active.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if(!IsActive())
			return false;

        switch (gameEvent)
        {
            case Pj1.GameEvent.UpdateHero:
                {
                    var success = false;
                    var heroData = _heroPage.GetHero();
                    
                    for (int i = 0; i < GameData.kStatStrArray.Length; ++i)
                    {
                        string stat = GameData.kStatStrArray[ i ];
                        int value = heroData.GetFinalStatValue( stat );

                        // Stats missing from _prevStat, as after Deactive cleared it, never count
                        // as a rise.
                        if (_prevStat.ContainsKey(stat) && value > _prevStat[stat])
                            success = true;

                        _prevStat[stat] = value;
                    }
                    // Remembered so Active can tell whether leftover effects belong to a different
                    // hero.
                    _developedHeroCode = heroData._code;

                    if (!isReset && _selectGo != null) {
                        PlayFx(success);

                        if( success ) success = false;

                        // _selectGo is a cherry button here; when the selection was cleared while
                        // the request was pending, the page is redrawn by the other branch instead.
                        var cherry = _btnStatUpDic[ _selectGo ];
                        // The button stays selected only while cherries of its type remain;
                        // spending the last one leaves a count of 0 and clears the selection.
                        var cntC = GameData._userData._cherryCntDict[ cherry ];
                        if( cntC > 0 )
                            SelectCherry( _selectGo );
                        else
                            SetSelect();
                    }
                    else {
                        PotentialityView();
                        BaseStatView();
                        SetSelect();
                        CherryView(true);
                    }
                    // Cleared whichever branch ran, so only the first UpdateHero after
                    // RequestReset is treated as a reset.
                    isReset = false;

                    // A development may have used the last allowed attempt, so the lock is
                    // rechecked.
                    ActiveLock();

                    return true;
                }
        }

        return false;
	}

	public void OnClick(GameObject uiObj)
	{
		if(!IsActive())
			return;

        // Dispatch is by object name, so every cherry's Bn_Up shares one case and is told apart
        // through _btnStatUpDic.
        switch ( uiObj.name )
        {
            case "Bn_Reset":
                {
                    Reset();
                    break;
                }
            case "Bn_Up":
                {
                    // SelectCherry must come first because ProbabilityView and Preview both read
                    // the _selectGo it sets.
                    SelectCherry( uiObj );
                    ProbabilityView();
                    Preview();
                    break;
                }
            case "Bn_UseCherry":
                {
                    // The selected button is looked up in the map to learn which cherry type to
                    // spend.
                    if( _btnStatUpDic.ContainsKey( _selectGo ) )
                    {
                        var cherry = _btnStatUpDic[ _selectGo ];
                        StatUp( cherry );
                    }
                    break;
                }
            case "Bn_Help":
                {
                    CommonUi._basicMsgBox.AtiveHelp( BasicMsgBox.Page.속성강화 );
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

	/// <summary>
	/// For each cherry type, enables the Bn_Up collider and cherry sprite only when the user holds
	/// at least one, and hides every select sprite. With init true, the use button also goes back
	/// to its disabled look until SelectCherry turns it on.
	/// </summary>
	void CherryView(bool init = false)
	{
		
		if(init)
		{
            _statsUpPageGo.transform.Find( "Right/Bn_UseCherry" ).gameObject.SetActive( false );
            _statsUpPageGo.transform.Find( "Right/Bn_UseCherry_Disable" ).gameObject.SetActive( true );
        }
		for (GameData.Cherry t = GameData.Cherry.Str; t <= GameData.Cherry.Vit; ++t)
		{
			string t_name = GameData.kCherryTypeStrDict[t];
			string s = string.Format("Right/Cherry_{0}/Bn_Up", t_name);

			if (GameData._userData._cherryCntDict[t] > 0) 
			{
				_statsUpPageGo.transform.Find(s).GetComponent<BoxCollider>().enabled = true;
				_statsUpPageGo.transform.Find(string.Format("{0}/Sprite_Cherry", s)).gameObject.SetActive(true);
			}
			else 
			{
				_statsUpPageGo.transform.Find(s).GetComponent<BoxCollider>().enabled = false;
				_statsUpPageGo.transform.Find(string.Format("{0}/Sprite_Cherry", s)).gameObject.SetActive(false);
			}

			_statsUpPageGo.transform.Find(string.Format("{0}/Sprite_Select", s)).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Writes each final stat and its difference from the base stat into Stats_Base labels, shows
	/// Stats_Base in place of Preview and caches total power. It returns early without switching
	/// panels when the page, the hero or a label is missing.
	/// </summary>
	void BaseStatView()
	{
		if(_statsUpPageGo == null) return;
		if(_heroPage.GetHero() == null) return;

        for( int i = 0; i < GameData.kStatStrArray.Length; ++i )
        {
            string stat = GameData.kStatStrArray[ i ];
			string sLabel = string.Format("Stats_Base/Stats/Label_{0}", stat);

            int finalValue = _heroPage.GetHero().GetFinalStatValue(stat);
            // Maps the five stat strings to ItemUtil.Atrb values; any other string leaves
            // baseValue at 0 after the assert.
            int baseValue = 0;
            switch (stat)
            {
                case "str": baseValue = _heroPage.GetHero().GetBaseStat(ItemUtil.Atrb.힘); break;
                case "spd": baseValue = _heroPage.GetHero().GetBaseStat(ItemUtil.Atrb.민); break;
                case "spr": baseValue = _heroPage.GetHero().GetBaseStat(ItemUtil.Atrb.기); break;
                case "int": baseValue = _heroPage.GetHero().GetBaseStat(ItemUtil.Atrb.지); break;
                case "vit": baseValue = _heroPage.GetHero().GetBaseStat(ItemUtil.Atrb.체); break;
                default:
                    Util.Assert(false);
                    break;
            }

			bool isUp = baseValue != finalValue;

            string sValue = finalValue.ToString();

            var label = _statsUpPageGo.transform.Find(sLabel);
            var diffLabel = _statsUpPageGo.transform.Find(string.Format("{0}_bonus", sLabel));

			if(label == null) return;
			if(diffLabel == null) return;

            label.GetComponent<UILabel>().text = sValue;
            // UiUtil.GetInterval receives the final value and then the base value as strings;
            // [ffff33] is an NGUI color tag.
            diffLabel.GetComponent<UILabel>().text = "[ffff33]" + UiUtil.GetInterval(finalValue.ToString(), baseValue.ToString());
        }

        _statsUpPageGo.transform.Find( "Stats_Base" ).gameObject.SetActive( true );
        _statsUpPageGo.transform.Find( "Preview" ).gameObject.SetActive( false );

        // Baseline for SetStatUp: the power popup shows the new total minus this value.
        _preTotalPower = _heroPage.GetHero().GetTotalPower();
        _statsUpPageGo.transform.FindChild( "Stats_Base/TotalPower/Label_power" ).GetComponent< UILabel >().text = "[ffff33]" + _preTotalPower.ToString();
    }

    /// <summary>
    /// Highlights the button and enables Bn_UseCherry only while _potentialDev is below
    /// _potentialLimit. With 3 of 10 used it is enabled; at 10 of 10 the disabled twin shows.
    /// </summary>
    void SelectCherry( GameObject uiObj )
    {
        var isEnable = ( _heroPage.GetHero()._potentialDev < _heroPage.GetHero()._potentialLimit );

        SetSelect( uiObj );
        _selectGo = uiObj;
        _statsUpPageGo.transform.Find( "Right/Bn_UseCherry" ).gameObject.SetActive( isEnable );
        _statsUpPageGo.transform.Find( "Right/Bn_UseCherry_Disable" ).gameObject.SetActive( isEnable == false );
    }

	/// <summary>
	/// Shows the selected cherry's success chance from _cherryStatProb, keyed by the cherry's type
	/// string, as text such as "35%"; does nothing without a selection.
	/// </summary>
	void ProbabilityView()
	{
		if(_selectGo != null)
        {
            GameData.Cherry cherry = _btnStatUpDic[_selectGo];
            string t_name = GameData.kCherryTypeStrDict[cherry];
            string str = string.Format("{0}%", _heroPage.GetHero()._cherryStatProb[t_name]);

            _statsUpPageGo.transform.Find("Right/Label_Probability").GetComponent<UILabel>().text = str;
        }
	}

	/// <summary>
	/// Resolves the selected button to its stat string and builds the preview; without a selection
	/// it only asserts.
	/// </summary>
	void Preview()
	{
		if (_selectGo != null)
        {
            var cherry = _btnStatUpDic[_selectGo];
            var stat = GameData.kCherryTypeStrDict[cherry];
            Preview( stat );
        }
        else {
            Util.Assert( false, "null selectGo : not select cherry" );
        }
	}

	/// <summary>
	/// Compares the hero with a copy that has one extra cherry bonus in the given stat. It writes
	/// the stat's current and next values, then lists in a fixed order only the core attributes
	/// that differ, one line each across the before, after and name labels. It also shows the power
	/// difference, and keeps both dictionaries in finalStatDic for SetStatUp.
	/// </summary>
	void Preview(string stat)
	{
        finalStatDic[0] = new Dictionary<ItemUtil.Atrb, string>();
        finalStatDic[1] = new Dictionary<ItemUtil.Atrb, string>();

		HeroData.Hero[] heroDataArray = new HeroData.Hero[2];
		heroDataArray[0] = _heroPage.GetHero();
		// Index 0 is the page's hero and index 1 the result of Copy; only index 1 gets the extra
		// bonus below.
		heroDataArray[1] = heroDataArray[0].Copy();

 		// An unknown stat string leaves the bonus unchanged and statStr null.
 		string statStr = null;
		switch(stat)
		{
		case "str":
			heroDataArray[1]._cherryBonusStr += 1;
			statStr = TextMacro.TextUI.Text_힘;
			break;
		case "spd":
			heroDataArray[1]._cherryBonusSpd += 1;
			statStr = TextMacro.TextUI.Text_민첩;
			break;
		case "spr":
			heroDataArray[1]._cherryBonusSpr += 1;
			statStr = TextMacro.TextUI.Text_기력;
			break;
		case "int":
			heroDataArray[1]._cherryBonusInt += 1;
			statStr = TextMacro.TextUI.Text_지능;
			break;
		case "vit":
			heroDataArray[1]._cherryBonusVit += 1;
			statStr = TextMacro.TextUI.Text_체력;
			break;
		}

        int preformance = heroDataArray[ 0 ].GetFinalStatValue( stat );

        string prevStat = Util.GetComma( preformance.ToString() );
        string curStat = Util.GetComma( heroDataArray[ 1 ].GetFinalStatValue( stat ).ToString() );

        _statsUpPageGo.transform.FindChild("Preview/Stat/Label_Cur").GetComponent<UILabel>().text = prevStat;
        _statsUpPageGo.transform.FindChild("Preview/Stat/Label_Next").GetComponent<UILabel>().text = "[ffff33]" + curStat;
        _statsUpPageGo.transform.FindChild("Preview/Stat/Label_Stat").GetComponent<UILabel>().text = statStr;
		
        // These replace the empty dictionaries created above; indexing them below throws
        // KeyNotFoundException if an attribute key is absent.
        for (int i = 0; i < finalStatDic.Length; ++i)
			finalStatDic[i] = Formula.GetHtCoreFinalStat(heroDataArray[i], null);
		
		string[] isNames = new string[3];
		
		isNames[0] = isNames[1] = isNames[2] = string.Empty;
		
		foreach(ItemUtil.Atrb atrb in new ItemUtil.Atrb[]{ItemUtil.Atrb.생명,ItemUtil.Atrb.공속,ItemUtil.Atrb.물공,ItemUtil.Atrb.마공,ItemUtil.Atrb.필공,ItemUtil.Atrb.물방,ItemUtil.Atrb.마방,ItemUtil.Atrb.필방})
		{
			if (finalStatDic[0][atrb] != finalStatDic[1][atrb])
			{
				// Newlines go only between entries, so the three labels stay line-aligned with no
				// leading blank line.
				if(isNames[0] != string.Empty) isNames[0] += "\n";
				if(isNames[1] != string.Empty) isNames[1] += "\n";
				if(isNames[2] != string.Empty) isNames[2] += "\n";

				// Example: if the 생명 value goes from 1200 to 1212, that line shows 1,200 in white,
				// 1,212 in yellow and the 생명 type name.
				isNames[0] += string.Format("[ffffff]{0}", Util.GetComma(finalStatDic[0][atrb]));
				isNames[1] += string.Format("[ffff33]{0}", Util.GetComma(finalStatDic[1][atrb]));
				isNames[2] += ItemUtil.GetAtrbTypeName(atrb);
			}
		}
		
		_statsUpPageGo.transform.FindChild("Preview/Stat_Final/Label_Before").GetComponent<UILabel>().text = isNames[0];
		_statsUpPageGo.transform.FindChild("Preview/Stat_Final/Label_After").GetComponent<UILabel>().text = isNames[1];

		GameObject nameGo = _statsUpPageGo.transform.FindChild("Preview/Stat_Final/Label_name").gameObject;
		nameGo.SetActive(true);
		nameGo.GetComponent<UILabel>().text = isNames[2];

        // Difference is the copy's total power minus the current hero's.
        var powerDiff = heroDataArray[ 1 ].GetTotalPower() - heroDataArray[ 0 ].GetTotalPower();
        var goTotal = _statsUpPageGo.transform.FindChild( "Preview/Stat_Final/TotalPower" ).gameObject;
        goTotal.SetActive( true );
        goTotal.transform.FindChild( "Label_power" ).GetComponent< UILabel >().text = "[ffff33]+" + powerDiff.ToString();
        _statsUpPageGo.transform.FindChild("Stats_Base").gameObject.SetActive(false);
		_statsUpPageGo.transform.FindChild("Preview").gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens a confirmation box showing the reset gold cost; the answer returns to ResultMsgBox
    /// with "reset" as its key.
    /// </summary>
    void Reset()
    {
        var str = GameData._heroData._heroPotenDevResetGold.ToString();
        var param = new string[] { str };

        CommonUi._basicMsgBox.Activate( ResultMsgBox, 33, param, null, "reset", BasicMsgBox.Icon.Gold, GameData._heroData._heroPotenDevResetGold.ToString() );
    }

    /// <summary>
    /// Reset is offered only after at least one development has been used; otherwise its disabled
    /// twin shows.
    /// </summary>
    void ShowResetButton()
    {
        var isActive = _heroPage.GetHero()._potentialDev > 0;
        _statsUpPageGo.transform.Find( "Right/Potentiality/Bn_Reset" ).gameObject.SetActive( isActive );
        _statsUpPageGo.transform.Find( "Right/Potentiality/Bn_Reset_Disable" ).gameObject.SetActive( isActive == false );
    }

	/// <summary>
	/// Spends one cherry locally before asking the server. For example, 3 cherries become 2 and
	/// hero_develop is sent. When the count reaches 0 the buttons are redrawn so that type can no
	/// longer be picked. With 0 cherries nothing happens.
	/// </summary>
	void StatUp(GameData.Cherry statCherry)
	{
		string typeStr = GameData.kCherryTypeStrDict[statCherry];
        // Read as int; the positive check keeps cntCh - use from dropping below zero before the
        // cast back to uint.
        int cntCh = (int)GameData._userData._cherryCntDict[statCherry];

		int use = 1;

		if( cntCh > 0)
		{
            GameData._userData.SetCherry(statCherry, (uint)( cntCh - use ));

            if (GameData._userData._cherryCntDict[statCherry] <= 0)
                CherryView(true);

			RequestStatUp(typeStr);
		}
	}

	/// <summary>
	/// Handles answers from both boxes this page opens, told apart by customData02, and acts only
	/// on Button02. "reset" sends hero_reset if gold covers the cost, or else opens a box keyed
	/// "Buy_Gold". "Buy_Gold" opens the gold tab of the shop page.
	/// </summary>
	void ResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		if(button == BasicMsgBox.Button.Button02)
		{
            string msgKey = customData02 as string;
            if( msgKey == "reset" )
            {
                if( GameData._userData._gold < GameData._heroData._heroPotenDevResetGold )
                {
                    CommonUi._basicMsgBox.Activate( ResultMsgBox, 7, null, null, "Buy_Gold", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic );
                }
                else
                {
                    RequestReset();
                }
            }
			else if(msgKey == "Buy_Gold")
			{
                // The shop page becomes the stage's current page. The hero page's param fields
                // keep 4, the hero code and the filter id, alongside UiUtil.PreviousPage.
                var shopCashPage = Pj1._gameMgr._stageMgr._curStage._pageTable[ "ShopCashPage" ] as ShopCashPage;
                shopCashPage._tabPage = ShopCashPage.Tab.Gold;
                shopCashPage.Activate();
                Pj1._gameMgr._stageMgr._curStage._curPage = shopCashPage;

                UiUtil.PreviousPage = _statsUpPageGo;
				_heroPage._paramPage = 4;
				_heroPage._paramHeroCode = _heroPage.GetHero()._code;
				_heroPage._paramFilterId = _heroPage._heroNaviPage._heroNaviFilterPopup.GetFilterId();
				_heroPage._heroNaviPage.Deactivate();
            }
        }
	}

    /// <summary>
    /// Sets the flag before sending, so the UpdateHero reply redraws instead of playing effects.
    /// </summary>
    void RequestReset()
    {
        isReset = true;
        Pj1.RequestWww( "hero_reset", Protocol.HeroReset.MakeInput( _heroPage.GetHero()._id ), true );
    }

    /// <summary>
    /// Sends the hero's id, code and a stat string such as "str"; the reply arrives as an
    /// UpdateHero event.
    /// </summary>
    void RequestStatUp(string stat)
	{
        HeroData.Hero hero = _heroPage.GetHero();

		Pj1.RequestWww("hero_develop", Protocol.HeroDevelop.MakeInput(hero._id, hero._code, stat), true);
	}

    /// <summary>
    /// Shows remaining attempts as remaining/limit, so limit 10 with 3 used reads 7/10, then
    /// refreshes the reset button.
    /// </summary>
    void PotentialityView()
    {
        if( _heroPage == null ) return;
        if( _heroPage.GetHero() == null ) return;

        string sPotentiality = string.Format("{0}/{1}", ( _heroPage.GetHero()._potentialLimit - _heroPage.GetHero()._potentialDev ), _heroPage.GetHero()._potentialLimit);
        _statsUpPageGo.transform.Find("Right/Potentiality/Label_Count").GetComponent<UILabel>().text = sPotentiality;

        ShowResetButton();
    }
	
	/// <summary>
	/// Fills each cherry's level (bonus plus one), percentage and progress bar, then the stat
	/// labels, colored orange when the final value differs from the base. It updates _prevStat as
	/// it goes and calls HeroUp if any stat rose.
	/// </summary>
	void StatsView()
	{
		for (GameData.Cherry t = GameData.Cherry.Str; t <= GameData.Cherry.Vit; ++t)
		{
			string t_name = GameData.kCherryTypeStrDict[t];
			string sCherry = string.Format("Cherry_{0}", t_name);
			string s = string.Format("Lv {0}", _heroPage.GetHero().GetCherryBonusStatValue(t_name) + 1);

			_statsUpPageGo.transform.Find(string.Format("{0}/Label_Level", sCherry)).GetComponent<UILabel>().text = s;

			// Probability is a percentage, so 35 becomes a bar value of 0.35.
			float progress = _heroPage.GetHero()._cherryStatProb[t_name]/100.0f;
			_statsUpPageGo.transform.Find(string.Format("{0}/Label_Percentage", sCherry)).GetComponent<UILabel>().text = string.Format("{0}%", _heroPage.GetHero()._cherryStatProb[t_name]);
			_statsUpPageGo.transform.Find(string.Format("{0}/ProgressBar", sCherry)).GetComponent<UIProgressBar>().value = progress;
		}

		//Label_str Label_spd Label_spr Label_int Label_vit
		bool isSuccess = false;
		var heroData = _heroPage.GetHero();
		for(int i = 0 ; i < GameData.kStatStrArray.Length ; ++i)
		{
			string stat = GameData.kStatStrArray[i];
            int value = heroData.GetFinalStatValue(stat);
            if (_prevStat.ContainsKey(stat) && value > _prevStat[stat])
				isSuccess = true;
            
            _prevStat[stat] = value;

            bool isIncrease = false;
            switch ( stat )
            {
                case "str": isIncrease = heroData.GetBaseStat(ItemUtil.Atrb.힘) != value; break;
                case "spd": isIncrease = heroData.GetBaseStat(ItemUtil.Atrb.민) != value; break;
                case "spr": isIncrease = heroData.GetBaseStat(ItemUtil.Atrb.기) != value; break;
                case "int": isIncrease = heroData.GetBaseStat(ItemUtil.Atrb.지) != value; break;
                case "vit": isIncrease = heroData.GetBaseStat(ItemUtil.Atrb.체) != value; break;
                default:
                    Util.Assert( false );
                    break;
            }

            UILabel label = _statsUpPageGo.transform.Find(string.Format("Stats/Label_{0}", stat)).GetComponent<UILabel>();
			label.text = value.ToString();
            if (isIncrease)
            {
                label.color = new Color(1, 0.5176471f, 0.05098039f);
            }
            else
            {
                label.color = Color.white;
            }

		}

		if(isSuccess)
		{
			_heroPage.HeroUp();
			isSuccess = false;
		}
	}

	/// <summary>
	/// Turns one development result into a callback group named by the current counter. On success
	/// it plays an effect at the button, queues SuccessFx at 1.7 s and queues the popups through
	/// SetStatUp. On failure it plays the failure effect, queues a sound at 1.5 s and CompleteFx at
	/// 3.0 s. It then plays the group and advances the counter, giving each attempt its own group.
	/// </summary>
	void PlayFx(bool success)
	{
        // Stored for CompleteFx, which runs later from the callback group.
        isSuccess = success;

        #region success
        if( success )
        {
            var cherryGo = _selectGo;
            var fxKey = Pj1._fxMgr.PlayFx( "Effect/Fx_HeroBuildup_state_Success", cherryGo.transform.position, 3.0f );
            NGUITools.SetLayer( Pj1._fxMgr.GetFx( fxKey ), _statsUpPageGo.layer + 2 );
            
            var fxCallback01 = new FxCallBack();
            fxCallback01.startDelay = 1.7f;
            fxCallback01.EventCallBack = SuccessFx;
            Pj1._gameMgr.FxCallbackAdd( "StatsUp_" + _fxInstanceKey, fxCallback01 );

            SetStatUp();
        }
        #endregion
        #region fail
        else {
            FailFx();
            Pj1._gameMgr.FxCallbackAdd( "StatsUp_" + _fxInstanceKey, new FxCallBack( 1.5f, FailSound ) );
            Pj1._gameMgr.FxCallbackAdd( "StatsUp_" + _fxInstanceKey, new FxCallBack( 3.0f, CompleteFx ) );
        }
        #endregion

        Pj1._gameMgr.FxCallbackPlay( "StatsUp_" + _fxInstanceKey, null );

        ++_fxInstanceKey;
	}

    /// <summary>
    /// Runs 1.7 s into a success: plays an effect at the hero model, reports quest 202 and calls
    /// HeroUp.
    /// </summary>
    private void SuccessFx()
    {
        var fxKey = Pj1._fxMgr.PlayFx( "Effect/Fx_HeroBuildup_stateHeroSuccess", _heroPage._heroModelGo.transform.position, 1.0f );
        Pj1._dailyQuestMgr.SuccessQuest(202);
        _heroPage.HeroUp();
    }

	/// <summary>
	/// Queues a popup for each core attribute whose stored preview values differ, parsed with
	/// Convert.ToInt32, so "1200" to "1212" queues +12; Preview must have run for the same stat.
	/// The power popup uses the fresh total minus _preTotalPower, which then becomes the new
	/// baseline.
	/// </summary>
	void SetStatUp()
	{
        foreach( ItemUtil.Atrb atrb in new ItemUtil.Atrb[]{ItemUtil.Atrb.생명,ItemUtil.Atrb.공속,ItemUtil.Atrb.물공,ItemUtil.Atrb.마공,ItemUtil.Atrb.필공,ItemUtil.Atrb.물방,ItemUtil.Atrb.마방,ItemUtil.Atrb.필방})
        {
            if( finalStatDic[ 0 ][ atrb ] != finalStatDic[ 1 ][ atrb ] )
            {
                int preVal = Convert.ToInt32( finalStatDic[ 0 ][ atrb ] );
                int nextVal = Convert.ToInt32( finalStatDic[ 1 ][ atrb ] );
                _fxHeroFinalStats.Add( _statsUpPageGo.transform, atrb, nextVal - preVal );
            }
		}

        var totalPower = _heroPage.GetHero().GetTotalPower();
        if( totalPower != _preTotalPower )
        {
            _fxHeroFinalStats.Add( _statsUpPageGo.transform, TableData.GetStr( "db_text_ui", "total_power", "text" ), totalPower - _preTotalPower );
            _preTotalPower = totalPower;
        }

        var fxCallback = new FxCallBack();
        fxCallback.startDelay = 0.25f;
        fxCallback.EventCallBack = FxStatUp;
        // Uses the counter before PlayFx increments it, so popups at 0.25 s and CompleteFx at 1.5
        // s join the current attempt's group.
        Pj1._gameMgr.FxCallbackAdd( "StatsUp_" + _fxInstanceKey, fxCallback );

        Pj1._gameMgr.FxCallbackAdd( "StatsUp_" + _fxInstanceKey, new FxCallBack( 1.5f, CompleteFx ) );
    }

    private void FxStatUp()
	{
		_fxHeroFinalStats.Play();
	}

	/// <summary>
	/// The failure effect at the selected button lasts 4.5 s; its key is kept so Active or Deactive
	/// can destroy it early.
	/// </summary>
	void FailFx()
	{
        var fxKey = Pj1._fxMgr.PlayFx( "Effect/Fx_HeroBuildup_state_faile", _selectGo.transform.position, 4.5f );
        _failFxKey.Add(fxKey);
	}

    void FailSound()
    {
		Pj1._soundMgr.AddSound( "evm_disappointed", false );
    }

    /// <summary>
    /// Last step of an attempt, and it does nothing without a selection. Otherwise it plays the
    /// hero's disappointed line on failure and refreshes counts and probability. On success it also
    /// rebuilds the preview for the same stat and rechecks the lock.
    /// </summary>
    void CompleteFx()
    {
        if (_selectGo != null)
        {
            if (!isSuccess)
                Util.AddCharacterSound("mlv_disappointed", TableData.GetStr("db_hero", _heroPage._hero._code.ToString(), "character"));

            PotentialityView();
            ProbabilityView();

            if( isSuccess )
                Preview( GameData.kCherryTypeStrDict[_btnStatUpDic[_selectGo]] );

			if(isSuccess)
                ActiveLock();
        }
    }
}
