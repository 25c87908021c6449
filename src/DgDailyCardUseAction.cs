/*
 * Daily-dungeon card-use flow. Activate opens the free_shuffle, revive or select_card picker.
 * Update reads the choice and consumes the card, then sends dailydungeon_card_use with the turn
 * number, node id, card code and choice once the event card animation is hidden. OnGameEvent
 * handles DailyDungeonCardUseOutput, reading everything under a dailydungeon_card_use element: it
 * lowers the card count, replaces the dice list, updates hero HP/SP with at most one stat
 * animation, adds a chosen card and starts movement.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class DgDailyCardUseAction : DgCardUseActionBase
{
	/// <summary>
	/// Flag for the picker-wait phase: set in Activate and cleared once Update reads the choice.
	/// The base _isActive lasts until the reply is handled.
	/// </summary>
	private bool _active;
	private uint _useCardCode;
	private uint _selectCardCode;
	private bool _send;
	private int _useCardIdx = -1;
	private int _sendParam = -1;
	private Vector3 _usePosition = Vector3.zero;

	public DgDailyCardUseAction()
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
	/// useCardIdx must index the current hand. Codes with no picker send parameter -1 on the next
	/// Update.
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
		// 演出終了まで待ってから通信する
		if (_send && !Pj1._dungeon._dungeonUi._dgCardDeckAction._dgOperationCard_event.activeSelf)
		{
			// Unlike card_use, this request carries the turn number and sends the card code as a
			// number.
			Pj1.RequestWww("dailydungeon_card_use", Protocol.DailyDungeonCardUse.MakeInput(Pj1._dungeon._curTurnNo, Pj1._dungeon.GetCurNode().GetNodeId(0), _useCardCode, _sendParam), true);
			_send = false;
		}
		
		// Evaluated after the send block, so a use confirmed in this frame is sent on a later
		// Update.
		if (_active && 
		    !Pj1._dungeon._cardFreeDiceUi.isActive() && 
		    !Pj1._dungeon._cardReviveUi.isActive() &&
		    !Pj1._dungeon._cardSelectUi.isActive())
		{
			ItemData.Item card = GameData._dungeonData._cardDeck[_useCardIdx] as ItemData.Item;
			_sendParam = -1;
			_send = true;
			_useCardCode = card._code;
			switch (card._code)
			{
			case 12: // free_shuffle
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
				// The choice is stored before the -1 check; on cancel it is reset to 0, so nothing
				// is added to the hand later.
				_selectCardCode = (uint)_sendParam;
				if (_sendParam == -1)
				{
					_selectCardCode = 0;
					_send = false; // Cancel
				}
				break;
			default:
				break;
			}

			if (_send)
			{
				// 強化カードの使用に入ったら強化カードを消す
				Pj1._dungeon._dungeonUi._dgCardDeckAction.UseCardAction(_useCardCode, _usePosition);
				// The card leaves the hand as soon as the use is confirmed, before the server
				// answers.
				GameData._dungeonData._cardDeck.Remove(card);
				//デッキ詰め
				Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeck();
			}
			else
			{
				// Cancelling clears the base flag, so OnGameEvent ignores replies from then on.
				Deactivate();
			}

			_active = false;
		}
	}

	/// <summary>
	/// Returns true only when it handled DailyDungeonCardUseOutput while active.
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
		case Pj1.GameEvent.DailyDungeonCardUseOutput:
			result = true;

			XmlNode root = eventData as XmlNode;
			// カードの消費を反映しておく
			if (GameData._itemData._cardCntTable.ContainsKey(_useCardCode))
			{
				// Lowers the owned count by one (2 becomes 1), and only for codes present in the
				// table.
				int cardCnt = (int)GameData._itemData._cardCntTable[_useCardCode];
				cardCnt--;
				GameData._itemData._cardCntTable[_useCardCode] = cardCnt;
			}
			
			// サイコロの目
			Pj1._dungeon._diceNoList.Clear();
			// The dice list is cleared first so it holds only this reply's dice. The dice element
			// is read without a null check, so the reply is expected to carry it.
			XmlNode subNode = root.SelectSingleNode("./dailydungeon_card_use/dice");
			string diceNo = subNode.InnerText;
			Util.GetMarkerDiceList(diceNo, Pj1._dungeon._diceNoList);

			// ヒーローのHP・SP
			XmlNodeList heroList = root.SelectNodes("./dailydungeon_card_use/heroes/hero");
			// Keyed by team slot index for the stat animations. Heroes outside _dpHeroList get
			// their values updated but no animation.
			Dictionary<int, HeroData.Hero> cureHeroList = new Dictionary<int, HeroData.Hero>();
			Dictionary<int, int> preHpList = new Dictionary<int, int>();
			Dictionary<int, HeroData.Hero> cheerHeroList = new Dictionary<int, HeroData.Hero>();
			Dictionary<int, int> preSpList = new Dictionary<int, int>();
			foreach (XmlNode node in heroList)
			{
				uint heroId = System.Convert.ToUInt32(node.Attributes["id"].Value);
				HeroData.Hero hero = GameData._heroData.GetHeroData(heroId);
				int preHp = hero._hp;
				int preSp = hero._sp;
				hero._hp = System.Convert.ToInt32(node.Attributes["hp"].Value);
				hero._hpMax = System.Convert.ToInt32(node.Attributes["hp_max"].Value);
				// Class types 1 and 2 read sp when it is present; otherwise mp is used if present.
				// With neither, SP stays as it was.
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
							// The slot is found by comparing the hero objects returned by
							// GetHeroData.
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
			// Any healed hero that had 0 HP makes this a revive animation.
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
					// Percent of max HP, truncated: 45 of 150 gives 30.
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
			else if (cheerHeroList.Count > 0)
			{
				// One stat animation plays per reply, in priority revive, then HP, then SP. An SP
				// rise is shown only when no hero's HP rose.
				Pj1._dungeon._dungeonUi._dgStatChangeAction.Activate("sp");
				foreach (KeyValuePair<int, HeroData.Hero> item in cheerHeroList)
				{
					Pj1._dungeon._dungeonUi._dgStatChangeAction.CheerAction(item.Key, preSpList[item.Key], item.Value._sp);
				}
			}
			
			// 強化カード(セレクト系)の効果
			if (_selectCardCode != 0)
			{
				// Adds the select_card choice to the hand as a new card, then clears the code so
				// the card is not added twice.
				ItemData.Item card = new ItemData.Item();
				card._itemCategory = ItemData.Item.ItemCategory.Card;
				card._code = _selectCardCode;	
				// 手持ちに追加
				GameData._dungeonData._cardDeck.Add(card);						
				_selectCardCode = 0;
			}
			
			// 移動カウント
			XmlNode moveNode = root.SelectSingleNode("./dailydungeon_card_use/move");
			// With a move element, the first die after GetExtractDice(..., 0) must match the move
			// count, and the state must be DiceCastWaiting. The count becomes the next move, and a
			// cast runs with control 0.
			if (moveNode != null)
			{
				int moveCount = System.Convert.ToInt32(moveNode.FirstChild.Value);
				int diceNo2 = (int)Pj1._dungeon._diceNoList[0];
				diceNo2 = Util.GetExtractDice(diceNo2, 0); // 強化カード「フリーシャッフル」
				Util.Assert(diceNo2 == moveCount, "Error");
				Util.Assert(Pj1._dungeon._curState.GetStateType() == DgState.Type.DiceCastWaiting, "Error");
				DgDiceCastWaitingState state = Pj1._dungeon._curState as DgDiceCastWaitingState;
				Pj1._dungeon._dungeonUi._dgDiceControlAction._nextMoveCount = diceNo2;
				int control = 0;
				Pj1._dungeon._diceControlList.Add(control);
				state.HandleCast();
			}
			
			//デッキ詰め
			Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeck();

			// Cleared after every effect, so only one reply is handled per Activate.
			Deactivate();
			
			break;
		}
		
		return result;
	}
}
