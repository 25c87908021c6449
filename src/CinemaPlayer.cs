/*
 * Plays story scenes from the db_story table as a queue of command objects. Init builds the story
 * page and loads the table once. Play turns the rows for "mapId_sceneNo" into commands, queued
 * between optional opening and closing bar commands and followed by a command that removes all
 * heroes. DoNext starts the next command along with directly following ones sharing its non-empty
 * group id, and Update ticks that group and advances while its first command has ended. Skipping
 * and a recorded scenario choice both filter the queue inside DoNext, and Clear stops playback and
 * restores the dungeon state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CinemaPlayer{
	public const string kUserId = "[User]";
	public const string kLeaderId = "[Leader]";
	public const float kSpeechAutoPassTime = 2.0f;
	
	public GameObject _storyGo;
	public GameObject _blackOutGo;
	public GameObject _skipGo;
	public GameObject _playGo;
	public GameObject _pauseGo;
	
	private TableMultiOverLabKey _table;
	/// <summary>
	/// Column positions are resolved once in Init; List.IndexOf yields -1 for a column the table
	/// lacks.
	/// </summary>
	public int _cmdIndexOf;
	public int _groupIndexOf;
	public int _actorIdIndexOf;
	public int _textIndexOf;
	/// <summary>
	/// Positions of param1, param2 and so on, in order.
	/// </summary>
	public List<int> _paramIndexOfs = new List<int>();
	
	private Queue _cmdQueue;
	/// <summary>
	/// Commands currently running as one group; an empty list means the cinema has ended (see
	/// IsEnd).
	/// </summary>
	public ArrayList _curCmdObjList = new ArrayList();
	public CnBubbleMgr _bubbleMgr;
	public Vector3 _preMarkerPosition = Vector3.zero;
	public float _preCameraMoveDuration;
	
	/// <summary>
	/// A value of -1 means no scenario choice; any other value makes DoNext keep only the matching
	/// scenario_case block.
	/// </summary>
	public int _selectScenarioIndex = -1;
	
	/// <summary>
	/// True while DoNext is inside the chosen scenario_case block.
	/// </summary>
	private bool _activateScenarioSelect;

	/// <summary>
	/// Set by the skip button, and cleared by a choice popup reached while skipping or by Clear.
	/// </summary>
	private bool _bSkip;
	
	public string _leaderHeroCode = string.Empty;
	public string _leaderHeroName = string.Empty;
	public int _leaderClothesIndex = 0;
	/// <summary>
	/// Set when a scene opens with story_position; Clear then fades in and resets it.
	/// </summary>
	private bool _startPositionFlag = false;

    private int _sceneNo = -1;
    
    private bool _isPause;
    
    public bool IsPause(){
        return _isPause;
    }
    
    public void SetPause( bool flag ){
        _isPause = flag;
    }

    public void Init () {
        _storyGo = Util.AddUiPage( 25, "UiPage/UI_Story", true, true, true, true);
        
		_storyGo.transform.FindChild("Anchor/Story_Bg").gameObject.SetActive(false);

		_blackOutGo = _storyGo.transform.FindChild("Anchor/black_out").gameObject;
		_blackOutGo.SetActive(false);

		_skipGo = _storyGo.transform.FindChild("Anchor/Bn_StorySkip").gameObject;
		_skipGo.SetActive(false);
		
		_playGo = _storyGo.transform.FindChild("Anchor/Bn_StoryPLAY").gameObject;
		_playGo.SetActive(false);
		
		_pauseGo = _storyGo.transform.FindChild("Anchor/Bn_StoryPause").gameObject;
		_pauseGo.SetActive(false);

		_storyGo.SetActive(true);

		_bubbleMgr = new CnBubbleMgr();
		_bubbleMgr.Init(this);
		
		_table = new TableMultiOverLabKey();
		string cinemaDbPath = TableData.GetLangaugeDbPath("db_story");
		BinaryDBParser.BinaryMultiOverLabKeyDBParser("db_story",cinemaDbPath, _table);
		_groupIndexOf = _table._colNames.IndexOf("group");
		_cmdIndexOf = _table._colNames.IndexOf("cmd");
		_actorIdIndexOf = _table._colNames.IndexOf("actor_id");
		_textIndexOf = _table._colNames.IndexOf("text");
		// Columns are probed as param1, param2 and so on until the first missing name, so only a
		// contiguous run counts. With param1, param2 and param4, two positions are stored.
		for(int i=1;;i++){
            int paramIndexOf = _table._colNames.IndexOf("param"+i.ToString());
			if( paramIndexOf >= 0 ){
		    	_paramIndexOfs.Add(paramIndexOf);
			}else{
		    	break;
			}
		}
		
		_cmdQueue = new Queue();

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this,OnClick);
	}
	
	public void Uninit(){
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

		_table.Clear();
		_table = null;
		
		_cmdQueue.Clear();
		_cmdQueue = null;
		
		_curCmdObjList.Clear();

		_bubbleMgr.Uninit();
		_bubbleMgr = null;
		
		GameObject.Destroy(_storyGo);
		_storyGo = null;
	}
	
	public bool IsEnd(){
		if( _curCmdObjList.Count==0 ){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The running list must be empty, which is asserted, and the scene key must have at least one
	/// row because row 0 is read directly.
	/// </summary>
	public void Play(int mapId,int sceneNo,bool barAction = true,bool barCloseAction=true){
		Protocol.ClientStepReport.ReportClientStep(string.Format("CinemaPlayer Start MapId:{0}",mapId),sceneNo);
		
		Util.RestorePlayTimeScale();
		// The marker position and camera move duration saved here are written back by Clear.
		if( Pj1._dungeon!=null ){
			_preMarkerPosition = Pj1._dungeon._userMarkerData._marker.transform.position;
		    if( Pj1._dungeon._dungeonUi!=null ){
                _preCameraMoveDuration = Pj1._dungeon._dungeonUi._cpDungeonPlayData._cameraMoveDuration;
            }
		}
		
		// The leader's hero code is divided by 100 with integer division, so 10203 gives 102. When
		// no team matches the dungeon team id, or the result is 0, code 1 is used.
		_leaderHeroCode = null;
		uint heroCode = 0;
		foreach(TeamData.Team team in GameData._teamData._teamList){
			if( team._id == GameData._dungeonData._teamId ){
				Util.Assert( team._leaderHeroId!=0, string.Empty );
				HeroData.Hero heroData = GameData._heroData.GetHeroData(team._leaderHeroId);
				heroCode = heroData._code/100;
				_leaderHeroCode = heroCode.ToString();
				_leaderClothesIndex = heroData._clothesIndex;
				break;
			}
		}
		if( heroCode == 0 ){
			heroCode = 1;
			_leaderHeroCode = heroCode.ToString();
		}
		
		_leaderHeroName = TableData.GetStr( "db_hero", Util.ConvertPersonCodeToCode(System.Convert.ToInt32(_leaderHeroCode)).ToString(), "name" );
        
        _sceneNo = sceneNo;
        
		_storyGo.transform.Find("Anchor/Story_Bg").gameObject.SetActive(true);
		_skipGo.SetActive(true);
		_pauseGo.SetActive(true);
		_playGo.SetActive(false);

        // Outside battle, the node objects and the dungeon page UI are hidden; Clear shows them
        // again under the same check.
        if( Pj1._dungeon!=null 
            && Pj1._dungeon.IsInBattle()==false ){
            foreach( DgNode node in Pj1._dungeon._nodeTable.Values ){
                node.SetNodeTypeObjVisibleForCinemaPlay(false);       
            }
            Pj1._dungeon._dungeonUi._pageUi.SetActive(false);
        }

		bool apperBattle = false;
		// Rows are keyed as mapId_sceneNo, so map 3 scene 2 reads "3_2".
		string key = string.Format("{0}_{1}",mapId,sceneNo);
		List<List<string>> sceneTable = _table._rows[key];
		int cmdIdx = 0;
		List<string> firstRow = sceneTable[0];
            // A leading story_position or marker_hide is queued ahead of the opening bar command
            // and skipped by the loop below, so it runs before that command. Both checks test the
            // same cell, so at most one matches.
            if(firstRow[_cmdIndexOf] == "story_position"){
                cmdIdx = 1;
                _startPositionFlag = true;
                _cmdQueue.Enqueue(new CnCmdStoryPosition(firstRow,this));
            }
            if(firstRow[_cmdIndexOf] == "marker_hide"){
                cmdIdx = 1;
                _cmdQueue.Enqueue(new CnCmdMarkerHide(firstRow,this));
            }
		
		if( barAction==true ){
			_cmdQueue.Enqueue(new CnCmdCinemaStart(this));
		}
		
		for(;cmdIdx<sceneTable.Count;cmdIdx++){
			List<string> row = sceneTable[cmdIdx];
			string cmd = row[_cmdIndexOf];
			CnCmd cmdObj = null;
			// Unknown commands and the tutorial_story_tip variants yield no object and are
			// dropped. Scenario markers become plain CnCmd objects so that DoNext can read their
			// command and first parameter.
			switch(cmd){
			case "hero_appear":
			case "hero_appear_on_cell":
			case "hero_appear_on_field":
				cmdObj = new CnCmdBubbleHeroAppear(row,this);
				if( cmd == "hero_appear_on_cell" ){
					// A hero placed on a cell makes Play add the battle music once the queue is
					// built.
					apperBattle = true;
				}
				break;
			case "hero_move":
			case "hero_move_on_cell":
			case "hero_move_on_field":
				cmdObj = new CnCmdBubbleHeroMove(row,this);
				break;
			case "hero_disappear":
				cmdObj = new CnCmdBubbleHeroDisappear(row,this);
				break;
			case "hero_ani":
				cmdObj = new CnCmdBubbleHeroAni(row,this);
				break;
			case "marker_hide":
				cmdObj = new CnCmdMarkerHide(row,this);
				break;
			case "marker_show":
				cmdObj = new CnCmdMarkerShow(row,this);
				break;
			case "marker_ani":
				cmdObj = new CnCmdMarkerAni(row,this);
				break;
			case "object_appear":
			case "object_appear_on_field":
			case "object_appear_on_cell":
			case "object_appear_on_cell_pos":
				cmdObj = new CnCmdObjectAppear(row,this);
				break;
			case "object_disappear":
				cmdObj = new CnCmdObjectDisappear(row,this);
				break;
			case "object_move":
				cmdObj = new CnCmdObjectMove(row,this);
				break;
			case "fx_appear":
			case "fx_appear_on_cell":
			case "fx_appear_on_field":
			case "fx_appear_attach_hero":
			case "fx_appear_attach_object":
			case "fx_appear_attach_node_object":
				cmdObj = new CnCmdFxAppear(row,this);
				break;
			case "fx_disappear":
				cmdObj = new CnCmdFxDisappear(row,this);
				break;
			case "marker_hero":
				cmdObj = new CnCmdBubbleMarkerHero(row,this);
				break;
			case "marker_turn":
				cmdObj = new CnCmdMarkerTurn(row,this);
				break;
			case "bubble_speech":
				cmdObj = new CnCmdBubbleSpeech(row,this);
				break;
			case "crowd_speech":
			case "crowd_speech_on_cell":
			case "crowd_speech_on_field":
				cmdObj = new CnCmdCrowdSpeech(row,this);
				break;
			case "message_popup":
				cmdObj = new CnCmdMessagePopup(row,this);
				break;
			case "scenario_choice_popup":
				cmdObj = new CnCmdScenarioChoicePopup(row,this);
				break;
			case "scenario_switch":
			case "scenario_case":
			case "scenario_switch_end":
				cmdObj = new CnCmd(row,this);
				break;
			case "active_black_out":
				cmdObj = new CnCmdBlackOutActive(row,this);
				break;
			case "deactive_black_out":
				cmdObj = new CnCmdBlackOutDeactive(row,this);
				break;
			case "story_position":
			case "story_position_node":
				cmdObj = new CnCmdStoryPosition(row,this);
				break;
			case "play_sound":
				cmdObj = new CnCmdPlaySound(row,this);
				break;
			case "end_movie_play":
				cmdObj = new CnCmdEndMoviePlay(row,this);
				break;
			case "wait_next_command":
				cmdObj = new CnCmdWaitNextCommand(row,this);
				break;
			case "tutorial_hide_card_deck":
			case "tutorial_show_card_deck":
			case "tutorial_show_action_card_deck":
				cmdObj = new CnCmdCardDeck(row,this);
				break;
			case "tutorial_story_tip":
			case "tutorial_story_tip_button":
			case "tutorial_story_end_tip":
			case "tutorial_story_end_tip_button":
				break;
			case "tutorial_story_end_dice_fx":
				cmdObj = new CnCmdStoryEndDiceFx(row,this);
				break;
			case "tutorial_story_end_card_fx":
				cmdObj = new CnCmdStoryEndCardFx(row,this);
				break;
			case "tutorial_event_play_battle_start":
				cmdObj = new CnCmdTutorialEventPlayBattleStart(row,this);
				break;
			default:
				break;
			}
			if( cmdObj!=null ){
				_cmdQueue.Enqueue(cmdObj);
			}
		}
		
		// The queue ends as: scene commands, then hero removal, then the optional closing bar
		// command.
		_cmdQueue.Enqueue(new CnCmdBubbleHeroDisappearAll(this));
		
		if( barCloseAction==true ){
			_cmdQueue.Enqueue(new CnCmdCinemaEnd(this));
		}
		
		if( apperBattle ){
			Pj1._soundMgr.AddBgm("bgm_battle");
		}
		
		Util.Assert( _curCmdObjList.Count == 0, string.Empty );
		// DoNext activates the first group and Update gives it its first tick at once, which may
		// already advance past commands that end immediately.
		DoNext();
		Update();
	}
	
	public void Clear(){
        if( Pj1._dungeon!=null
            && Pj1._dungeon._cinemaTrigger != null 
            && Pj1._dungeon._cinemaTrigger._mapResId.Length > 0 ){
            // The end report is sent only when the dungeon's trigger holds a non-empty map id,
            // which is parsed as an integer here.
            int mapId = System.Convert.ToInt32(Pj1._dungeon._cinemaTrigger._mapResId);
            Protocol.ClientStepReport.ReportClientStep(string.Format("CinemaPlayer End MapId:{0}",mapId),_sceneNo);
        }
		
		if( _startPositionFlag ){
		    _startPositionFlag = false;
		    Util.FadeIn(1,0.5f,1.5f);
		}
		
		_storyGo.transform.Find("Anchor/Story_Bg").gameObject.SetActive(false);
		_skipGo.SetActive(false);
		_pauseGo.SetActive(false);
		_playGo.SetActive(false);
		_blackOutGo.SetActive(false);
		_bubbleMgr.FinishSpeech();

		// Running commands are deactivated before the running list and queue are emptied, so IsEnd
		// is true afterwards.
		for(int i=0;i<_curCmdObjList.Count;i++){
			CnCmd cmd = (CnCmd)_curCmdObjList[i];
			cmd.Deactivate();
		}
		_curCmdObjList.Clear();
		_cmdQueue.Clear();
		_bubbleMgr.Clear();
		
        // Mirrors the hiding step in Play.
        if( Pj1._dungeon!=null 
            && Pj1._dungeon.IsInBattle()==false ){
            foreach( DgNode node in Pj1._dungeon._nodeTable.Values ){
                node.SetNodeTypeObjVisibleForCinemaPlay(true);       
            }
            Pj1._dungeon._dungeonUi._pageUi.SetActive(true);
        }
        
        _bSkip = false;
        
		if( Pj1._dungeon != null ){
		    if( Pj1._dungeon._userMarkerData!=null
                && Pj1._dungeon._userMarkerData._marker!=null ){
                Pj1._dungeon._userMarkerData._marker.transform.position = _preMarkerPosition;
            }
		    if( Pj1._dungeon._dungeonUi!=null ){
                Pj1._dungeon._dungeonUi._cpDungeonPlayData._cameraMoveDuration = _preCameraMoveDuration;
            }
		}
	}

	/// <summary>
	/// While paused, nothing ticks. Each running command ticks once, then DoNext is called while
	/// the group's first command reports it has ended. Several groups can therefore pass in one
	/// frame, and the other commands of a group do not hold it back.
	/// </summary>
	public void Update () {
	    if( _isPause==true ){
	        return;
	    }
		for(int i=0;i<_curCmdObjList.Count;i++){
			CnCmd cmd = (CnCmd)_curCmdObjList[i];
			cmd.Update();
		}
		while( _curCmdObjList.Count>0
			&& (_curCmdObjList[0] as CnCmd).IsEnd() ){
			DoNext();
		}
	}
	
	private void DoNext(){
		// The previous group is deactivated and dropped before the next one is taken.
		foreach( CnCmd cmd in _curCmdObjList ){
			cmd.Deactivate();
		}

		_curCmdObjList.Clear();
		if( _cmdQueue.Count>0 ){
			Util.Assert( _curCmdObjList.Count == 0, string.Empty );
			CnCmd cmd = (_cmdQueue.Dequeue() as CnCmd);
			
			// While skipping, commands are dequeued without being shown. Those listed below are
			// activated in passing without joining the running list, so their changes still apply.
			// A scenario_choice_popup stops the skip and becomes the next command shown. When the
			// queue runs dry, the last command dequeued falls through and is activated normally.
			if( _bSkip==true ){
				while(_cmdQueue.Count>0){
					bool breakFlag = false;
					switch(cmd.GetCmd()){
					case "tutorial_hide_card_deck":
					case "tutorial_show_card_deck":
					case "tutorial_show_action_card_deck":
					case "tutorial_event_play_battle_start":
					case "tutorial_story_end_dice_fx":
					case "tutorial_story_end_card_fx":
					case "active_black_out":
					case "deactive_black_out":
					case "marker_turn":
					case "marker_show":
					case "marker_hide":
					case "end_movie_play":
						cmd.Activate();
						break;
					case "scenario_choice_popup":
						breakFlag = true;
						_bSkip = false;
						break;
					default:
						break;
					}
					if( breakFlag ){
						break;
					}
					cmd = (_cmdQueue.Dequeue() as CnCmd);
				}
			}
			
			// Once a choice has been made: when not inside the chosen case, switch markers are
			// skipped, and a case whose param 1 equals the choice enters it; any other case
			// rejects the commands after it until the switch ends. When inside the chosen case,
			// the next case or switch_end leaves it.
			if( (_selectScenarioIndex != -1) ){
				bool reject = false;
				// Trace with choice 2 and queue switch, case 1, A, case 2, B, switch_end, C. The
				// switch is dropped, case 1 sets reject so A is dropped, and case 2 matches so B
				// is shown. On the next call, switch_end clears the flag and C is shown. Because
				// reject is a local, it only carries within one call.
				while( _cmdQueue.Count>0 ){
					if( _activateScenarioSelect == false ){
						switch(cmd.GetCmd()){
						case "scenario_switch":
						case "scenario_switch_end":
							{
								reject = false;
								cmd = (_cmdQueue.Dequeue() as CnCmd);
								continue;
							}
						case "scenario_case":
							{
								if( cmd.GetParam(1) == _selectScenarioIndex.ToString() ){
									_activateScenarioSelect = true;
								}else{
									reject = true;
								}
								cmd = (_cmdQueue.Dequeue() as CnCmd);
								continue;
							}
						default:
							{
								if(reject){
									cmd = (_cmdQueue.Dequeue() as CnCmd);
									continue;
								}
							}
							break;
						}
					}else{
						switch(cmd.GetCmd()){
						case "scenario_switch":
							{
								// Inside the chosen block, a nested switch or a second case with
								// the same number is asserted against.
								Util.Assert( false, string.Empty );
							}
							break;
						case "scenario_switch_end":
							{
								_activateScenarioSelect = false;
								reject = false;
								cmd = (_cmdQueue.Dequeue() as CnCmd);
								continue;
							}
						case "scenario_case":
							{
								if( cmd.GetParam(1) == _selectScenarioIndex.ToString() ){
									Util.Assert( false, string.Empty );
								}else{
									_activateScenarioSelect = false;
									reject = true;
									cmd = (_cmdQueue.Dequeue() as CnCmd);
									continue;
								}
							}
							break;
						default:
							break;
						}
					}
					break;
				}
			}
			
			cmd.Activate();
			_curCmdObjList.Add(cmd);
			// Commands that directly follow with the same non-empty group id start together;
			// ToArray()[0] peeks at the queue head without removing it. For example, three rows
			// with group "g1" run as one group, while an empty id always runs alone.
			string groupId = cmd.GetGroupId();
			while( groupId.Length>0
				&& _cmdQueue.Count>0
				&& (_cmdQueue.ToArray()[0] as CnCmd).GetGroupId() == groupId ){
				cmd = (_cmdQueue.Dequeue() as CnCmd);
				cmd.Activate();
				_curCmdObjList.Add(cmd);
			}
		}
	}
	
	public void OnClick(GameObject uiObj){
		// Input counts only while a group is running.
		if( IsEnd()==false ){
		    if( uiObj.name == "Story_Bg" ||
                uiObj.name == "CinemaIllustBg" || 
                uiObj.name == "CinemaBubbleBg" || 
                uiObj.name == "CinemaPortraitBg" || 
                uiObj.name.StartsWith("Select_") ){
                // Touches on the story backgrounds or a Select_ button are passed to every running
                // command unless playback is paused.
                if( _isPause==true ){
                    return;
                }
				for(int i=0;i<_curCmdObjList.Count;i++){
					CnCmd cmd = (CnCmd)_curCmdObjList[i];
					cmd.OnTouch(uiObj.name);
				}
			}else if( uiObj.name == "Bn_StorySkip" ){
				// Skip hides the control buttons first, and when paused it stops there. Otherwise
				// the running commands get the touch, speech is finished, skip mode is set, and
				// DoNext fast-forwards at once.
				_skipGo.SetActive(false);
				_pauseGo.SetActive(false);
				_playGo.SetActive(false);
                if( _isPause==true ){
                    return;
                }
				for(int i=0;i<_curCmdObjList.Count;i++){
					CnCmd cmd = (CnCmd)_curCmdObjList[i];
					cmd.OnTouch(uiObj.name);
				}
				_bubbleMgr.FinishSpeech();
				_bSkip = true;
				DoNext();
			}else if( uiObj.name == "Bn_StoryPause" ){
				// Pause and play swap the visible buttons and set the flag that Update and touches
				// check.
				_skipGo.SetActive(false);
				_pauseGo.SetActive(false);
				_playGo.SetActive(true);
				_isPause = true;
			}else if( uiObj.name == "Bn_StoryPLAY" ){
				_skipGo.SetActive(true);
				_pauseGo.SetActive(true);
				_playGo.SetActive(false);
				_isPause = false;
			}
		}
	}
}
