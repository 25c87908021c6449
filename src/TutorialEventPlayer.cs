/*
 * Plays one scripted tutorial scene at a time. Init loads a table keyed by scene number and
 * records which columns hold the command, actor id, text and numbered params; Play turns each row
 * of a scene into a TutorialCmd and queues it. DoNext keeps a single command active, deactivating
 * the old one and activating the next, and calls Clear when the queue is empty. Update ticks that
 * command, advances past finished ones, and reapplies recorded button states when the stage or
 * page changes. OnClick forwards filtered UI clicks to the active command.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TutorialEventPlayer
{
	public delegate void FeedBackFunc();
	/// <summary>
	/// Invoked last in Clear, both when a scene runs out of commands and when Clear is called
	/// directly; null means no callback.
	/// </summary>
	public FeedBackFunc _endFeedBackFunc;

	/// <summary>
	/// Stage type and page name seen by the previous unpaused Update; a difference from these
	/// triggers ProcessObjectActive so recorded button states reach newly shown screens.
	/// </summary>
	private BaseStage.Type _curStage = BaseStage.Type.Invalid;
	private string _curPage = string.Empty;
	
	private TableOverLabKey _table;
	/// <summary>
	/// Column positions resolved in Init from the table header; IndexOf yields -1 for an absent
	/// column. They are public so commands built with this player can read their row cells.
	/// </summary>
	public int _cmdIndexOf;
	public int _actorIdIndexOf;
	public int _textIndexOf;
	/// <summary>
	/// Positions of param1, param2 and so on in order, stopping at the first missing number.
	/// </summary>
	public List<int> _paramIndexOfs = new List<int>();
	/// <summary>
	/// Scene being played, used only in the start and end reports; reset to -1 by Clear.
	/// </summary>
	private int _sceneNo = -1;
	
	/// <summary>
	/// Commands built by Play, in the order their rows are stored.
	/// </summary>
	private Queue _cmdQueue;
	/// <summary>
	/// Holds at most one command: DoNext empties it before adding the next one, and IsEnd treats an
	/// empty list as finished.
	/// </summary>
	private ArrayList _curCmdObjList = new ArrayList(); // == List<TutorialCmd>();
	
	TutorialBubbleMgr	_tutorialBubbbleMgr;
	GameObject			_tutorialBgBtn;
	public GameObject	_tutorialBlackBg;

	/// <summary>
	/// Last object resolved per type key, so later calls can still reach an object after
	/// GameObject.Find stops returning it because it is inactive.
	/// </summary>
	Dictionary<string, BtnEvent> _findObjectList = new Dictionary<string, BtnEvent>();
	private class BtnEvent
	{
		public GameObject _object;
		public bool		_activeAnimation;
		public Vector2	_position = Vector2.zero;
		
		public BtnEvent()
		{}
	}

	/// <summary>
	/// Last requested visibility and position per type key, replayed by ProcessObjectActive on
	/// every stage or page change; a later request for a key replaces the earlier one.
	/// </summary>
	Dictionary<string, UpdateBtnEvent> _updateActiveObject = new Dictionary<string, UpdateBtnEvent>();
	private class UpdateBtnEvent
	{
		public bool		_on;
		public bool		_activeAnimation;
		public Vector2	_position = Vector2.zero;
		
		public UpdateBtnEvent()
		{}
	}

	public TutorialBubbleMgr GetBubbleMgr()
	{
		return _tutorialBubbbleMgr;
	}
	
	public ArrayList GetCurCmdList()
	{
		return _curCmdObjList;
	}
	
	public GameObject GetBgTtn()
	{
		return _tutorialBgBtn;
	}
	
	/// <summary>
	/// True before Play, after Clear, and once DoNext finds the queue empty.
	/// </summary>
	public bool IsEnd()
	{
		if(_curCmdObjList.Count == 0)
			return true;

		return false;
	}

	/// <summary>
	/// Must run before Play or Update: it hides the background button and black backdrop, shows the
	/// speech bubble, creates the queue and loads the table. Each listed child path must exist,
	/// since .gameObject is read on the FindChild result.
	/// </summary>
	public void Init(GameObject tutorialGo)
	{
		_tutorialBubbbleMgr = new TutorialBubbleMgr();
		
		_tutorialBgBtn = tutorialGo.transform.FindChild("Anchor/Tutorial_Bg").gameObject;
		_tutorialBgBtn.SetActive(false);

		_tutorialBlackBg = tutorialGo.transform.FindChild("Anchor/Sprite_black").gameObject;
		_tutorialBlackBg.SetActive(false);

		GameObject bubble = tutorialGo.transform.FindChild("Anchor/Speech").gameObject;

		bubble.SetActive(true);
		
		_tutorialBubbbleMgr.Init(
			bubble.transform.FindChild("Dialogue"),
			bubble.transform.FindChild("ThessiaRight"),
			bubble.transform.FindChild("ThessiaLeft"),
			bubble.transform.FindChild("AttachRight"),
			bubble.transform.FindChild("AttachLeft") ,
			this);
		
		_cmdQueue = new Queue();

		_table = new TableOverLabKey();
		string dbPath = TableData.GetLangaugeDbPath("db_tutorial");
		BinaryDBParser.BinaryOverLabKeyDBParser("db_tutorial", dbPath, _table);
		
		_cmdIndexOf = _table._colNames.IndexOf("cmd");
		_actorIdIndexOf = _table._colNames.IndexOf("actor_id");
		_textIndexOf = _table._colNames.IndexOf("text");
		
		// With param1 to param3 present, three indexes are added and the loop stops at i = 4; a
		// gap ends the scan, so param5 is ignored if param4 is missing.
		for(int i=1; ; i++)
		{
			int index = _table._colNames.IndexOf("param" + i.ToString());
			
			if(index >= 0)
				_paramIndexOfs.Add(index);
			else
				break;
		}

		// Routes UI button clicks to OnClick; Uninit unregisters with the same key.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this,  new GameMgr.UiBtnOnClickHandler(this.OnClick));
	}
	
	/// <summary>
	/// Tears down without the end report or callback that Clear performs, and also drops recorded
	/// button states and the table, so Init must run again before another Play.
	/// </summary>
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

		_table.Clear();
		_table = null;
		
		for(int i=0;  i<_curCmdObjList.Count; i++)
		{
			TutorialCmd cmd = (TutorialCmd)_curCmdObjList[i];
			cmd.Deactivate();
		}
		_curCmdObjList.Clear();
		
		_cmdQueue.Clear();

        _updateActiveObject.Clear();

        _findObjectList.Clear();
		
		_tutorialBgBtn.SetActive(false);
	}
	
	/// <summary>
	/// Ends the scene: reports it, hides the quit control, finishes the speech, deactivates and
	/// drops active and queued commands, and hides the background button. The end callback runs
	/// last, so it sees an idle player. Recorded button states in _updateActiveObject survive this
	/// call.
	/// </summary>
	public void Clear()
	{
		String report = string.Format("Tutorial End sceneNo:{0}", this._sceneNo);
		Protocol.ClientStepReport.ReportClientStep(report, 0);
		this._sceneNo = -1;

		Pj1._tutorialMgr.GetTutorialUi().SetQuitVisible(false);
		
		_tutorialBubbbleMgr.FinishSpeech();
		
		for(int i=0;  i<_curCmdObjList.Count; i++)
		{
			TutorialCmd cmd = (TutorialCmd)_curCmdObjList[i];
			cmd.Deactivate();
		}
		_curCmdObjList.Clear();
		
		_cmdQueue.Clear();
		
		_tutorialBgBtn.SetActive(false);
		
		if(_endFeedBackFunc != null)
			_endFeedBackFunc();
	}
	
	public void Play(int sceneNo)
	{
		// Ignored while a scene is active, so two scenes never interleave.
		if(_curCmdObjList.Count > 0)
		{
			return;
		}

		this._sceneNo = sceneNo;

		String report = String.Format("Tutorial Start sceneNo:{0}", sceneNo);
		Protocol.ClientStepReport.ReportClientStep (report, 0);

		Pj1._tutorialMgr.GetTutorialUi().SetQuitVisible(true);

		_tutorialBgBtn.SetActive(true);
		
		// Rows are keyed by the scene number as text, e.g. scene 3 reads key "3"; commands are
		// queued in stored row order.
		List<List<string>> rowList = _table._rows[sceneNo.ToString()];
		
		for(int i=0;i<rowList.Count;i++)
		{
			List<string> row= rowList[i];
		
			string tutorialType = row[_cmdIndexOf];
			
			TutorialCmd cmdSequence = null;
			
			// Several cmd values share one command class. End-tip rows are skipped without a
			// command, and unknown values assert and are skipped too, since cmdSequence stays
			// null.
			switch(tutorialType)
			{
			case "tutorial_speech":
				cmdSequence = new TutorialCmdSpeech(row, this);
				break;
				
			case "tutorial_thessia_appear":
				cmdSequence = new TutorialCmdThessiaAppear(row, this);
				break;
				
			case "tutorial_thessia_disappear":
				cmdSequence = new TutorialCmdThessiaDisappear(row, this);
				break;
				
			case "tutorial_attach_appear":
				cmdSequence = new TutorialCmdAttachAppear(row, this);
				break;
				
			case "tutorial_attach_disappear":
				cmdSequence = new TutorialCmdAttachDisappear(row, this);
				break;
				
			case "tutorial_end_tip":
			case "tutorial_end_tip_button":
				continue;
				
			case "tutorial_daily_quest_enable":
			case "tutorial_daily_quest_disable":
				cmdSequence = new TutorialCmdDailyQuest(row, this);
				break;
				
			case "tutorial_button_emphasis":
				cmdSequence = new TutorialCmdButtonEmphasis(row, this);
				break;
                
            case "tutorial_button_emphasis_reservation":
                cmdSequence = new TutorialCmdButtonEmphasisReservation(row, this);
                break;
				
			case "tutorial_button_complusion":
				cmdSequence = new TutorialCmdButtonComplusion(row, this);
				break;
				
			case "tutorial_battle_auto":
            case "tutorial_battle_auto_disable":
                cmdSequence = new TutorialCmdBattleAuto(row, this);
                break;

            case "tutorial_battle_pause":
                cmdSequence = new TutorialCmdBattlePause(row, this);
                break;

            case "tutorial_battle_play":
                cmdSequence = new TutorialCmdBattlePlay(row, this);
                break;

            case "tutorial_button_enable":
            case "tutorial_button_disable":
                cmdSequence = new TutorialCmdButtonControl(row, this);
                break;

            case "tutorial_button_move":
                cmdSequence = new TutorialCmdButtonMove(row, this);
                break;
            case "tutorial_scroll_move":
                cmdSequence = new TutorialCmdScrollMove(row, this);
                break;

			case "tutorial_change_event_scene":
				cmdSequence = new TutorialCmdChangeEventScene(row, this);
				break;
				
			case "tutorial_client_step_save":
				cmdSequence = new TutorialCmdClientStepSave(row, this);
				break;

			case "tutorial_wait_next_command":
				cmdSequence = new TutorialCmdWaitNextCommand(row, this);
				break;
				
			case "tutorial_heropage_select_code":
				cmdSequence = new TutorialCmdHeroPageSelectCode(row, this);
				break;
			
			default:
				Util.Assert(false, "cmd Error : " + tutorialType);
				break;
			}
			
			if(cmdSequence != null)
				_cmdQueue.Enqueue(cmdSequence);
		}
		
		Util.Assert(_curCmdObjList.Count == 0, string.Empty);
			// Activates the first command, or goes straight to Clear when the scene produced no
			// commands, then runs Update at once so the command ticks in the same frame.
			DoNext();
		
			Update();
		
	}
	
	public void Update()
	{
		// Returns early while paused or with no stage, leaving _curStage and _curPage unchanged so
		// a transition is still noticed later.
		if(Pj1._tutorialMgr.IsPause())
			return;
		
		if( Pj1._gameMgr._stageMgr == null ) return;
		if ( Pj1._gameMgr._stageMgr._curStage == null ) return;
		
		BaseStage.Type stageType = Pj1._gameMgr._stageMgr._curStage.GetStageType();
		string pageName = string.Empty;


		// With no current page the name stays empty, which still counts as a page for change
		// detection.
		if(Pj1._gameMgr._stageMgr._curStage._curPage != null)
			pageName = Pj1._gameMgr._stageMgr._curStage._curPage.GetPageName();
		
		
		// Commands tick before completion is checked, so one that finishes during this tick
		// advances in the same frame.
		for(int i=0;  i<_curCmdObjList.Count; i++)
		{
			TutorialCmd cmd = (TutorialCmd)_curCmdObjList[i];
			cmd.Update();
		}

        // Loops because the newly activated command may already report IsEnd; each pass consumes
        // one queued command, and when the queue drains Clear empties the list and ends the loop.
        while (_curCmdObjList.Count > 0 && (_curCmdObjList[0] as TutorialCmd).IsEnd())
        {
            DoNext();
        }
		
		// Runs only on a stage or page transition, so buttons created by the new screen get the
		// recorded visibility and position.
		if(stageType != _curStage || pageName != _curPage)
			ProcessObjectActive();

		_curStage = stageType;
		_curPage = pageName;
	}

    /// <summary>
    /// For each recorded state the object is looked up again. If found, visibility and any non-zero
    /// position are applied and the cache entry is rebuilt to point at it; if not, the cached
    /// object is used, which covers objects Find cannot see because they are inactive.
    /// </summary>
    public void ProcessObjectActive()
    {
        if (_updateActiveObject.Count > 0)
        {
            string name = string.Empty;
            Dictionary<string, UpdateBtnEvent>.Enumerator ei = _updateActiveObject.GetEnumerator();
            while (ei.MoveNext())
            {
                GameObject _object = FindObjectType(ei.Current.Key, out name);

                if (_object != null)
                {
                    _object.SetActive(ei.Current.Value._on);

                    if (ei.Current.Value._position != Vector2.zero)
                        _object.transform.localPosition = ei.Current.Value._position;

                    //botton event
                    if (_findObjectList.ContainsKey(ei.Current.Key) == true)
                        _findObjectList.Remove(ei.Current.Key);

                    BtnEvent bEvent = new BtnEvent();
                    bEvent._object = _object;
                    bEvent._position = ei.Current.Value._position;
                    _findObjectList.Add(ei.Current.Key, bEvent);
                }
                else if (_findObjectList.ContainsKey(ei.Current.Key) == true)
                {
                    if (_findObjectList[ei.Current.Key] != null)
                    {
                        if (_findObjectList[ei.Current.Key]._object != null)
                        {
                            _findObjectList[ei.Current.Key]._object.SetActive(ei.Current.Value._on);

                            if (ei.Current.Value._position != Vector2.zero)
                                _findObjectList[ei.Current.Key]._object.transform.localPosition = ei.Current.Value._position;
                        }
                    }
                    else
                        _findObjectList.Remove(ei.Current.Key);
                }
            }
        }
    }
	
	/// <summary>
	/// Deactivates the current command before activating the next; with nothing left to dequeue,
	/// Clear ends the scene.
	/// </summary>
	private void DoNext()
	{
		foreach(TutorialCmd cmd in _curCmdObjList)
		{
			cmd.Deactivate();
		}
		_curCmdObjList.Clear();
		
		if(_cmdQueue.Count > 0)
		{
			Util.Assert (_curCmdObjList.Count == 0, string.Empty);
			
			TutorialCmd cmd = _cmdQueue.Dequeue() as TutorialCmd;
			
			cmd.Activate();
			_curCmdObjList.Add(cmd);
		}
		else
		{
			Clear();
		}
	}
	
	/// <summary>
	/// Clicks are dropped while paused, for the five listed button names and while the exit popup
	/// is active; otherwise each active command receives the clicked object's name through OnTouch.
	/// </summary>
	public void OnClick(GameObject uiObj) 
	{
		if(Pj1._tutorialMgr == null)
			return;
		
		if(Pj1._tutorialMgr.IsPause())
			return;
		
		if(uiObj.name == "Bn_TuMsgBox_BlackBg"
			|| uiObj.name == "Bn_TuAppQuit"
			|| uiObj.name == "Bn_TuMsgBox_Close"
			|| uiObj.name == "Bn_TuMsgBox_01"
			|| uiObj.name == "Bn_TuMsgBox_02")
			return;
		
		if(Pj1._tutorialMgr.GetTutorialUi().IsActiveExitPopup() == true)
		{
			return;
		}

		for(int i=0;  i<_curCmdObjList.Count; i++)
		{
			TutorialCmd cmd = (TutorialCmd)_curCmdObjList[i];
			cmd.OnTouch(uiObj.name);
		}
	}
	
	/// <summary>
	/// Applies visibility, a position (Vector2.zero keeps the current one) and optionally an
	/// animation, then records a cache entry and an UpdateBtnEvent so ProcessObjectActive can
	/// reapply the same state after the next stage or page change.
	/// </summary>
	public void ObjectActive(string type, bool active, Vector2 position, bool activeAnimation = false)
	{
        string name;
        
        GameObject _object = Pj1._tutorialMgr.GetTutorialEventPlayer().FindObjectType(type, out name);

        if (_object != null)
        {
            _object.SetActive(active);

            if (position != Vector2.zero)
                _object.transform.localPosition = position;

            if (activeAnimation == true)
            {
                // The Animator is taken from the object first, then from its children; it is
                // enabled because a disabled Animator does not advance.
                Animator anim = _object.GetComponent<Animator>();

                if (anim == null)
                    anim = _object.GetComponentInChildren<Animator>();

                if (anim != null)
                {
                    anim.enabled = true;
                    anim.Play("Camp_Icon");
                }
            }

            if (_findObjectList.ContainsKey(type) == true)
                _findObjectList.Remove(type);

            BtnEvent bEvent = new BtnEvent();
            bEvent._object = _object;
            bEvent._position = position;
            bEvent._activeAnimation = activeAnimation;
            _findObjectList.Add(type, bEvent);

        }
        else if (_findObjectList.ContainsKey(type) == true && _findObjectList[type] != null)
        {
            if (_findObjectList[type]._object != null)
            {
                _findObjectList[type]._object.SetActive(active);

                if (position != Vector2.zero)
                    _findObjectList[type]._object.transform.localPosition = position;

                if (activeAnimation == true)
                {
                    Animator anim = _findObjectList[type]._object.GetComponent<Animator>();

                    if (anim == null)
                        anim = _findObjectList[type]._object.GetComponentInChildren<Animator>();

                    if (anim != null)
                    {
                        anim.enabled = true;
                        anim.Play("Camp_Icon");
                    }
                }
            }
        }

        // Recorded even when no object was found, so the state applies once the object appears
        // after a page change.
        if (_updateActiveObject.ContainsKey(type) == true)
            _updateActiveObject.Remove(type);

        UpdateBtnEvent updateBtnEvent = new UpdateBtnEvent();
        updateBtnEvent._on = active;
        updateBtnEvent._position = position;
        updateBtnEvent._activeAnimation = activeAnimation;
        _updateActiveObject.Add(type, updateBtnEvent);
	}
	
	/// <summary>
	/// Returns the object for type, falling back to the cache, and sets name to the name of its
	/// UIButtonMessage, checked on the object then its children; otherwise name is whatever
	/// FindObjectType set.
	/// </summary>
	public GameObject GetObjectType(string type, out string name)
	{
		name = string.Empty;

		GameObject _object = Pj1._tutorialMgr.GetTutorialEventPlayer().FindObjectType(type, out name);
        
        if (_object == null && _findObjectList.ContainsKey(type) == true)
            _object = _findObjectList[type]._object;

        if (_object != null)
	    {
            UIButtonMessage button = _object.GetComponent<UIButtonMessage>();
            
            if (button == null)
                button = _object.GetComponentInChildren<UIButtonMessage>();

            if(button != null)
                name = button.name;
        }

        return _object;
	}

    /// <summary>
    /// Maps a tutorial type key to a scene object. Fixed keys call GameObject.Find on a name or
    /// path and return that string as name; Find only returns active objects, so null is expected
    /// while a screen is hidden. Prefixed keys reach default and search list containers.
    /// </summary>
    GameObject FindObjectType(string type, out string name)
    {

		GameObject _object = null;
		
		name = string.Empty;
		
		switch(type)
		{
		case "battle_auto":
			name = "Bn_BtPlay_Auto";
			_object = GameObject.Find( name );
			break;
			
		case "node_1_2":
			name = "Bn_Ch_2/Bn_Ch_2";
			_object = GameObject.Find( name ) ;
			break;
			
		case "chapter_access":
			name = "Bn_EnterChapter";
			_object = GameObject.Find( name ) ;
			break;
			
		case "chapter_start":
			name = "Bn_Start";
			_object = GameObject.Find( name ) ;
			break;
			
		case "back":
			name = "Bn_Close";
			_object = GameObject.Find( name ) ;
			break;
			
		case "ok":
			name = "Bn_Ok";
			_object = GameObject.Find( name ) ;
			break;
			
		case "ok2":
			name = "Bn_OK";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_hero":
			name = "Bn_Hero";
			_object = GameObject.Find( name ) ;
			break;
		
		case "camp_picture":
			name = "Bn_Picture";
			_object = GameObject.Find( name ) ;
			break;

        case "camp_book":
            name = "Bn_Heropic";
            _object = GameObject.Find(name);
            break;

		case "camp_stock":
			name = "Bn_Stock";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_deploy":
			name = "Bn_Deploy";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_quest":
			name = "Bn_Quest";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_friend":
			name = "Bn_Friend";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_pvp":
			name = "Bn_Pvp";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_world":
			name = "Bn_World";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_camptoshow":
			name = "Bn_CampShopView";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_pictureshop":
			name = "Bn_ShopHeropic";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_blacksmithshop":
			name = "Bn_ShopBlacksmith";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_cashshop":
			name = "Bn_ShopItem";
			_object = GameObject.Find( name ) ;
			break;
			
		case "camp_gambleshop":
			name = "Bn_ShopGamble";
			_object = GameObject.Find( name ) ;
			break;
			
		case "shop_freepicture":
			name = "Bn_Get_FreePic";
			_object = GameObject.Find( name ) ;
			break;
			
		case "heropage_grade":
			name = "Bn_GradeUp";
			_object = GameObject.Find( name ) ;
			break;
			
		case "heropage_stats":
			name = "Bn_StatsUp";
			_object = GameObject.Find( name ) ;
			break;
			
		case "heropage_level":
			name = "Bn_LevelUp";
			_object = GameObject.Find( name ) ;
			break;

		case "heropage_grade2":
			name = "Bn_GradeUp2";
			_object = GameObject.Find( name ) ;
			break;
			
		case "heropage_stats2":
			name = "Bn_StatsUp2";
			_object = GameObject.Find( name ) ;
			break;
			
		case "heropage_level2":
			name = "Bn_LevelUp2";
			_object = GameObject.Find( name ) ;
			break;
			
		case "item_extract":
			name = "Bn_Extract_Off";
			_object = GameObject.Find( name ) ;
			break;

		case "polish_btn":
			name = "Bn_Polish_Off";
			_object = GameObject.Find( name ) ;
			break;

		case "polish_ok":
			name = "Bn_Polish_Ok";
			_object = GameObject.Find( name ) ;
			break;

		case "pop_extract":
			name = "Bn_B1";
			_object = GameObject.Find( name ) ;
			break;

		case "main_extract":
			name = "Bn_Extract";
			_object = GameObject.Find( name ) ;
			break;
			
		case "daily_dungeon":
			name = "Ep_5";
			_object = GameObject.Find( name ) ;
			break;
			
		case "expedition_dungeon":
			name = "Ep_6";
			_object = GameObject.Find( name ) ;
			break; 
			
		case "daily_dungeon_btn":
			name = "Ep_5/Bn_Ep";
			_object = GameObject.Find( name );
			break;
			
		case "expedition_dungeon_btn":
			name = "Ep_6/Bn_Ep";
			_object = GameObject.Find( name );
			break;

        case "herolist_first":
            name = "Cell_000";
            _object = GameObject.Find(name);
            break;
			
		case "herolist_info":
			name = "Bn_Info";
			_object = GameObject.Find( name );
			break;
			
		case "hero_skill1":
			name = "Bn_Skill_1";
			_object = GameObject.Find( name );
			break;
			
		case "hero_skill2":
			name = "Bn_Skill_2";
			_object = GameObject.Find( name );
			break;
			
		case "equip_item":
			name = "Bn_B3";
			_object = GameObject.Find( name );
			break;
			
		case "hero_call":
			name = "Bn_Call";
			_object = GameObject.Find( name ) ;
			break;	
			
		case "deploy_unitedit":
			name = "Bn_Unit_Edit";
			_object = GameObject.Find( name ) ;
			break;
			
		case "deploy_unitsave":
			name = "Bn_Unit_Save";
			_object = GameObject.Find( name ) ;
			break;	

		case "grade_picture0":
			name = "Picture_0";
			_object = GameObject.Find( name ) ;
			break;
			
		case "grade_picture1":
			name = "Picture_1";
			_object = GameObject.Find( name ) ;
			break;
			
		case "grade_picture2":
			name = "Picture_2";
			_object = GameObject.Find( name ) ;
			break;
			
		case "grade_close":
            name = "Bn_Scroll_Close";
			_object = GameObject.Find( name ) ;
			break;
			
		case "grade_up":
            name = "Bn_Grade_Up";
			_object = GameObject.Find( name ) ;
			break;

		case "cherry_str":
			name = "Cherry_str/Bn_Up";
			_object = GameObject.Find( name );
			break;
			
		case "stats_up":
			name = "Bn_UseCherry";
			_object = GameObject.Find( name ) ;
			break;
			
		case "level_up":
			name = "Bn_UseExp";
			_object = GameObject.Find( name ) ;
			break;
			
		case "pop_sec_btn":
			name = "Bn_MsgBox_02";
			_object = GameObject.Find( name ) ;
			break;
			
		case "pop_fir_btn":
			name = "Bn_MsgBox_01";
			_object = GameObject.Find( name ) ;
			break;
			
		case "deploy_heroedit":
			// Returns the first UIButtonMessage object under the slot, with its own name.
			GameObject temp = GameObject.Find("EditView/Hero_0_1");

			_object = temp.GetComponentInChildren<UIButtonMessage>().gameObject;
			name = _object.name;
			break;
        case "polishing_btn":
            name = "Bn_Polishing";
            _object = GameObject.Find(name);
            break;

        case "episode_prize_btn_goods":
            name = "Popup_Goods/button/Bn_Ok";
            _object = GameObject.Find(name);
            break;
        case "episode_prize_btn_item":
            name = "Popup_Item/button/Bn_Ok";
            _object = GameObject.Find(name);
            break;
        case "episode_prize_btn_heropic":
            name = "Popup_HeroPic/button/Bn_Ok";
            _object = GameObject.Find(name);
            break;
        case "episode_prize_btn_shoppic":
            name = "Popup_ShopPic/button/Bn_Ok";
            _object = GameObject.Find(name);
            break;

        default :
			// herolist_2 returns the grid's third child and its name; Convert.ToInt32 throws on a
			// non-numeric suffix, and an index at or beyond childCount leaves the result null.
			if(type.StartsWith("herolist_"))
			{
				//herolist_0
				string targetIndexStr = type.Substring("herolist_".Length);
				int targetIndex = Convert.ToInt32(targetIndexStr);
				
				GameObject grid = GameObject.Find("Anchor/Scroll_View/scroll_view_item_parent/UIGrid");
				
				if (grid != null)
				{
					for(int i=0; i<grid.transform.childCount; ++i)
					{
						if(i == targetIndex)
						{
							_object = grid.transform.GetChild(i).gameObject;
							name = grid.transform.GetChild(i).name;
							break;
						}
					}
				}
			}
			else if(type.StartsWith("hero_item_slot"))
			{
				// Every type with this prefix returns the same armor slot, and name stays empty.
				_object = GameObject.Find( "Hero_EquipItem/ItemSlot_armor" ) ;
			}
			else if(type.StartsWith("equip_item_"))
			{
				// equip_item_3 looks up Item_3 under the first item slot path and returns Item_3
				// as name; the exact key equip_item is matched earlier by its own case.
				string indexStr = type.Substring("equip_item_".Length);
				
				name = "Item_" + indexStr;
				_object = GameObject.Find( "Hero_Inven/ItemView/scroll_view_item_parent/ItemSlot_0/" + name);
			}
			else if(type.StartsWith("deploy_herolist_"))
			{
				//deploy_herolist_0
				
				string targetIndexStr = type.Substring("deploy_herolist_".Length);

				// Picks the first hero row whose Deploy child is inactive; each row must have a
				// Deploy child, as the Find result is used without a check.
				GameObject grid = GameObject.Find("hero_navi/hero_list/scroll_view/scroll_view_item_parent");

				if (grid != null)
				{
					for(int i=0; i<grid.transform.childCount; ++i)
					{
						Transform deploy = grid.transform.GetChild(i).Find("Deploy");
						
						if(!deploy.gameObject.activeSelf)
						{
							_object = grid.transform.GetChild(i).gameObject;
							name = grid.transform.GetChild(i).name;
							break;
						}
					}
				}
			}
            else if (type.StartsWith("grade_picture_list"))
            {
                // Matches by name suffix: grade_picture_list12 picks the first child whose name
                // ends with 12, and a suffix of 2 would also match a name ending in 12.
                string targetStr = type.Substring("grade_picture_list".Length);

                GameObject grid = GameObject.Find("PopupHorizontalScroll/Scroll/ScrollView/scroll_view_item_parent");

                if (grid != null)
                {
                    for (int i = 0; i < grid.transform.childCount; ++i)
                    {
                        if (grid.transform.GetChild(i).name.EndsWith(targetStr))
                        {
                            _object = grid.transform.GetChild(i).gameObject;
                            name = grid.transform.GetChild(i).name;
                            break;
                        }
                    }
                }
            }
            else if (type.StartsWith("extract_item_list"))
            {
                // Same first-suffix match as above, over the item list container.
                string targetStr = type.Substring("extract_item_list".Length);

                GameObject grid = GameObject.Find("ItemListView/ScrollView/scroll_view_item_parent");

                if (grid != null)
                {
                    for (int i = 0; i < grid.transform.childCount; ++i)
                    {
                        if (grid.transform.GetChild(i).name.EndsWith(targetStr))
                        {
                            _object = grid.transform.GetChild(i).gameObject;
                            name = grid.transform.GetChild(i).name;
                            break;
                        }
                    }
                }
            }
			break;
		}
		
		// Null when nothing matched; callers then fall back to _findObjectList.
		return _object;
    }
}
