/*
 * Runs a raid battle as a chain of one-on-one fights between two unit lists. Activate creates the
 * shared Pj1._battlePlayer, picks the first non-empty unit on each side, starts the first fight
 * paused, stores the left units for the helper popup and hides the raid, camp and episode pages.
 * Update drives the player each frame. When a fight ends, Update asks HtCore whether another fight
 * is possible and, if so, advances the loser's side and starts the next fight. Deactivate disposes
 * the player and switches to camp music.
 */
using UnityEngine;
using System.Xml;

public class WantedBattlePage{
    public enum BattleType {
        WinStreak = 0,
        Revenge = 1,
        Review = 2,
    }
    private bool _isActive = false;
    private int _leftIndex = 0;
    private int _rightIndex = 0;
    public WantedUnit[] _leftUserInfo =null;
    public WantedUnit[] _rightUserInfo = null;
    private PvpBattlePage.BattleType _battleType = PvpBattlePage.BattleType.WinStreak;
    /// <summary>
    /// Kept so Update can reuse the same start node for every follow-up fight.
    /// </summary>
    private XmlDocument _battleDoc = null;
	//-------------------------------------------------------------------------
	public void Init(){
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}
	public void Uninit(){
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);
	}
	//-------------------------------------------------------------------------
    public bool IsActive() {
        return _isActive;
    }
    public void Activate(PvpBattlePage.BattleType battleType, XmlDocument battleDoc, WantedUnit[] leftUserInfo = null, WantedUnit[] rightUserInfo = null, int battleBg = -1) {
        Camera cam = Camera.main.camera;
        cam.transform.localPosition = Vector3.zero;

        _isActive = true;

        _leftUserInfo = leftUserInfo;
        _rightUserInfo = rightUserInfo;

        // Only one battle player may exist at a time. Deactivate sets the field back to null, so
        // the next Activate passes this check.
        Util.Assert(Pj1._battlePlayer == null);
        Pj1._battlePlayer = BattlePlayer.New();
        Pj1._battlePlayer.Init(true);
        Pj1._battlePlayer.wantedBattleBg = battleBg;
        Pj1._battlePlayer.ActivateBattleEnv_ForManualBattle("normal", false, null, null, BattlePlayer.Team.left );
        Pj1._battlePlayer._battleType = BattlePlayer.BattleType.RaidBattle;

        _leftIndex = 0;
        _rightIndex = 0;
        // GetUserInfo also moves _leftIndex or _rightIndex to the unit it finds. Starting at 0
        // with slot 0 empty and slot 1 filled, the index ends at 1.
        Pj1._battlePlayer._leftUserInfo = GetUserInfo(_leftIndex, _leftUserInfo);
        Pj1._battlePlayer._rightUserInfo = GetUserInfo(_rightIndex, _rightUserInfo);

        // The root element must have a node_battle_start child; it seeds this first fight and, in
        // Update, every later one.
        XmlNode battleStartNode = battleDoc.DocumentElement["node_battle_start"];
        Pj1._battlePlayer.ActivateBattleSeq_ForManualBattle(battleStartNode, null);
		// Play order is set to Pause after the sequence is activated, so the fight does not
		// advance until something changes the order.
		Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Pause;
		
        Pj1._battlePlayer._newBattleUi.ActivateForWantedBattle(_leftUserInfo, _rightUserInfo);

        _battleType = battleType;
        _battleDoc = battleDoc;

        // Each left unit's Copy() result goes into the helper list, which outlives this page's
        // arrays because Deactivate nulls them; leftUserInfo must therefore be passed despite its
        // null default.
        Wanted._wanted._wantedBattleResult._battleHelper._helperInfo = new WantedUnit[_leftUserInfo.Length];
        for (int i = 0; i < _leftUserInfo.Length; ++i) {
            Wanted._wanted._wantedBattleResult._battleHelper._helperInfo[i] = _leftUserInfo[i].Copy();
        }
        Wanted._wanted.Deactive();

        CampMainPage campMainPage = Pj1._gameMgr._stageMgr._curStage._pageTable["CampMainPage"] as CampMainPage;
        campMainPage.SetVisibleAsBackground(false);

        Episode episodePage = Pj1._gameMgr._stageMgr._curStage._pageTable["EpisodePage"] as Episode;
        episodePage.Deactivate();
    }
	/// <summary>
	/// Tears down the battle player if one exists. Sequence and environment are deactivated only
	/// while a sequence is still active; the player is then uninitialized and the shared reference
	/// cleared.
	/// </summary>
	public void Deactivate(){
        _isActive = false;
        _leftUserInfo = null;
        _rightUserInfo = null;

        if(Pj1._battlePlayer != null) {
            if(Pj1._battlePlayer.IsActiveBattleSeq() == true) {
                Pj1._battlePlayer.DeactivateBattleSeq();
                Pj1._battlePlayer.DeactivateBattleEnv();
            }
            Pj1._battlePlayer.Uninit();
        }
        Pj1._battlePlayer = null;
        Pj1._soundMgr.AddBgm("bgm_camp");

        // The stage chain is checked step by step, so the camp page is touched only when the game
        // manager, stage manager and current stage all exist; the player is cleared before these
        // checks either way.
        if(Pj1._gameMgr == null) return;
        if(Pj1._gameMgr._stageMgr == null) return;
        if(Pj1._gameMgr._stageMgr._curStage == null) return;

        CampMainPage campMainPage = Pj1._gameMgr._stageMgr._curStage._pageTable["CampMainPage"] as CampMainPage;
        if(campMainPage != null) {
            campMainPage.SetVisibleAsBackground(false);
        }
    }
	public void Update(){
        if(IsActive() == false) return;
        if(Pj1._battlePlayer == null) return;
        if(Pj1._battlePlayer.IsActiveBattleSeq() == true) {
            if(Pj1._battlePlayer.IsEnd() == false) {
                Pj1._battlePlayer.Update();
            }
            else {
                // The finished fight's result is read, then passed as XML text together with the
                // start node to HtCore.
                XmlNode battleResultNode = Pj1._battlePlayer.GetBattleResultDoc();
                Pj1._battlePlayer.DeactivateBattleSeq();

                XmlNode battleStartNode = _battleDoc.DocumentElement["node_battle_start"];
                System.Text.StringBuilder b1 = new System.Text.StringBuilder(battleStartNode.OuterXml);
                System.Text.StringBuilder b2 = new System.Text.StringBuilder(battleResultNode.OuterXml);
                // Only a result of 1 starts another fight. Any other value leaves the sequence
                // deactivated, so later frames do no more work here.
                int result = HtCore.IsNextBattleAvailable(b1, b2);

                if(result == 1) {
                    XmlNode stateWinner = battleResultNode.SelectSingleNode("battle/fin_stat/winner");
                    string winnerTeam = stateWinner.Attributes["team"].Value;
                    // The winner keeps its current unit; the loser's index advances. Example:
                    // right wins stage one, so _leftIndex goes 0 to 1 and the next non-empty
                    // left unit is searched from index 1.
                    if(winnerTeam == "right") Pj1._battlePlayer._leftUserInfo = GetUserInfo(++_leftIndex, _leftUserInfo);
                    else Pj1._battlePlayer._rightUserInfo = GetUserInfo(++_rightIndex, _rightUserInfo);
					
                    // The next fight gets both the original start node and the previous fight's
                    // result node.
                    bool okBattle = Pj1._battlePlayer.ActivateBattleSeq_ForManualBattle(battleStartNode, battleResultNode);
					Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Pause;
				
					//battle begin
					if ( Pj1._battlePlayer._newBattleUi != null ){
						Pj1._battlePlayer._newBattleUi.ActivateForWantedDefeat( winnerTeam );
					}
                }
            }
        }
	}
	/// <summary>
	/// Forwards LateUpdate under the same condition Update uses: a sequence is active and has not
	/// ended.
	/// </summary>
	public void LateUpdate(){
        if(IsActive() == false) return;
        if(Pj1._battlePlayer.IsActiveBattleSeq() == true && Pj1._battlePlayer.IsEnd() == false) {
            Pj1._battlePlayer.LateUpdate();
        }
    }
	
	/// <summary>
	/// Consumes no events; it returns false whether or not the page is active.
	/// </summary>
	public bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData ){
        if(IsActive() == false) return false;
       
		return false;
	}
	
	//[publiclib]    
    public void OnClick (GameObject uiObj) {
        if(IsActive() == false) return;
	}
	
	//[publiclib]   (private)
	public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02 ) {
        switch(button) {
            case BasicMsgBox.Button.Yes: {
                    string result = customData01 as string;
                    if(result == "BreakFriend") {
                    }
                    break;
                }
        }
    }
    
    /// <summary>
    /// Scans units from index for the first non-empty entry. It writes that position into the
    /// side's index field, chosen by array reference rather than contents, and wraps the unit's
    /// level, id and name in a UserInfo. Returns null when index is at or past the end or all
    /// remaining units are empty, e.g. index 2 on a two-unit array.
    /// </summary>
    private BattlePlayer.UserInfo GetUserInfo (int index, WantedUnit[] units) {
        for ( int i = index; i < units.Length; i++ ){
            if ( units[i].IsEmpty() == false )
            {
                if ( object.ReferenceEquals(units, _rightUserInfo) ) _rightIndex = i;
                else if ( object.ReferenceEquals(units, _leftUserInfo) ) _leftIndex = i;
                BattlePlayer.UserInfo userInfo = new BattlePlayer.UserInfo(units[i].UserLevel.ToString(), units[i].Id.ToString(), units[i].UserName);
                return userInfo;
            }
        }
        return null;                
    }
}
