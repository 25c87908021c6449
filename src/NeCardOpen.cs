/*
 * Requests a card from the server on activation. On the reply it updates user and dice data, adds
 * the card to the deck and fills an empty deck slot with its sprite, name and description. It then
 * animates that slot through _state: it grows from zero scale at the node's screen position,
 * holds, then slides to the slot while shrinking. _state stays none until the reply arrives, so
 * Update does nothing before it. IsEnd needs state none and _time clamped to _moveingTime.
 * Deactivate unregisters and refreshes the deck.
 */
using UnityEngine;
using System.Xml;

/// <summary>
/// カード発見ノードイベント。
/// </summary>
public class NeCardOpen : NodeEvent
{
	private enum CARD_ACTION
	{
        none,
		start,
		idle,
		moveing,
	}

	// メンバ変数。
	private float _time = 0.0f;
	/// <summary>
	/// Set to start only by OnGameEvent, then advanced by Update through idle and moveing back to
	/// none.
	/// </summary>
	private CARD_ACTION _state = CARD_ACTION.none;

	/// <summary>
	/// Durations in seconds. _time is not reset between start and idle, so idle ends when the total
	/// passes 2.0, about 1.7 s after growth ends.
	/// </summary>
	private float _startTime = 0.3f;
	private float _idleTime = 2.0f;	
	private float _moveingTime = 0.1f;
	private float _scale = 1.0f;
	private Vector3 _vStartPos = Vector3.zero;

	// public メソッド。
	public override string GetNodeEventType()
	{
		return ("NeCardOpen");
	}

	public override void Activate()
	{
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
		Pj1.RequestWww("card_acquire", Protocol.CardAcquire.MakeInput(Pj1._dungeon._curTurnNo, Pj1._dungeon.GetCurNode().GetNodeId(0)), true);
	}

	public override void Deactivate()
	{
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeck();
	}

	public override void Update()
	{
		switch(_state)
		{
			case CARD_ACTION.start:				
				_time = _time + Time.deltaTime;
				if (_time >= _startTime) 
				{
					_state = CARD_ACTION.idle;

					Pj1._soundMgr.AddSound("sfx_ui_receive", false);
					Quaternion temp;
					temp = new Quaternion();
					temp.eulerAngles = new Vector3(0.0f, 0.0f, 0.0F);
					Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localRotation = temp;
					Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(_scale, _scale, 1.0f);
				} 
				else 
				{
					// Linear growth: at _time 0.15 of 0.3 the slot is at half of _scale.
					float time = _time / _startTime;
					Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(time * _scale, time * _scale, 1.0f);
				}
				break;
			
			case CARD_ACTION.idle:
				_time = _time + Time.deltaTime;
				if (_time > _idleTime)
				{
					_state = CARD_ACTION.moveing;
					// Reset here so the move phase measures its own 0.1 s.
					_time = 0.0f;
				}
				break;
						
			case CARD_ACTION.moveing:
				_time = _time + Time.deltaTime;
				if (_time >= _moveingTime) 
				{
					// The clamp makes aTime0 exactly 1, so the final position is the slot. It also
					// makes IsEnd's exact equality check succeed.
					_time = _moveingTime;
					_state = CARD_ACTION.none;

					Pj1._soundMgr.AddSound("sfx_acquire", false);
					Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
				}
				float aTime0 = (_time / _moveingTime);
				// A normalized direction times distance × aTime0 gives a straight-line
				// interpolation from _vStartPos to the slot.
				Vector3 vamount = Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotPos() - _vStartPos;
				vamount.Normalize();
				float aMoveLen = Vector3.Distance(Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotPos(), _vStartPos) * aTime0;
				// With _scale 1, the scale runs from 1.5 at aTime0 0 down to 0.5 at aTime0 1. This
				// overwrites the 0.5 set at the end of the phase with the same value.
				float aScale = _scale - 0.5f + (1.0f - aTime0);
				Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localPosition = _vStartPos + vamount * aMoveLen;
				Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(aScale, aScale, 1.0f);
				break;
		}
	}

	public override void LateUpdate()
	{
		// 何もしない。
	}

	public override bool IsEnd()
	{
		if (_state == CARD_ACTION.none && _time == _moveingTime)
		{
			return (true);
		}

		return (false);
	}


	// ゲームイベント発生時に呼ばれるハンドラ。
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		bool isHandled = false;

		switch (gameEvent)
		{
		case Pj1.GameEvent.CardAcquireOutput:
			{
				XmlDocument outputDoc = eventData as XmlDocument;

				XmlNode responseNode = outputDoc.DocumentElement;

				XmlNode userNode = responseNode["user"];
				if(userNode != null)
				{
					// Level is read whenever a user node exists; exp and next_exp are applied only
					// if present.
					GameData._userData._level = System.Convert.ToInt32(userNode["level"].FirstChild.Value);

					if(userNode["exp"] != null)
					{
						GameData._userData._exp = System.Convert.ToInt32(userNode["exp"].FirstChild.Value);
					}
					if(userNode["next_exp"] != null)
					{
						GameData._userData._nextExp = System.Convert.ToInt32(userNode["next_exp"].FirstChild.Value);
					}
				}

				XmlElement diceNode = responseNode["dice"];
				if(diceNode != null)
				{
					string diceListStr = diceNode.FirstChild.Value;
					// The comma-style dice string is parsed into the dungeon's shared dice list.
					Util.GetMarkerDiceList(diceListStr, Pj1._dungeon._diceNoList);
				}

				//新規ドロップ
				Protocol.Common.UpdateCardCntTable(responseNode.SelectNodes("./card_stock/card"));

				XmlNodeList cardNodeList = responseNode.SelectNodes("./card_stock/card");
				uint addId = 0;
				for(int i = 0; i < cardNodeList.Count; i++)
				{
					// The loop leaves the code of the last card element; addId stays 0 if the
					// response has no cards.
					addId = System.Convert.ToUInt32(cardNodeList[i].Attributes["code"].Value);
				}
				ItemData.Item setItem = new ItemData.Item();
				setItem._itemCategory = ItemData.Item.ItemCategory.Card;
				setItem._code = addId;
				// 所持しているカード一覧に保存
				GameData._dungeonData._cardDeck.Add(setItem);


				DgNode dgNode = Pj1._dungeon.GetCurNode();
				//空いているスロットにカードを投入
				_vStartPos = dgNode.GetPos() - Pj1._dungeon._mapCamController.GetCamPos();
				// The slot keeps its own world z so it draws on the UI layer, while x and y come
				// from the node relative to the camera.
				_vStartPos.z = Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.position.z;
				Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().SetActive(true);
				Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localPosition = _vStartPos;
				Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

				// This reads back the item added just above, the deck's last entry.
				ItemData.Item item = GameData._dungeonData._cardDeck[GameData._dungeonData._cardDeck.Count - 1] as ItemData.Item;
				string spriteName = CardUtil.GetCardSpriteName(item._code);
				string cardName = CardUtil.GetCardName(item._code);
				string cardDesc = CardUtil.GetCardDesc(item._code);

				UISprite backSprite = Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotBackground().GetComponent<UISprite>();
				backSprite.spriteName = spriteName;
				Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotName().GetComponent<UILabel>().text = cardName;
				Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotDesc().GetComponent<UILabel>().text = cardDesc;
				backSprite.color = Color.white;
				// Starting the state machine here is what lets Update begin the animation.
				_state = CARD_ACTION.start;

				dgNode.ClearNodeTypeObj();
				isHandled = true;
				break;
			}
		}

		return (isHandled);
	}
}
