/*
 * Runs one PvP battle replay inside PvpPage from a server battle document. Activate creates the
 * shared battle player, hides the camp background and starts the battle sequence from
 * node_battle_start. Update and LateUpdate drive the battle player until it ends, then open the
 * owning page's result page once with the same battle type and document. Deactivate shuts down and
 * frees the battle player, shows the camp background again and unloads resources.
 */
using UnityEngine;
using System.Xml;
// using Holoville.HOTween.Core;
// using Holoville.HOTween;


public class PvpBattlePage
{
	bool _isActive;

	public BattlePlayer.UserInfo _leftUserInfo, _rightUserInfo;
	
	PvpPage _pvpPage;
	
	BattleType _battleType;
	XmlDocument _battleDoc;
	NeBattleSeq _nodeBattle;	
	
	public enum BattleType
	{
		WinStreak,
		Revenge,
        Review,
	}

	public void Init(PvpPage pvpPage)
	{
		_pvpPage = pvpPage;
		
		// Click and event handlers are registered by owner in Init and removed in Uninit. Both
		// handlers do nothing while the page is inactive.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);			
	}
	
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);	

		_pvpPage = null;
	}



	public bool IsActive()
	{
		return _isActive;
	}

    public void Activate(BattleType battleType, XmlDocument battleDoc, BattlePlayer.UserInfo leftUserInfo = null, BattlePlayer.UserInfo rightUserInfo = null)
	{
		_isActive = true;

		_leftUserInfo = leftUserInfo;
		_rightUserInfo = rightUserInfo;

		// 전투 인스턴스 생성
		Util.Assert(Pj1._battlePlayer == null, string.Empty);
		// The assertion above requires the previous battle's Deactivate to have cleared
		// Pj1._battlePlayer before another battle starts.
		Pj1._battlePlayer = BattlePlayer.New();
		Pj1._battlePlayer.Init(true);
		
		// 캠프 배경 UI 숨김
		CampMainPage campMainPage = Pj1._gameMgr._stageMgr._curStage._pageTable["CampMainPage"] as CampMainPage;
		campMainPage.SetVisibleAsBackground(false);
		
		
		_battleType = battleType;
        _battleDoc = battleDoc;

        XmlNode root = _battleDoc.DocumentElement;
        // The battle sequence starts from this node of the document. The whole document is also
        // kept and passed to the result page.
        XmlNode nodeBattleStart = root.SelectSingleNode("./node_battle_start");
		
		
		Util.Assert(Pj1._battlePlayer.IsActiveBattleSeq() == false, string.Empty);
		
		// 전투 이벤트 시퀀스 실행
		Pj1._battlePlayer._battleType = BattlePlayer.BattleType.PvpBattle;
		Pj1._battlePlayer.ActivateBattleEnv_ForManualBattle("normal", false, leftUserInfo, rightUserInfo, BattlePlayer.Team.left);
        Pj1._battlePlayer.ActivateBattleSeq_ForManualBattle(nodeBattleStart);
	}
	public void Deactivate()
	{
		_isActive = false;

		// 전투 이벤트 시퀀스 종료
		if (Pj1._battlePlayer.IsActiveBattleSeq())
		{
			Pj1._battlePlayer.DeactivateBattleSeq();
			Pj1._battlePlayer.DeactivateBattleEnv();
		}
		
		// 전투 인스턴스 해제
		Pj1._battlePlayer.Uninit();
		// Clearing the shared reference keeps the null assertion in Activate valid for the next
		// battle.
		Pj1._battlePlayer = null;
		
		// 캠프 배경 UI 다시 보이기
		CampMainPage campMainPage = Pj1._gameMgr._stageMgr._curStage._pageTable["CampMainPage"] as CampMainPage;
		campMainPage.SetVisibleAsBackground(true);
		
		ResourcesBundle.UnloadAllMemoryData(false, true);
        ResourcesBundle.UnloadUnusedAssets();
	}
	
	public void Update()
	{
		if (!IsActive()) return;

        // BattleSeq 트리거 시퀀스 진행
        if (Pj1._battlePlayer.IsActiveBattleSeq())
        {
            if (!Pj1._battlePlayer.IsEnd()) Pj1._battlePlayer.Update();
            
            // The result page's IsActive check makes the result open only once, even though Update
            // keeps running after the battle ends.
            if (Pj1._battlePlayer.IsEnd() && !_pvpPage._pvpBattleResultPage.IsActive())
            {
				_pvpPage._pvpBattleResultPage.Activate(_battleType, _battleDoc);
            }
            
            
        }
	}
	
	public void LateUpdate()
	{
		if (!IsActive()) return;
	
		
		// BattleSeq 트리거 시퀀스 진행
        if (Pj1._battlePlayer.IsActiveBattleSeq() && !Pj1._battlePlayer.IsEnd())
		{
			Pj1._battlePlayer.LateUpdate();
		}
	}
	
	public bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData)
	{
		if(!IsActive()) return false;
		
		// No game event is handled here, so every event is left for other handlers.
		return false;
		
	}

	
    public void OnClick(GameObject uiObj)
    {
        if (!IsActive()) return;
    }
    


    public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		if (button == BasicMsgBox.Button.ButtonClosed)
		{
			string customId = customData01 as string;
			if (customId == "BreakFriend")
			{
			}
			return;
		}
	}


	
	
	
	
}
