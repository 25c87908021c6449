/*
 * Runs one expedition battle as a node event. It hides the dungeon map, opens the unit edit frame
 * and waits for the player to start or cancel. Starting builds a manual battle environment and a
 * child NeBattleSeq from the frame's output XML, and Update and LateUpdate drive that child until
 * it ends. A loss then either swaps in a new team for a retry or marks the map as cleared.
 * Cancelling ends the event, and Deactivate then schedules the camp's EpisodePage; Deactivate also
 * restores the map view and tears down the battle environment.
 */
using System.Xml;
using UnityEngine;

public class NeExpeditionBattle : NodeEvent
{
	private bool _isRetry;
	private bool _isEnd = false;
	private bool _gotoEpisode = false;

	/// <summary>
	/// The child battle sequence; it is null until BattleStartHandler runs and again after the
	/// battle ends.
	/// </summary>
	private NodeEvent _curEvent = null;

	public NeExpeditionBattle( bool isRetry ) {
		_isRetry = isRetry;
	}

	public override string GetNodeEventType() { return "NeBattle"; }

	public override void Activate() {
		Pj1._mapGo.SetActive( false );
		Pj1._dungeon._dungeonUi.CustomVisible( false );
		Pj1._dungeon._userMarkerData._marker.SetActive( false );
		Pj1._dungeon._tileMapMgr.SetVisibleBackGround( false );

		// The edit frame calls both handlers, and this event keeps the frame ticking from Update.
		Pj1._dungeon._dungeonUi._dgUnitEditFrame._expeditionBattleStartHandler = new UnitEditFrame.ExpeditionBattleStartHandler( BattleStartHandler );
		Pj1._dungeon._dungeonUi._dgUnitEditFrame._expeditionBattleCancelHandler = new UnitEditFrame.ExpeditionBattleCancelHandler( BattleCancelHandler );
		Pj1._dungeon._dungeonUi._dgUnitEditFrame.Active();
	}

	public override void Deactivate() {
		Pj1._battlePlayer.DeactivateBattleEnv();
		Pj1._mapGo.SetActive( true );
		Pj1._dungeon._dungeonUi.CustomVisible( true );
		Pj1._dungeon._dungeonUi._pageUi.SetActive(true);
		Pj1._dungeon._userMarkerData._marker.SetActive( true );

		//-- カメラをセットする
		Pj1._dungeon._mapCamController.GetCam().GetComponent<Animator>().enabled = false;
		Pj1._dungeon.PlayDungeonMusic( true );
		Pj1._dungeon._tileMapMgr.SetVisibleBackGround( true );
		// リフレッシュする
		Pj1._dungeon._dungeonUi.CustomReflashUpdate();

		Pj1._battlePlayer.DestroyBattleBg();

		if( _gotoEpisode == true ){
			Pj1._gameMgr._stageMgr._curStage.SetNextStage( BaseStage.Type.Camp, "EpisodePage" );
		}
	}

	public override void Update() {
		if( Pj1._dungeon._dungeonUi._dgUnitEditFrame != null ){
			Pj1._dungeon._dungeonUi._dgUnitEditFrame.Update();
		}
		if( _curEvent != null ){
			_curEvent.Update();
			// While a child exists, _isEnd copies its IsEnd each frame, so this event ends in the
			// same frame as the battle.
			_isEnd = _curEvent.IsEnd();
			if( _isEnd ){
				_curEvent.Deactivate();
				_curEvent = null;

				DgNode curNode = Pj1._dungeon.GetCurNode();
				//-- リトライ不可のときは、セーブデータを削除してステージマップに戻す
				if( curNode._monsterNodeData._isWin == false ){
					if( GameData._expeditionData.CanContinueToPlay() ){
						//-- 次の編成に代わる
						GameData._expeditionData.SetCurTeam(new TeamData.Team());
						curNode._monsterNodeData._isRetry = true;	// 挑戦継続
					}else{
						curNode._monsterNodeData._isRetry = false;	// 挑戦継続いをしない
						Pj1._dungeon._isMapClear = true;
					}
				}
			}
		}
	}

    public override void LateUpdate()
    {
		if( _curEvent != null ){
			_curEvent.LateUpdate();
		}
	}

	public override bool IsEnd() {
		return _isEnd;
	}

	//--------------------- UnitEditFrame ----------------------
	void BattleStartHandler( System.Xml.XmlDocument outputDoc )
	{
		//-- カメラをセットする
		Pj1._dungeon._mapCamController.GetCam().GetComponent<Animator>().enabled = true;

		Pj1._dungeon._dungeonUi._dgUnitEditFrame.Deactive();
		Pj1._dungeon._dungeonUi._pageUi.SetActive(false);
		Pj1._dungeon._battleLoadingPageGo.SetActive(false);

		// The battle type is set before ActivateBattleEnv_ForManualBattle and before the sequence
		// is activated.
		Pj1._battlePlayer._battleType = BattlePlayer.BattleType.ExpeditionBattle;
		Pj1._battlePlayer.ActivateBattleEnv_ForManualBattle(
			"normal",
			false,
			null,
			null,
			BattlePlayer.Team.left);
		// Expects the root of outputDoc to contain a node_battle_start child; the sequence is
		// built from it in manual mode.
		XmlNode battleNode = outputDoc.DocumentElement.SelectSingleNode( "./node_battle_start" );
		XmlNode battleSeqNode = battleNode.SelectSingleNode( "./battle_sequence" );
		_curEvent = new NeBattleSeq( battleNode, -1 );
		_curEvent.Activate();

		// Records each current-team member's status before the battle, after clearing any earlier
		// entries.
		Pj1._dungeon._resultHeroUi._heroPreStatus.Clear();
		TeamData.Team curTeam = GameData._expeditionData.GetCurTeam();
		for( int i=0; i<curTeam._dpHeroList.Count; i++ ){
			TeamData.Team.DpHero dpHero = curTeam._dpHeroList[i];
			HeroData.Hero heroData = GameData._expeditionData.GetMemberFromId( dpHero._id );
			DgResultHeroUi.PreStatus preStatus = new DgResultHeroUi.PreStatus( heroData );
			Pj1._dungeon._resultHeroUi._heroPreStatus.Add( preStatus );
		}
	}

	void BattleCancelHandler()
	{
		Pj1._dungeon._dungeonUi._dgUnitEditFrame.Deactive();
		// Setting _isEnd here ends the event without a child battle having run.
		_gotoEpisode = true;
		_isEnd = true;
	}
}
