/*
 * Runs a card use from the dungeon hand in two phases. Activate opens a picker for the
 * free_shuffle, revive or select_card codes. Update waits until every picker is closed and reads
 * the choice. It then either cancels, or plays the use animation and removes the card from the
 * deck; on a later frame, once the event card animation is hidden, it sends the card_use request.
 * OnGameEvent, registered in Init, applies the CardUseOutput reply (card count, hero HP/SP with
 * stat animations, a chosen card, dice, movement and a thief event) and then clears the active
 * flag.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class DgCardUseAction : DgCardUseActionBase
{
	/// <summary>
	/// Set by Activate and cleared by Update once the picker choice is read. Unlike the base
	/// _isActive, it does not cover the wait for the server reply.
	/// </summary>
	private bool _active;
	private uint _useCardCode;
	private uint _selectCardCode;
	/// <summary>
	/// True from the frame the card is consumed until the request goes out; Update clears it as
	/// soon as it sends, so each use sends one request.
	/// </summary>
	private bool _send;
	private int _useCardIdx = -1;
	/// <summary>
	/// Choice read from the picker. It stays -1 when the card has no picker or the picker was
	/// cancelled, and it is sent as the request parameter.
	/// </summary>
	private int _sendParam = -1;
	private Vector3 _usePosition = Vector3.zero;

	public DgCardUseAction()
	{
	}

	public override void Init()
	{
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(OnGameEvent));
	}

	public override void Uninit()
	{
		Pj1._gameMgr.UnregisterGameEventHandler(this);
	}

	/// <summary>
	/// useCardIdx must index GameData._dungeonData._cardDeck. For codes with no picker nothing
	/// opens, so the next Update goes straight to sending with parameter -1.
	/// </summary>
	public override void Activate(int useCardIdx, Vector3 position)
	{
		_isActive = true;
		_active = true;
		_send = false;
		_sendParam = -1;
		_useCardIdx = useCardIdx;
		ItemData.Item card = GameData._dungeonData._cardDeck[_useCardIdx] as ItemData.Item;
		_usePosition = position;
		switch (card._code)
		{
		case 12: // free_shuffle
			Pj1._dungeon._cardFreeDiceUi.Activate();
			break;
		case 9: // revive
			Pj1._dungeon._cardReviveUi.Activate();
			break;
		case 14: // select_card
			Pj1._dungeon._cardSelectUi.Activate();
			break;
		default:
			break;
		}
	}

	public override void Update()
	{
		// 能動的な強化カードの演出故に、演出終了まで待ってから通信する
		if (_send && !Pj1._dungeon._dungeonUi._dgCardDeckAction._dgOperationCard_event.activeSelf)
		{
			// Sends the current node id, the card code as a string and the picker choice.
			Pj1.RequestWww("card_use", Protocol.CardUse.MakeInput(Pj1._dungeon.GetCurNode().GetNodeId(0), _useCardCode.ToString(), _sendParam), true);
			_send = false;
		}
		
		// Runs once per Activate. This block comes after the send block, so a card consumed in
		// this frame is sent no earlier than the next Update. _active is cleared at the end
		// whether or not the use was cancelled.
		if (_active && 
		    !Pj1._dungeon._cardFreeDiceUi.isActive() && 
		    !Pj1._dungeon._cardReviveUi.isActive() &&
		    !Pj1._dungeon._cardSelectUi.isActive())
		{
			// Reads the card again by the stored index, so the deck order must not have changed
			// since Activate.
			ItemData.Item card = GameData._dungeonData._cardDeck[_useCardIdx] as ItemData.Item;
			_sendParam = -1;
			_send = true;
			_useCardCode = card._code;
			switch (card._code)
			{
			case 12: // free_shuffle
				// A return of -1 from these ...Clear getters is treated as cancellation and stops
				// the send.
				_sendParam = Pj1._dungeon._cardFreeDiceUi.GetDiceIndexClear();
				if (_sendParam == -1)
				{
					_send = false; // Cancel
				}
				break;
			case 9: // revive
				_sendParam = Pj1._dungeon._cardReviveUi.GetReviveHeroIdClear();
				if (_sendParam == -1)
				{
					_send = false; // Cancel
				}
				break;
			case 14: // select_card
				_sendParam = Pj1._dungeon._cardSelectUi.GetSelectCardIdClear();
				if (_sendParam == -1)
				{
					_selectCardCode = 0;
					_send = false; // Cancel
				}
				else
				{
					// Kept so that OnGameEvent can add the chosen card to the hand after the
					// reply; for example, a choice of 7 becomes card code 7.
					_selectCardCode = (uint)_sendParam;
				}
				break;
			default:
				break;
			}

			if (_send)
			{
				// 強化カードの使用に入ったら強化カードを消す
				Pj1._dungeon._dungeonUi._dgCardDeckAction.UseCardAction(_useCardCode, _usePosition);
				// The card leaves the hand before the reply arrives. UpdateCardDeck then closes
				// the gap, and the owned count is lowered later in OnGameEvent.
				GameData._dungeonData._cardDeck.Remove(card);
				//デッキ詰め
				Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeck();
			}
			else
			{
				// A cancelled use clears the base flag, so OnGameEvent will ignore any later
				// CardUseOutput.
				Deactivate();
			}

			_active = false;
		}
	}

	/// <summary>
	/// Returns false while inactive or for other events, and true when it handled CardUseOutput.
	/// eventData is used as the reply's XML node.
	/// </summary>
	private bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (!IsActive())
		{
			return false;
		}
		
		bool result = false;
		
		switch (gameEvent)
		{
		case Pj1.GameEvent.CardUseOutput:
			result = true;

			XmlNode root = eventData as XmlNode;
			// カードの消費を反映しておく
			if (GameData._itemData._cardCntTable.ContainsKey(_useCardCode))
			{
				// Lowers the owned count for the used code by one (3 becomes 2). Codes missing
				// from the table are left alone.
				int cardCnt = (int)GameData._itemData._cardCntTable[_useCardCode];
				cardCnt--;
				GameData._itemData._cardCntTable[_useCardCode] = cardCnt;
			}
		
			// ヒーローのHP・SP更新
			XmlNodeList heroList = root.SelectNodes("./heroes/hero");
			// These are keyed by the hero's slot index in the team's _dpHeroList, which the
			// stat-change animations take. Heroes not in that list get their values updated but
			// are not animated.
			Dictionary<int, HeroData.Hero> cureHeroList = new Dictionary<int, HeroData.Hero>();
			Dictionary<int, int> preHpList = new Dictionary<int, int>();
			Dictionary<int, HeroData.Hero> cheerHeroList = new Dictionary<int, HeroData.Hero>();
			Dictionary<int, int> preSpList = new Dictionary<int, int>();
			foreach (XmlNode node in heroList)
			{
				uint heroId = System.Convert.ToUInt32(node.Attributes["id"].Value);
				HeroData.Hero hero = GameData._heroData.GetHeroData(heroId);
				// The old HP and SP are captured before being overwritten, so that rises can be
				// detected below.
				int preHp = hero._hp;
				int preSp = hero._sp;
				hero._hp = System.Convert.ToInt32(node.Attributes["hp"].Value);
				hero._hpMax = System.Convert.ToInt32(node.Attributes["hp_max"].Value);
				// Class types 1 and 2 take the sp attribute when it is present; otherwise mp is
				// used if present. With neither attribute, SP keeps its old value.
				if ((hero._classType == 1 || hero._classType == 2) && node.Attributes["sp"] != null)
				{
					hero._sp = System.Convert.ToInt32(node.Attributes["sp"].Value);
				}
				else if (node.Attributes["mp"] != null)
				{
					hero._sp = System.Convert.ToInt32(node.Attributes["mp"].Value);
				}
				if (hero._hp > preHp)
				{
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for (int i = 0; i < team._dpHeroList.Count; i++)
					{
						TeamData.Team.DpHero dpHero = team._dpHeroList[i];
						HeroData.Hero dpHeroData = GameData._heroData.GetHeroData(dpHero._id);
						if (dpHeroData == hero)
						{
							// The slot is found by comparing hero objects. Add throws if two hero
							// entries resolve to the same slot.
							cureHeroList.Add(i, hero);
							preHpList.Add(i, preHp);
							break;
						}
					}
				}
				if (hero._sp > preSp)
				{
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for (int i = 0; i < team._dpHeroList.Count; i++)
					{
						TeamData.Team.DpHero dpHero = team._dpHeroList[i];
						HeroData.Hero dpHeroData = GameData._heroData.GetHeroData(dpHero._id);
						if (dpHeroData == hero)
						{
							cheerHeroList.Add(i, hero);
							preSpList.Add(i, preSp);
							break;
						}
					}
				}
			}
			
			// 強化カードによるステータス変化
			bool foundRevive = false;
			// Any healed hero whose HP was 0 beforehand turns the whole HP animation into a
			// revive.
			foreach (KeyValuePair<int, int> item in preHpList)
			{
				if (item.Value == 0)
				{
					foundRevive = true;
					break;
				}
			}
			if (foundRevive)
			{
				Pj1._dungeon._dungeonUi._dgStatChangeAction.Activate("revive");
				foreach (KeyValuePair<int, HeroData.Hero> item in cureHeroList)
				{
					// Passes HP as a truncated percent of max; for example, 45 of 150 gives 30.
					Pj1._dungeon._dungeonUi._dgStatChangeAction.ReviveAction(item.Key, (int)((float)item.Value._hp / item.Value._hpMax * 100));
				}
			}
			else if (cureHeroList.Count > 0)
			{
				Pj1._dungeon._dungeonUi._dgStatChangeAction.Activate("hp");
				foreach (KeyValuePair<int, HeroData.Hero> item in cureHeroList)
				{
					Pj1._dungeon._dungeonUi._dgStatChangeAction.CureAction(item.Key, preHpList[item.Key], item.Value._hp);
				}
			}
			// This is checked apart from the HP branch, so an SP rise is animated even when HP
			// also rose.
			if (cheerHeroList.Count > 0)
			{
				Pj1._dungeon._dungeonUi._dgStatChangeAction.Activate("sp");
				foreach (KeyValuePair<int, HeroData.Hero> item in cheerHeroList)
				{
					Pj1._dungeon._dungeonUi._dgStatChangeAction.CheerAction(item.Key, preSpList[item.Key], item.Value._sp);
				}
			}
			
			// 強化カード(セレクト系)の効果
			if (_selectCardCode != 0)
			{
				// Builds a new card item with the code picked in select_card and appends it to the
				// hand. The code is then reset so the card is added only once.
				ItemData.Item card = new ItemData.Item();
				card._itemCategory = ItemData.Item.ItemCategory.Card;
				card._code = _selectCardCode;	
				// 手持ちに追加
				GameData._dungeonData._cardDeck.Add(card);						
				_selectCardCode = 0;
			}
			
			// サイコロの目
			if (root["dice"] != null)
			{
				string diceNo = root["dice"].FirstChild.Value;
				// The dice text goes to Util.GetMarkerDiceList together with the dungeon's dice
				// list; this handler does not clear the list first.
				Util.GetMarkerDiceList(diceNo, Pj1._dungeon._diceNoList);
			}
			
			// 移動カウント
			if (root["move"] != null)
			{
				int moveCount = System.Convert.ToInt32(root["move"].FirstChild.Value);
				// The first die, passed through GetExtractDice with 0, must equal the server's
				// move count. The state must be DiceCastWaiting, because it is cast to
				// DgDiceCastWaitingState and told to cast.
				int diceNo = (int)Pj1._dungeon._diceNoList[0];
				diceNo = Util.GetExtractDice(diceNo, 0); // 強化カード「フリーシャッフル」
				Util.Assert(diceNo == moveCount, "Error");
				Util.Assert(Pj1._dungeon._curState.GetStateType() == DgState.Type.DiceCastWaiting, "Error");
				DgDiceCastWaitingState state = Pj1._dungeon._curState as DgDiceCastWaitingState;
				Pj1._dungeon._dungeonUi._dgDiceControlAction._nextMoveCount = diceNo;
				int control = 0;	// サイコロは通常制御
				Pj1._dungeon._diceControlList.Add(control);
				state.HandleCast();
			}
			
			// 泥棒イベント
			if (root["thief_event"] != null)
			{
				XmlNode thiefEvent = root.SelectSingleNode("./thief_event/thief");
				// The thief's new HP must be below its current HP, with an unchanged max, before
				// it is stored.
				int hp = System.Convert.ToInt32(thiefEvent.Attributes["hp"].Value);
				int hpMax = System.Convert.ToInt32(thiefEvent.Attributes["hp_max"].Value);
				Util.Assert(hp < Pj1._dungeon.GetThiefEvent()._hp, "Error");
				Util.Assert(hpMax == Pj1._dungeon.GetThiefEvent()._hpMax, "Error");
				Pj1._dungeon.GetThiefEvent()._hp = hp;

				if (thiefEvent.Attributes["dice"] != null)
				{
					Pj1._dungeon.GetThiefEvent()._diceNoList.Clear();
					string diceNo = thiefEvent.Attributes["dice"].Value;
					// Each character of the dice attribute is one die ("352" gives 3, 5, 2). The
					// index is reset so the thief starts from the first die.
					for (int i = 0; i < diceNo.Length; i++)
					{
						string s = diceNo[i].ToString();
						int dice = System.Convert.ToInt32(s);
						Pj1._dungeon.GetThiefEvent()._diceNoList.Add(dice);
					}
					Pj1._dungeon.GetThiefEvent()._curDiceNoIdx = 0;
				}
				else
				{
					// When no new dice come back, the thief must be at 0 HP.
					Util.Assert(hp == 0, "Error");
				}

				Pj1._dungeon.SetEditDungeonState(DgState.Type.NodeEvent);
				DgNodeEventState state = Pj1._dungeon._curState as DgNodeEventState;
				if (Pj1._dungeon.GetThiefEvent()._hp > 0)
				{
					// Inserting at indices 0 to 3 puts these ahead of anything already queued:
					// camera move, card catch, eat, then move while the thief still has HP.
					state._nodeEventQueue.Insert(0, new NeCamMove(state));
					state._nodeEventQueue.Insert(1, new NeThiefCardCatch());
					state._nodeEventQueue.Insert(2, new NeThiefEat());
					state._nodeEventQueue.Insert(3, new NeThiefMove());
				}
				else
				{
					Util.Assert(Pj1._dungeon.GetThiefEvent()._hp == 0, "Error");
					// A thief at 0 HP disappears instead of moving.
					state._nodeEventQueue.Insert(0, new NeCamMove(state));
					state._nodeEventQueue.Insert(1, new NeThiefCardCatch());
					state._nodeEventQueue.Insert(2, new NeThiefEat());
					state._nodeEventQueue.Insert(3, new NeThiefDisappear());
				}
				state.CustomActivate();
			}			
			
			//デッキ詰め
			Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeck();

			// Cleared last, after every effect of the reply, so only one reply is handled per
			// Activate.
			Deactivate();
			
			break;
		}
		
		return result;
	}
}
