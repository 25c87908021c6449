/*
 * Plays the player marker being caught at a temple node. It halves the carried cherries, knocks
 * the marker back along its last move while the Captured animation runs, then asks the server for
 * new dice. Activate sets up the timing and the cherry loss. Update drives the knockback and the
 * count-down label until the animation ends, then sends the gargoyle request. The reply handler
 * refills the dice lists and ends the event. Deactivate reads the refreshed dice list, so it
 * depends on that reply having arrived.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class NeTempleMonsterUserCatch : NodeEvent
{
	private const float DamageTime = 2f;
	/// <summary>
	/// True from Activate until the animation ends; Update does nothing while it is false.
	/// </summary>
	private bool _damageFlag;
	private MarkerMove _markerMove;
	/// <summary>
	/// Starts as the Captured animation length and is then shortened by ProcessCherryDown to the
	/// count-down duration.
	/// </summary>
	private float _downActionMaxTime;
	private float _downActionTimer;
	private float _captureAniDur;
	private float _captureAniEndTime;
	private bool _isEnd;
	/// <summary>
	/// Cherry totals before and after the loss. Both stay 0 when ProcessCherryDown takes nothing,
	/// which keeps Update from animating the label.
	/// </summary>
	private int _oldCherryCount;
	private int _curCherryCount;
	
	private UILabel cherryCountLabel;

	public NeTempleMonsterUserCatch() : base()
	{
	}

	private Vector3 _prePosition = Vector3.zero;

	private Vector3 _catchDiraction = Vector3.zero;


	public override string GetNodeEventType()
	{
		return "NeTempleMonsterUserCatch";
	}

	public override void Activate()
	{
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(this.OnGameEvent));
		SkeletonAnimation skeletonAnimation = Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>();

		_captureAniDur = Ani.GetDur(skeletonAnimation, "Captured", 0f);
		_captureAniEndTime = Time.time + _captureAniDur;
		_downActionMaxTime = _captureAniDur;
		DgNode nextNode = Pj1._dungeon._userMarkerData.GetCurNode();
		// The catch direction is the unit vector from the first previous node to the node the
		// marker stands on, so at least one previous node must exist.
		DgNode curNode = nextNode.GetPrevNodeList()[0] as DgNode;
		_catchDiraction = nextNode.GetPos() - curNode.GetPos();
		_catchDiraction.Normalize();
		_prePosition = Pj1._dungeon._userMarkerData._marker.transform.position;
		Ani.Play(skeletonAnimation, "Captured", null, null);
		this._damageFlag = true;
		cherryCountLabel = Pj1._dungeon._dungeonUi._cherryCountGo.GetComponent<UILabel>();
		
		// Must run after _downActionMaxTime is set above, because it caps the count-down duration
		// by the animation length.
		this.ProcessCherryDown();
	}

	public override void Deactivate()
	{
		Pj1._gameMgr.UnregisterGameEventHandler(this);


		_damageFlag = false;
		Pj1._dungeon._userMarkerDamage = true;
		// Uses the first entry of the dice list refilled by the gargoyle reply, so that list must
		// not be empty here.
		int diceNo = (int)Pj1._dungeon._diceNoList[0];
		diceNo = Util.GetExtractDice(diceNo);
		Pj1._dungeon._diceControlList.Add(0);
		Pj1._dungeon._dungeonUi._dgDiceControlAction._nextMoveCount = diceNo;
	}

	public override void Update()
	{

		if (_damageFlag)
		{
			if (Time.time >= _captureAniEndTime)
			{
				// On the first frame past the animation end, the marker snaps to the full
				// knockback distance, the loss effect is hidden and the gargoyle request is sent
				// once, since _damageFlag is cleared.
				Vector3 newPosition = _prePosition + (_catchDiraction * Pj1._dungeon._dungeonUi._cpDungeonPlayData._userCatchMoveDistance);
				Pj1._dungeon._userMarkerData._marker.transform.position = newPosition;
				_damageFlag = false;
				Pj1._dungeon._dungeonUi._cherryDownGo.SetActive(false);
				Pj1._dungeon._dungeonUi.UpdateBootyCount();

				Pj1.RequestWww("dailydungeon_gargoyle", Protocol.DailyDungeonGargoyle.MakeInput(Pj1._dungeon.GetCurNode().GetNodeId()));

			}
			else
			{
				// distanceRate is the elapsed fraction of the animation, raised to the configured
				// acceleration power. For example, with a 2 s animation and 1 s left the fraction
				// is 0.5, and a power of 2 moves the marker 0.25 of the full distance.
				float distanceRate = 1f - ((_captureAniEndTime - Time.time) / _captureAniDur);
				distanceRate = Mathf.Pow(distanceRate, Pj1._dungeon._dungeonUi._cpDungeonPlayData._userCatchAcc);
				Vector3 newPosition = _prePosition + ((_catchDiraction * (Pj1._dungeon._dungeonUi._cpDungeonPlayData._userCatchMoveDistance * distanceRate)));
				// Keeps the previous position instead of writing a NaN coordinate.
				if (!float.IsNaN(newPosition.x) && !float.IsNaN(newPosition.y) && !float.IsNaN(newPosition.z))
				{
					Pj1._dungeon._userMarkerData._marker.transform.position = newPosition;
				}

				if (_oldCherryCount > 1)
				{
					_downActionTimer += Time.deltaTime;
					float timeRate = 1;
					if (_downActionTimer < _downActionMaxTime)
					{
						timeRate = _downActionTimer/_downActionMaxTime;
					}
					else
					{
						Pj1._dungeon._dungeonUi._cherryDownGo.SetActive(false);
					}

					// The label counts from the old total toward the new one, truncated toward
					// zero. For example, old 10, new 5 and half the duration gone give (int)(-2.5)
					// = -2 and show 8. Once the timer reaches the duration the rate stays 1 and
					// the new total is shown.
					int current = (int)((_curCherryCount-_oldCherryCount) * timeRate);
					cherryCountLabel.text = string.Format("{0}", (_oldCherryCount+current));
				}

				
			}
		}
	}

	public override void LateUpdate()
	{
	}

	public override bool IsEnd()
	{
		return _isEnd;
	}

	//==================================================
	// private function
	//==================================================
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		bool isHandled = false;
		switch (gameEvent)
		{
				
		case Pj1.GameEvent.DailyDungeonGargoyle:
		{
			XmlDocument xmlDocument = eventData as XmlDocument;
			XmlNode responseNode = xmlDocument.DocumentElement;
			Pj1._dungeon._diceNoList.Clear();
			XmlNode diceNode = responseNode.SelectSingleNode("./dailydungeon_gargoyle/dice");
			// The dice text is parsed by Util into the dungeon's dice list, which was cleared just
			// before.
			string diceInfo = diceNode.InnerText;
			Util.GetMarkerDiceList(diceInfo, Pj1._dungeon._diceNoList);
			XmlNode gargoyleNode = responseNode.SelectSingleNode("./dailydungeon_gargoyle/dice_gargoyle");
			if (gargoyleNode != null)
			{
				string gargoyleDice = gargoyleNode.InnerText;
				Pj1._dungeon.GetTempleMonsterEventData()._diceNoList.Clear();
				// Each character of the gargoyle dice text is one die value, and a non-digit
				// character makes Convert.ToInt32 throw. The index restarts at 0 so the new list
				// is read from its start.
				for (int i = 0; i < gargoyleDice.Length; i++)
				{
					string charNumber = gargoyleDice[i].ToString();
					int number = Convert.ToInt32(charNumber);
					Pj1._dungeon.GetTempleMonsterEventData()._diceNoList.Add(number);
				}
				Pj1._dungeon.GetTempleMonsterEventData()._curDiceNoIdx = 0;
			}            
			
			isHandled = true;
			_isEnd = true;
			break;
		}
			
		}
		return isHandled;
	}

	private void ProcessCherryDown()
	{
		// Runs only when some cherry category holds more than one. Each category keeps the
		// rounded-up half and loses the rest; e.g. 5 keeps 3 and loses 2, while 1 keeps 1 and
		// loses 0.
		if (GameData._dungeonData._totalcherryIntCount > 1 ||
		    GameData._dungeonData._totalcherrySpdCount > 1 ||
		    GameData._dungeonData._totalcherrySprCount > 1 ||
		    GameData._dungeonData._totalcherryStrCount > 1 ||
		    GameData._dungeonData._totalcherryVitCount > 1 ||
		    GameData._dungeonData._totalcherryExp1Count > 1)
		{
			int intCount = Mathf.CeilToInt(GameData._dungeonData._totalcherryIntCount * 0.5f);
			int spdCount = Mathf.CeilToInt(GameData._dungeonData._totalcherrySpdCount * 0.5f);
			int sprCount = Mathf.CeilToInt(GameData._dungeonData._totalcherrySprCount * 0.5f);
			int strCount = Mathf.CeilToInt(GameData._dungeonData._totalcherryStrCount * 0.5f);
			int vitCount = Mathf.CeilToInt(GameData._dungeonData._totalcherryVitCount * 0.5f);
			int exp1Count = Mathf.CeilToInt(GameData._dungeonData._totalcherryExp1Count * 0.5f);

			int downIntCount = GameData._dungeonData._totalcherryIntCount - intCount;
			int downSpdCount = GameData._dungeonData._totalcherrySpdCount - spdCount;
			int downSprCount = GameData._dungeonData._totalcherrySprCount - sprCount;
			int downStrCount = GameData._dungeonData._totalcherryStrCount - strCount;
			int downVitCount = GameData._dungeonData._totalcherryVitCount - vitCount;
			int downExp1Count = GameData._dungeonData._totalcherryExp1Count - exp1Count;
			
			int downCount = downIntCount + downSpdCount + downSprCount + downStrCount + downVitCount + downExp1Count;
			
			_oldCherryCount = GameData._dungeonData._totalCherryCount;
			
			GameData._dungeonData._totalCherryCount = 0;
			
			GameData._dungeonData._totalcherryIntCount = 0;
			GameData._dungeonData._totalcherrySpdCount = 0;
			GameData._dungeonData._totalcherrySprCount = 0;
			GameData._dungeonData._totalcherryStrCount = 0;
			GameData._dungeonData._totalcherryVitCount = 0;
			GameData._dungeonData._totalcherryExp1Count = 0;

			// Cherry prizes are gathered first and removed in a second loop, because removing
			// entries while indexing forward through the same list would skip some.
			List<Prize> tempList = new List<Prize>();
			for (int i = 0; i < GameData._dungeonData.GetAcqPrizeList().Count; i++)
			{
				Prize data = GameData._dungeonData.GetAcqPrizeList()[i] as Prize;
				if (data.isCherry())
				{
					tempList.Add(data);
				}
			}

			for (int i = 0; i < tempList.Count; i++)
			{
				GameData._dungeonData.GetAcqPrizeList().Remove(tempList[i]);
			}

			// Categories are re-added with their kept counts only. Since _totalCherryCount was
			// zeroed above, _curCherryCount reads whatever these AddAcqPrize calls put back.
			if (intCount > 0)
			{
				Prize prize = new Prize();
				
				prize.SetCherry("int", intCount);
				
				GameData._dungeonData.AddAcqPrize(prize);
			}
			
			if (spdCount > 0)
			{
				Prize prize = new Prize();
				
				prize.SetCherry("spd", spdCount);
				
				GameData._dungeonData.AddAcqPrize(prize);
			}
			
			if (sprCount > 0)
			{
				Prize prize = new Prize();
				
				prize.SetCherry("spr", sprCount);
				
				GameData._dungeonData.AddAcqPrize(prize);
			}
			
			if (strCount > 0)
			{
				Prize prize = new Prize();
				
				prize.SetCherry("str", strCount);
				
				GameData._dungeonData.AddAcqPrize(prize);
			}
			
			if (vitCount > 0)
			{
				Prize prize = new Prize();
				
				prize.SetCherry("vit", vitCount);
				
				GameData._dungeonData.AddAcqPrize(prize);
			}
			
			if (exp1Count > 0)
			{
				Prize prize = new Prize();
				
				prize.SetCherry("exp", exp1Count);
				
				GameData._dungeonData.AddAcqPrize(prize);
			}

			_curCherryCount = GameData._dungeonData._totalCherryCount;

			
			int fxIdx = Pj1._fxMgr.PlayFx("Effect/MarkerLossCherry", Pj1._dungeon._userMarkerData._marker.transform, Vector3.zero);
			GameObject fxGo = Pj1._fxMgr.GetFx(fxIdx);
			tk2dTextMesh textMesh = fxGo.GetComponent<tk2dTextMesh>();

			// When the marker is mirrored by a negative x scale, the text's x scale is negated
			// too, so the number is not shown reversed.
			if ( Pj1._dungeon._userMarkerData._marker.transform.localScale.x < 0 )
			{
				textMesh.scale = new Vector3( -1f * textMesh.scale.x , textMesh.scale.y, textMesh.scale.z );
			}

			textMesh.text = string.Format("-{0}", downCount);

			Pj1._dungeon._dungeonUi._cherryDownGo.SetActive(true);

			// The count-down lasts 0.1 s per lost cherry, capped at the Captured animation length.
			// For example, 8 lost gives 0.8 s, cut to 0.6 s if the animation is 0.6 s.
			float downDuration = (_oldCherryCount - _curCherryCount)*0.1f;
			if (downDuration > _downActionMaxTime)
			{
				downDuration = _downActionMaxTime;
			}
			_downActionMaxTime = downDuration;

			int down_fxIdx = Pj1._fxMgr.PlayFx("Effect/Node_CherryDrop", Pj1._dungeon._userMarkerData._marker.transform, Vector3.zero);
			GameObject down_fxGo = Pj1._fxMgr.GetFx(down_fxIdx);
			SkeletonAnimation down_aniAssist = down_fxGo.GetComponent<SkeletonAnimation>();

			// Losses of exactly 1 to 5 pick a matching drop animation; any other difference,
			// including 0, plays DropMax.
			switch ((_oldCherryCount - _curCherryCount))
			{
			case 1:
				Ani.Play(down_aniAssist, "Drop1", null, null);
				break;

			case 2:
				Ani.Play(down_aniAssist, "Drop2", null, null);
				break;

			case 3:
				Ani.Play(down_aniAssist, "Drop3", null, null);
				break;

			case 4:
				Ani.Play(down_aniAssist, "Drop4", null, null);
				break;

			case 5:
				Ani.Play(down_aniAssist, "Drop5", null, null);
				break;

			default:
				Ani.Play(down_aniAssist, "DropMax", null, null);
				break;
			}
		}
	}
}
