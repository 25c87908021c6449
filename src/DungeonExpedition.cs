/*
 * Sets up and runs an expedition dungeon. A loading coroutine builds the map for the current
 * expedition level, rescales hero and enemy max HP, creates the UI, a linear chain of nodes, the
 * battle player and the result pages. Even-numbered nodes on path 0 hold the start and the stage
 * monsters, and odd-numbered nodes hold chests. Each uncleared stage gets two UI buttons that
 * LateUpdate keeps over their node objects, and a button is removed when its node object is
 * destroyed. Update advances a state machine from DiceCastWaiting to MarkerMoving to NodeEvent,
 * and on to MapClear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DungeonExpedition : Dungeon
{
	/// <summary>
	/// Pairs of UI button and followed node object. Filled in InitDungeon, repositioned every
	/// LateUpdate, pruned in ObjectDestroyFunc and cleared in Uninit.
	/// </summary>
	ArrayList	_btnObjectList = new ArrayList();

	public DungeonExpedition()
	{
	}
	
	public override string	GetDungeonTypeName()
	{
		return ("expedition");
	}
	
	public override void Init()
	{
		// The loading window drives ProgressLoad, so each yield spreads work over frames while the
		// gauge reports 0.3, 0.7, 0.9 and 1.0.
		Pj1._loadingWindow.RegisterLoadEnumeratorFunc(ProgressLoad);
		Pj1._gameMgr.gameObject.SendMessage("StartLoading");
	}
	
	private IEnumerator		ProgressLoad()
	{
		// This is string concatenation, not addition: level 3 gives "20003" and level 12 gives
		// "200012".
		string	mapResId = "2000" + GameData._expeditionData.Level.ToString();
		
		yield return null;
		
		GameObject mapObject = _tileMapMgr.CreateMapObject(mapResId);
		Util.SetParentGameObject(mapObject);
		Pj1._mapGo = mapObject;
		Pj1._loadingWindow.SetGauge(0.3f);
		
		yield return null;
		
		// 데이터 초기화
		SetHeroFinalStats();
		
		// UI 생성
		_dungeonUi = new DungeonExpeditionUi();
		_dungeonUi.Init();
		Pj1._loadingWindow.SetGauge(0.7f);
		
		yield return null;
		
		// Must come after the UI Init, because InitDungeon clones its button template from
		// _dungeonUi's page.
		InitDungeon();
		Pj1._loadingWindow.SetGauge(0.9f);
		
		yield return null;
		
		// Only one battle player may exist, so any left over from earlier trips this assert.
		Util.Assert(Pj1._battlePlayer == null);
		Pj1._battlePlayer = BattlePlayer.New();
		Pj1._battlePlayer.Init(true);
		
		_battleLoadingPageGo = Util.AddUiPage("UiPage/UI_Battle_loading", true, true, true, true);
		_battleLoadingPageGo.SetActive(false);
		
		_btResultWinPage = new BtResultWinPage();
		_btResultWinPage.Init();
		
		base.Init();
		
		_resultHeroUi = new DgResultHeroUi();
		
		Pj1._loadingWindow.SetGauge(1.0f);
		
		yield return null;
		
		Util.FadeIn(1, 0.5f, 0.0f);
	}
	
	public override void Uninit()
	{
		_btnObjectList.Clear();
		base.Uninit();
	}
	
	private void	InitDungeon()
	{
		bool	noExaminer = true;
		
		GameObject	btnMain = _dungeonUi._pageUi.transform.FindChild("Anchor/Btn_Main/Bn_Object").gameObject;
		
		// 스토리 + 보스 + 다음보스 Stage
		for(int i = 0; i < GameData._expeditionData.GetStageCount() + 1; i++)
		{
			// For N stages the loop runs N+1 times, adding even node 2i on every pass and odd node
			// 2i+1 on all but the last. For N=3 that gives nodes 0 to 6, or 2N+1 nodes.
			DgNode node = new DgNode();
			DgNode.NodeId idR = new DgNode.NodeId();
			idR._pathId = 0;
			idR._nodeNo = 2 * i;
			node._myNodeIdList.Add(idR);
			GameObject	go = GetNodeGo(idR);
			node.SetLinkSprite(go);
			node.ChangeNodeActivate(true);
			// Dictionary.Add throws on a duplicate uid, and each node number here is distinct.
			_nodeTable.Add(idR.GetUid(), node);
			
			//보스 1개 빼고 몬스터가 있음.
			if (i <= GameData._expeditionData.GetStageCount() - 1)
			{
				DgNode node2 = new DgNode();
				DgNode.NodeId idRr = new DgNode.NodeId();
		        idRr._pathId = 0;
    		    idRr._nodeNo = 2 * i + 1;
				node2._myNodeIdList.Add(idRr);
				go = GetNodeGo(idRr);
				node2.SetLinkSprite(go);
				node2.ChangeNodeActivate(true);
				_nodeTable.Add(idRr.GetUid(), node2);
			}
		}
		
		// 깬 스테이지 +1 까지만 적영역임
		for (int i = GameData._expeditionData.LastClearStage; i < GameData._expeditionData.GetStageCount(); i++)
		{
			// Stage i maps to monster node 2(i+1) and chest node 2i+1, since node 0 is the start.
			// With N=3 and LastClearStage=1, stages 1 and 2 get nodes 4, 6, 3 and 5. Cleared
			// stages get no type and no button.
			ExpeditionStage	stage = GameData._expeditionData.GetStageFromIndex(i);
			
			DgNode.NodeId idR 
			= new DgNode.NodeId(0, (i + 1) * 2);
			DgNode node = GetNode(idR);
			
			TeamData.Team.DpHero firsthero = stage.Team.GetDpHero(stage.Team._leaderHeroId);
			// The monster node shows the team leader's code and level.
			node._monsterNodeData._id = firsthero._code;
			node._monsterNodeData._level = firsthero._level;
			
			node._expeditionIndex = i;
			node.SetNodeType(DgNode.Type.Monster, false);
			node.RegisterObjectDestroyFunc(ObjectDestroyFunc);

			// Both buttons of a stage are clones of the same template under the same parent, and
			// they share the name "Bn_Object"+i.
			GameObject	btnObject = Util.AddUiObj(btnMain.transform.parent.gameObject, btnMain, true);
			btnObject.transform.localScale = Vector3.one;
			btnObject.name = "Bn_Object" + i.ToString();
			btnObject.SetActive(true);

			ObjectClickData	ocd = new ObjectClickData();
			ocd._btnObject = btnObject;
			ocd._targetObject = node._typeObjGo;
			_btnObjectList.Add(ocd);
			
			DgNode chestNode = GetNode(new DgNode.NodeId(0, i * 2 + 1));
			chestNode.SetNodeType(DgNode.Type.Special_Chest, false);
			chestNode._expeditionIndex = i;
			chestNode.RegisterObjectDestroyFunc(ObjectDestroyFunc);

			GameObject	btnObject2 = Util.AddUiObj(btnMain.transform.parent.gameObject, btnMain, true);
			btnObject2.transform.localScale = Vector3.one;
			btnObject2.name = "Bn_Object" + i.ToString();
			btnObject2.SetActive(true);

			ObjectClickData	ocd2 = new ObjectClickData();
			ocd2._btnObject = btnObject2;
			ocd2._targetObject = chestNode._typeObjGo;
			_btnObjectList.Add(ocd2);
		}
		
		// 첫 노드 초기화
		DgNode.NodeId initIdR 
		= new DgNode.NodeId(0, 0);
		// noExaminer is always true, so this requires node 0 to exist. The next assert holds
		// because the typing loop only touches nodes 1 and up.
		Util.Assert(_nodeTable.ContainsKey(initIdR.GetUid()) == noExaminer);
		DgNode	initNode = _nodeTable[initIdR.GetUid()];
		Util.Assert(initNode.GetNodeType() == DgNode.Type.Invalid);
		initNode.SetNodeType(DgNode.Type.Initial, false);
		
		// 도착 지점 설정
		if(GameData._expeditionData.LastClearStage > 0)
		{
			// With a cleared stage, the marker starts on that stage's monster node. For example,
			// LastClearStage 2 gives node 4; otherwise no current node is set here.
			DgNode nodeA = GetNode(new DgNode.NodeId(0, GameData._expeditionData.LastClearStage * 2));
			SetCurNode(nodeA);
		}
	}
	
	public override void	Update()
	{
		bool		bActive = true;

		// Loading 중 업데이트 Skip
		if(Pj1._loadingWindow.IsActive())
			return;
		
		// 현재 State가 없으면 문제
		Util.Assert(_curState != null);
		
		_resultHeroUi.Update();
		
		_dungeonUi.Update();
		
		// State 강제 변경
		while (_curState != null && _curState.IsEnd())
		{
			// The while loop lets several finished states chain in one frame. MapClear schedules
			// the Camp stage and leaves Invalid as the next type.
			DgState.Type	nextStateType = DgState.Type.Invalid;
			DgState.Type	curStateType = _curState.GetStateType();
			
			switch (curStateType)
			{
				case DgState.Type.DiceCastWaiting:
					nextStateType = DgState.Type.MarkerMoving;
					break;
				
				case DgState.Type.MarkerMoving:
					nextStateType = DgState.Type.NodeEvent;
					break;
				
				case DgState.Type.NodeEvent:
					// 다음 노드가 설정 되어있다 : 계속 진행
					if (_userMarkerData._curNode.GetNextDgNodeList().Count > 0)
					{
						// When outgoing nodes exist, map clear takes priority, then marker damage
						// sends the marker moving again, and otherwise it waits again.
						if (_isMapClear)
							nextStateType = DgState.Type.MapClear;
						else if (_userMarkerDamage) // 실패 시 다시 이동
							nextStateType = DgState.Type.MarkerMoving;
						else
							nextStateType = DgState.Type.DiceCastWaiting;
					}
					// 다음 노드가 설정 되어있지 않다 : 맵 클리어 이벤트로 전환
					else
					{
						nextStateType = DgState.Type.MapClear;
					}
					break;
				
				case DgState.Type.MapClear:
					Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "EpisodePage");
					break;
			}
			
			SetDungeonState(nextStateType);
		}
		
		if (_curState != null)
		{
			// bActive is always true, so the state must be active and unfinished before its
			// Update.
			Util.Assert( _curState.IsActive() == bActive);
			Util.Assert(!_curState.IsEnd());
			_curState.Update();
		}
	
		// 캠 컨트롤러 업데이트 (위치 설정 -> 연출 -> 최종 리턴)
		_mapCamController.Update();
	
		// 컬링
		_tileMapMgr.UpdateCullingTile();
		UpdateCullingObject();
	
		// 유저 마커 업데이트
		_userMarkerData.PreUpdateMarker();
	}
	
	public override void	LateUpdate()
	{
		// Loading 중 업데이트 Skip
		if(Pj1._loadingWindow.IsActive())
			return;

		// Both cameras are looked up once from the first entry's layers and then used for every
		// entry.
		if(_btnObjectList.Count > 0)
		{
			ObjectClickData	ocdRef = _btnObjectList[0] as ObjectClickData;
			Camera	srcCam = NGUITools.FindCameraForLayer(ocdRef._targetObject.layer);
			Camera	dstCam = NGUITools.FindCameraForLayer(ocdRef._btnObject.layer);
			for(int i = 0; i < _btnObjectList.Count; i++)
			{
				ObjectClickData	ocd = _btnObjectList[i] as ObjectClickData;
				// Converts the node's world position to a viewport point of its camera, then to a
				// world point of the UI camera. Setting z to 0 keeps the button on the UI plane.
				Vector3	pos = dstCam.ViewportToWorldPoint(srcCam.WorldToViewportPoint(ocd._targetObject.transform.position));
				pos.z = 0.0f;
				ocd._btnObject.transform.position = pos;
			}
		}
		
		// Runs after the buttons are placed and before the state's LateUpdate.
		_userMarkerData.UpdateMarker();
	
		// ============================================
		// 현재 스테이트 이벤트 처리
		if(_curState != null)
		{
			if (_curState.IsActive() && !_curState.IsEnd())
			{
				_curState.LateUpdate();
			}
		}
	}
	
	private void	ObjectDestroyFunc(GameObject obj)
	{
		if (obj == null)
			return;
		
		for (int i = 0; i < _btnObjectList.Count; i++)
		{
			ObjectClickData	ocd = _btnObjectList[i] as ObjectClickData;
			if (ocd._targetObject == obj)
			{
				GameObject.Destroy(ocd._btnObject);
				// Removing inside the loop is followed by break, so the index shift never skips an
				// entry. Only the first match is removed.
				_btnObjectList.Remove(ocd);
				break;
			}
		}
	}
	
	private class ObjectClickData
	{
		public GameObject	_btnObject;
		public GameObject	_targetObject;
	}
	
	//==============================================================
	public override	void	CreateEventState()
	{
		// Must run on an empty table. Each state type is added once, and the base states are added
		// after the expedition ones.
		Util.Assert(_stateTable.Count == 0);
		
		// 다음 스크립트 이벤트 대기 상태
		{
			DgState	dgState = new DgExpeditionWaitingState();
			dgState.Init();
			Util.Assert(!_stateTable.ContainsKey(dgState.GetStateType()));
			_stateTable.Add(dgState.GetStateType(), dgState);
		}
		
		// 마커 이동 상태
		{
			DgState	dgState = new DgMarkerMovingState();
			dgState.Init();
			Util.Assert(!_stateTable.ContainsKey(dgState.GetStateType()));
			_stateTable.Add(dgState.GetStateType(), dgState);
		}
		
		// 마커 도착 상태
		{
			DgState	dgState = new DgExpeditionNodeEventState();
			dgState.Init();
			Util.Assert(!_stateTable.ContainsKey(dgState.GetStateType()));
			_stateTable.Add(dgState.GetStateType(), dgState);
		}
		
		// 종료 상태
		{
			DgState	dgState = new DgExpeditionEndState();
			dgState.Init();
			Util.Assert(!_stateTable.ContainsKey(dgState.GetStateType()));
			_stateTable.Add(dgState.GetStateType(), dgState);
		}
		
		// base call (하단에)
		base.CreateEventState();
	}

	private void	SetHeroFinalStats()
	{
		// 슬라임 이벤트 반영
		for(int i = 0; i < GameData._expeditionData.GetMembersCount(); i++){
			HeroData.Hero	hero = GameData._expeditionData.GetMember(i);
			
			Dictionary<ItemUtil.Atrb, string> dic = Formula.GetHtCoreFinalStat(hero, null, true, true, true);
			// The dictionary indexer throws if the stat key is missing, and Convert.ToInt32 throws
			// on non-numeric text.
			hero._hpMax = Convert.ToInt32(dic[ItemUtil.Atrb.생명]);
			
			Dictionary<ItemUtil.Atrb, int> bonus = GameData._userData.GetMarkerBonus();
			int hp_r = bonus[ItemUtil.Atrb.생명];
			if(hp_r > 0)
			{
				// 100% 증가
				float hp_max = ((float)(100 + hp_r) / 100) * hero._hpMax;
				// The bonus is a percentage: max 1000 with hp_r 25 gives 1250, and the cast
				// truncates. An _hp of -1 is filled to max only inside this branch.
				hero._hpMax = (int)hp_max;
				if (hero._hp == -1)
					hero._hp = hero._hpMax;
			}
		}
		
		int LastClearStage = GameData._expeditionData.LastClearStage;	// 몇 스테이지 깻는가
		
		for(int i = 0; i < GameData._expeditionData.GetStageCount(); i++){
			ExpeditionStage 	stage = GameData._expeditionData.GetStageFromIndex(i);
			
			// Only enemies of stages whose Id exceeds LastClearStage are rescaled.
			if (stage.Id > LastClearStage)
			{
				for (int a = 0; a < stage.Team._dpHeroList.Count; a++)
				{
					// Entries that are not ExpeditionEnemy are skipped.
					var pet = (stage.Team._dpHeroList[a]) as ExpeditionEnemy;
					if (pet != null)
					{
						// A temporary Hero feeds the stat formula, and the result is written back
						// to the enemy.
						HeroData.Hero	hero = new HeroData.Hero();
						hero._id = pet._id;
						hero._code = pet._code;
						hero._level = pet._level;
						hero._hp = pet.Hp;
						hero._mp = pet.Mp;
						hero._sp = pet.Sp;
						
						Dictionary<ItemUtil.Atrb, string> dic = Formula.GetHtCoreFinalStat(hero, null, false, false, true);
						pet.HpMax = Convert.ToInt32(dic[ItemUtil.Atrb.생명]);
						
						int hp_r = pet.GetFinalStatsBonus("hp_max_r");
						// An hp_r of 0 leaves HpMax unchanged, and -10 turns 1000 into 900.
						pet.HpMax = (int)((((float)(100 + hp_r) / 100)) * pet.HpMax);
						if (pet.Hp == -1)
							pet.Hp = pet.HpMax;
					}
				}
			}
		}
	}	
}
