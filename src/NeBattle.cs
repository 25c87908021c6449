/*
 * Runs a monster node's battle as a chain of child events: an optional pre-battle cinema, a battle
 * sequence started by a server request, and an optional post-battle cinema, repeated once per
 * sequence index. Activate hides the map and markers, registers for game events, sets up the
 * battle environment and records hero stats; Deactivate undoes all of that. Only one child is held
 * in _curEvent at a time. Update retires it when it ends and picks the next step from its type.
 * The server's reply reaches OnGameEvent, which replaces the sequence counters and starts the
 * battle sequence.
 */
using UnityEngine;
using System.Xml;
using System.Collections;


/// <summary>
/// 戦闘ノードイベント。
/// </summary>
public class NeBattle : NodeEvent
{
	// メンバ変数。
	private bool _isRetry = false;
	/// <summary>
	/// Active child event; it stays null while waiting for the battle-start reply, so Update has
	/// nothing to drive then.
	/// </summary>
	private NodeEvent _curEvent = null;
	/// <summary>
	/// IsEnd compares these two counters. They start at 0 and 1, and HandleBattleStartOutput
	/// overwrites both with the server's values.
	/// </summary>
	private int _curSeqIdx = 0;
	private int _totalSeqCnt = 1;

	// public メソッド。
	public override string GetNodeEventType()
	{
		return ("NeBattle");
	}

	public NeBattle(bool isRetry)
	{
		// A retry skips the pre-battle cinema in Activate.
		_isRetry = isRetry;
	}

	public override void Activate()
	{
		// Activation requires that no battle sequence is already running in the shared battle
		// player.
		Util.Assert(Pj1._battlePlayer.IsActiveBattleSeq() == false);

		Pj1._mapGo.SetActive(false);
		Pj1._dungeon._dungeonUi._pageUi.SetActive(false);
		Pj1._dungeon._userMarkerData._marker.SetActive(false);
		if (Pj1._dungeon.GetThiefEvent() != null)
		{
			Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.SetActive(false);
		}

		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);

		// The counters are reset so that a reused instance starts again at the first sequence.
		_curSeqIdx = 0;
		_totalSeqCnt = 1;

		DgNode curNode = Pj1._dungeon.GetCurNode();
		Util.Assert(curNode.GetNodeType() == DgNode.Type.Monster);

		Pj1._battlePlayer.ActivateBattleEnv_ForManualBattle("normal", curNode._monsterNodeData._isBoss, null, null, BattlePlayer.Team.left);

		// シネマに戦闘シーケンスデータがついている場合がある。
		if (_isRetry == false)
		{
			// If a cinema starts, the battle request is sent later, from Update, once the cinema
			// ends.
			if (PlayPreCinema() == false)
			{
				ReqBattleStart();
			}
		}
		else
		{
			ReqBattleStart();
		}

		//
		// ヒーローのステータス情報。
		//
		Pj1._dungeon._resultHeroUi._heroPreStatus.Clear();
		// Stats are snapshotted before the battle for the result UI; the list is cleared first so
		// entries from an earlier battle do not pile up.
		TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
		for (int i = 0; i < team._dpHeroList.Count; i++)
		{
			TeamData.Team.DpHero dpHero = team._dpHeroList[i];
			HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
			DgResultHeroUi.PreStatus heroStatus = new DgResultHeroUi.PreStatus(hero);
			Pj1._dungeon._resultHeroUi._heroPreStatus.Add(heroStatus);
		}


		Pj1._dungeon._tileMapMgr.SetVisibleBackGround(false);
		Pj1._dungeon._tileMapMgr.SetVisibleMap(false);
	}

	public override void Deactivate()
	{
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		Pj1._battlePlayer.DeactivateBattleEnv();
		
		Pj1._mapGo.SetActive(true);
		Pj1._dungeon._dungeonUi._pageUi.SetActive(true);
		Pj1._dungeon._userMarkerData._marker.SetActive(true);
		if (Pj1._dungeon.GetThiefEvent() != null && Pj1._dungeon.GetThiefEvent()._isActive)
		{
			Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.SetActive(true);
		}

		Animator animator = Pj1._dungeon._mapCamController.GetCam().GetComponent<Animator>();
		animator.enabled = false;

		Pj1._dungeon.PlayDungeonMusic(true);

		Pj1._dungeon._dungeonUi._dgHandAutoAction.ButtonReflash();

		Pj1._dungeon._tileMapMgr.SetVisibleBackGround(true);
		Pj1._dungeon._tileMapMgr.SetVisibleMap(true);

		Pj1._dungeon._dungeonUi._dgStatChangeAction.ReflashHeroData();
		Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeckState();
	}

	/// <summary>
	/// Searches every node id of the current node for a "battle_start" cinema keyed on _curSeqIdx.
	/// It asserts at most one match across all ids. On a match it activates it as the current child
	/// and returns true.
	/// </summary>
	private bool PlayPreCinema()
	{
		Util.Assert(_curEvent == null);
		DgNode curDgNode = Pj1._dungeon.GetCurNode();
		int seqNo = -1;
		for (int i = 0; i < curDgNode.GetNodeIdCount(); i++)
		{
			ArrayList cinemaIdList = Pj1._dungeon._cinemaTrigger.GetSceneNo(curDgNode.GetNodeId(i), "battle_start", _curSeqIdx);
			if (cinemaIdList.Count > 0)
			{
				Util.Assert(cinemaIdList.Count == 1);
				Util.Assert(seqNo == -1);
				seqNo = (int)cinemaIdList[0];
			}
		}

		if (seqNo != -1)
		{
			_curEvent = new NeCinema(seqNo, NeCinema.CnType.BattlePre, "NeBattle.PlayPreCinema", true, true);
			_curEvent.Activate();
			return (true);
		}

		return (false);
	}

	/// <summary>
	/// Same search as PlayPreCinema but for "battle_end"; the resulting cinema is tagged
	/// BattlePost, and Update advances the sequence index when it ends.
	/// </summary>
	private bool PlayPostCinema()
	{
		Util.Assert(_curEvent == null);
		DgNode curDgNode = Pj1._dungeon.GetCurNode();
		int seqNo = -1;
		for (int i = 0; i < curDgNode.GetNodeIdCount(); i++)
		{
			ArrayList cinemaIdList = Pj1._dungeon._cinemaTrigger.GetSceneNo(curDgNode.GetNodeId(i), "battle_end", _curSeqIdx);
			if (cinemaIdList.Count > 0)
			{
				Util.Assert(cinemaIdList.Count == 1);
				Util.Assert(seqNo == -1);
				seqNo = (int)cinemaIdList[0];
			}
		}

		if (seqNo != -1)
		{
			_curEvent = new NeCinema(seqNo, NeCinema.CnType.BattlePost, "NeBattle.PlayPostCinema", true, true);
			_curEvent.Activate();
			return (true);
		}

		return (false);
	}

	private void ReqBattleStart()
	{
		Util.Assert(_curEvent == null);

		// 戦闘開始。
		DgNode.NodeId nodeId = (DgNode.NodeId)Pj1._dungeon.GetCurNode()._myNodeIdList.ToArray()[0];
		// The reply comes back asynchronously as NodeBattleStartOutput through OnGameEvent; until
		// then the loading page stays visible.
		Pj1.RequestWww("node_battle_start", Protocol.NodeBattleStart.MakeInput(Pj1._dungeon._curTurnNo, nodeId), false);
		Pj1._dungeon._battleLoadingPageGo.SetActive(true);
	}

	private void HandleBattleStartOutput(XmlDocument outputDoc)
	{
		Pj1._dungeon._battleLoadingPageGo.SetActive(false);
		Util.Assert(_curEvent == null);

		XmlNode nodeBattleStart = outputDoc.DocumentElement.SelectSingleNode("./node_battle_start");
		XmlNode battleSequenceNode = nodeBattleStart.SelectSingleNode("./battle_sequence");
		// With total_cnt 3, IsEnd stays false until _curSeqIdx reaches 3.
		_curSeqIdx = System.Convert.ToInt32(battleSequenceNode.Attributes["idx"].Value);
		_totalSeqCnt = System.Convert.ToInt32(battleSequenceNode.Attributes["total_cnt"].Value);

		_curEvent = new NeBattleSeq(nodeBattleStart, _curSeqIdx);
		_curEvent.Activate();
	}

	public override void Update()
	{
		if (_curEvent != null)
		{
			if (_curEvent.IsEnd())
			{
				string nodeEventType = _curEvent.GetNodeEventType();
				// The type and cinema kind are read before Deactivate and nulling, because the
				// branch below needs them after the child is gone.
				NeCinema.CnType cnType = (nodeEventType == "NeCinema") ? (_curEvent as NeCinema)._cntype : NeCinema.CnType.None;

				_curEvent.Deactivate();
				_curEvent = null;

				switch (nodeEventType)
				{
				case "NeCinema":
					if (cnType == NeCinema.CnType.BattlePre)
					{
						ReqBattleStart();
					}
					else if (cnType == NeCinema.CnType.BattlePost)
					{
						// Example with two sequences: after the post cinema of sequence 0 the
						// index becomes 1 (< 2), so the next pre-cinema or request follows. After
						// sequence 1 the index becomes 2 and IsEnd turns true.
						_curSeqIdx++;
						if (_curSeqIdx < _totalSeqCnt)
						{
							if (PlayPreCinema() == false)
							{
								ReqBattleStart();
							}
						}
					}
					else
					{
						Util.Assert(false);
					}
					break;

				case "NeBattleSeq":
					// The chain continues only on a "win" result; the null checks cover a missing
					// battle player or result node.
					if (Pj1._battlePlayer != null
						&& Pj1._battlePlayer._battleEndOutput_battleResultNode != null
						&& Pj1._battlePlayer._battleEndOutput_battleResultNode["result"].FirstChild.Value == "win")
					{
						// When a post cinema plays, the index advance is deferred to its
						// BattlePost branch above.
						if(PlayPostCinema() == false)
						{
							_curSeqIdx++;
							if (_curSeqIdx < _totalSeqCnt)
							{
								if (PlayPreCinema() == false)
								{
									ReqBattleStart();
								}
							}
						}
					}
					else
					{
						// A loss or missing result ends the whole event by forcing the index to
						// the total.
						_curSeqIdx = _totalSeqCnt;
					}
					break;

				default:
					Util.Assert(false);
					break;
				}
			}
		}

		// A child started in the block above also gets its first Update in this same frame.
		if (_curEvent != null)
		{
			_curEvent.Update();
		}
	}

	public override void LateUpdate()
	{
		if (_curEvent != null)
		{
			_curEvent.LateUpdate();
		}
	}

	public override bool IsEnd()
	{
		if (_curSeqIdx >= _totalSeqCnt)
		{
			return (true);
		}
		return (false);
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		bool isHandled = false;

		switch (gameEvent)
		{
		// Returns true only for the battle-start reply; every other event is reported as
		// unhandled.
		case Pj1.GameEvent.NodeBattleStartOutput:
			{
				XmlDocument outputDoc = eventData as XmlDocument;
				HandleBattleStartOutput(outputDoc);
				isHandled = true;
				break;
			}
		}

		return (isHandled);
	}
}
