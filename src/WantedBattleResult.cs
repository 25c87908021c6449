/*
 * Owns the win, lose and helper popups of a raid battle and picks the win or lose popup when the
 * RaidBattleEndOutput event arrives. Init must run before any event or click, since the handlers
 * call into all three popups. While the result is active, each click is passed to all three popups
 * in turn, and each popup ignores it unless it is active. Deactive also ends the battle page.
 */
using UnityEngine;
using System.Xml;

public class WantedBattleResult {
    private bool _isActive = false;
    private XmlNode _resNode;

    public WantedBattleWin _battleWin;
    public WantedBattleLose _battleLose;
    public WantedBattleHelper _battleHelper;
	//-------------------------------------------------------------------------
	public void Init(GameObject popupLose, GameObject popupHelper){
        _battleWin = new WantedBattleWin();
        _battleWin.Init();
        _battleLose = new WantedBattleLose();
        _battleLose.Init( popupLose );
        _battleHelper = new WantedBattleHelper();
        _battleHelper.Init( popupHelper );
	}
	public void Uninit(){
        _battleWin.Uninit();
        _battleLose.Uninit();
        _battleHelper.Uninit();
		_battleWin = null;
		_battleLose = null;
        _battleHelper = null;
        _resNode = null;
	}
	//-------------------------------------------------------------------------
	public bool IsActive(){
		return _isActive;
	}
	public void Active(){
		_isActive = true;
	}
    /// <summary>
    /// Ending the result also deactivates the battle page, which disposes the shared battle player.
    /// </summary>
    public void Deactive() {
        _isActive = false;
        _resNode = null;
        Wanted._wanted._wantedBattlePage.Deactivate();
    }
	//-------------------------------------------------------------------------
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
        switch(gameEvent) {
            case Pj1.GameEvent.RaidBattleEndOutput: {
                    ReiceveBattleEnd(eventData as XmlDocument);
                    return true;
                }
        }
        // The helper popup takes its friend request's result when it is active.
        if(_battleHelper != null) {
            return _battleHelper.OnGameEvent(gameEvent, eventData);
        }
        return false;
    }

    //[publiclib]
    public void OnClick(GameObject uiObj) {
        if(IsActive() == false) return;
        if(_battleHelper != null) {
            _battleHelper.OnClick(uiObj);
        }
        if(_battleWin != null) {
            _battleWin.OnClick(uiObj);
        }
        if(_battleLose != null) {
            _battleLose.OnClick(uiObj);
        }
    }

    /// <summary>
    /// Chooses the outcome from Protocol.RaidBattleEnd.win rather than from the document; only a
    /// value of 1 counts as a win.
    /// </summary>
    private void ReiceveBattleEnd(XmlDocument outputDoc) {
        Active();
        Util.RestorePlayTimeScale();

        _resNode = outputDoc.DocumentElement;
        if(Protocol.RaidBattleEnd.win == 1) {
            Protocol.Common.UpdateUserInfo(_resNode["user"],false);
            // On a win the user info is refreshed, the prize and friend-prize nodes go to the win
            // and helper popups, and the raid is recorded as the disappearing raid in the shared
            // WantedData.
            _battleWin.Active(_resNode.SelectSingleNode("raid_battle_end/prize"));
            _battleHelper.FriendPrizeNode = _resNode.SelectSingleNode("raid_battle_end/friend_prizes");
            RaidInfo raid = Wanted._wanted._puclibWanted.GetRaidInfo();
            GameData._wantedData.SetDisappearRaid(raid);
        }
        else {
            _battleLose.Active();
        }
    }
}
