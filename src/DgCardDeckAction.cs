/// <summary>
/// Drives a row of up to six card slots on a dungeon screen. It looks up the slot objects once,
/// fills them from the dungeon card deck, tints the cards that cannot be used, and animates the row
/// between a small resting layout and an enlarged spread. Init must run first, because every other
/// method reads the slot lists it fills by index. SetCardCount, also reached through
/// UpdateCardDeck, records how many slots are in play, and every animation loop runs over that
/// count. Start fans the cards out, then Stop or SlowStop gathers them back. Each phase only
/// advances while Update is called every frame after SetActiveUpdate(true), and all phases share
/// one timer.
/// </summary>
public class DgCardDeckAction
{
	//-----------------------------------------------
	//アクションシーケンス系
	//-----------------------------------------------
	private const float	_fStopTime = 0.2f;
	/// <summary>
	/// Length of the SlowStop hold phase. The gather-back only begins after the timer passes this,
	/// and the slow stop ends at this plus _fSlowStopTime, which is 2.2 seconds.
	/// </summary>
	private const float	_fSlowStopDelayTime = 2f;
	private const float	_fSlowStopTime = 0.2f;
	
	//計算させるのはここだけ
	//計算後にセットするのでシーケンスはそれのみを実働する
	private int _oldCardCount;

	/// <summary>
	/// These four lists stay in step by slot index 0..5, in the order Init adds them: slot root,
	/// its Background sprite, its name label and its description label.
	/// </summary>
	private System.Collections.ArrayList _goBuff = new System.Collections.ArrayList();
	private System.Collections.ArrayList _backBuff = new System.Collections.ArrayList();
	private System.Collections.ArrayList _nameBuff = new System.Collections.ArrayList();
	private System.Collections.ArrayList _descBuff = new System.Collections.ArrayList();
		
	public UnityEngine.GameObject _dgCardAniGo;     // アイコンのアニメーションのクラスからの伸ばし
	public UnityEngine.GameObject _dgCardDeckCancleGo;
	public UnityEngine.GameObject _dgCardDeckActiveGo;
	public UnityEngine.GameObject _dgOperationCard_event;
	
	/// <summary>
	/// Resting local position of each slot as found in the scene during Init. SetCardCount moves
	/// cards back to these positions.
	/// </summary>
	private System.Collections.Generic.List<UnityEngine.Vector3> _positionBuff = new System.Collections.Generic.List<UnityEngine.Vector3>();
	/// <summary>
	/// Spread target for each in-play card, built by SetActivePosition from _oldCardCount. It is
	/// emptied when either stop animation finishes.
	/// </summary>
	private System.Collections.Generic.List<UnityEngine.Vector3> _activePositionBuff = new System.Collections.Generic.List<UnityEngine.Vector3>();
	/// <summary>
	/// Where each card was when the spread began. The fan-out and the gather-back both interpolate
	/// between this point and the target.
	/// </summary>
	private System.Collections.Generic.List<UnityEngine.Vector3> _activeStartBuff = new System.Collections.Generic.List<UnityEngine.Vector3>();
		
	/// <summary>
	/// Horizontal gap between neighbouring card centres in the spread layout.
	/// </summary>
	private float _fCardOffset = 220f;
	private float _rotation;
	/// <summary>
	/// Scale while spread out. _bottomSize is the resting scale, and also the floor that the shrink
	/// during a stop never goes below.
	/// </summary>
	private float _size = 0.8f;
	private float _bottomSize = 0.5f;
	private float _fActiveTime = 0.2f;
	/// <summary>
	/// One timer shared by the fan-out and both stops. Each phase resets it to zero when it starts
	/// or finishes.
	/// </summary>
	private float _fTimer;
	
	/// <summary>
	/// True only during the fan-out. Start sets it, and it is cleared when the fan-out ends or when
	/// a stop begins.
	/// </summary>
	private bool _bActivePosition;
	/// <summary>
	/// Raised by Start and lowered only when a stop animation completes, so it stays true through
	/// the whole gather-back.
	/// </summary>
	private bool _bActive;
	private bool _bStop;
	private bool _bSlowStop;
	/// <summary>
	/// Gate for Update. While false, no phase advances and the timer does not move.
	/// </summary>
	private bool _activeUpdate;

	//--------------------------------------------------------
	//ダンジョン特有の処理
	//使用不能の際の色
	//--------------------------------------------------------
	private UnityEngine.Color _disableCardColor = new UnityEngine.Color(0.415f, 0.505f, 0.513f);

	//--------------------------------------------------------
	//アニメーション再生のSeq
	//--------------------------------------------------------
	public void SetActiveUpdate(bool flag)
	{
		_activeUpdate = flag;
	}
	//--------------------------------------------------------
	//アクティブになっているかどうか
	//--------------------------------------------------------
	public bool isActive()
	{
		return _bActive;
	}
	//--------------------------------------------------------
	//ストップのアクションをしている
	//--------------------------------------------------------
	public bool IsStopAction()
	{
		// Reports true while either stop is still animating. Each flag clears only when its own
		// animation reaches its end.
		if(_bSlowStop || _bStop)
			return true;
		return false;
	}
	//--------------------------------------------------------
	//スロットのセッティング
	//--------------------------------------------------------
	public void Init(UnityEngine.GameObject pageUi)
	{
		// The page must contain an Anchor child holding the fixed child paths used below. A
		// missing name makes FindChild return null, and the .gameObject access then fails.
		UnityEngine.Transform anchorTransform = pageUi.GetComponent<UnityEngine.Transform>().FindChild("Anchor");
		
		
		// アイコンのアニメーションのクラスから伸ばし
		_dgCardAniGo = anchorTransform.FindChild("Bn_dice/Card_ani").gameObject;
		_dgCardAniGo.SetActive(true);
		
		//デフォルト姿勢をセットしておく
		for (int i=0; i<6 ; i++)
		{
			// Slots are named Bn_card_slot_1 to Bn_card_slot_6, so index i maps to slot i+1. Each
			// of the four lists gets exactly one entry per slot, in the same order.
			UnityEngine.GameObject cardSlot = _dgCardAniGo.transform.FindChild("Bn_card_slot_"+(i+1)).gameObject;
			UnityEngine.GameObject background = _dgCardAniGo.transform.FindChild("Bn_card_slot_"+(i+1)+"/Background").gameObject;
			UnityEngine.GameObject nameLabel = _dgCardAniGo.transform.FindChild("Bn_card_slot_"+(i+1)+"/Label_Name").gameObject;
			UnityEngine.GameObject textLabel = _dgCardAniGo.transform.FindChild("Bn_card_slot_"+(i+1)+"/Label_Text").gameObject;
			
			_goBuff.Add(cardSlot);
			_backBuff.Add(background);
			_nameBuff.Add(nameLabel);
			_descBuff.Add(textLabel);

			// The slot's position as laid out in the scene becomes its resting spot.
			_positionBuff.Add(cardSlot.transform.localPosition);
		}
		
		// The cancel object stays hidden until Start shows it. The active object stays shown until
		// Start hides it.
		_dgCardDeckCancleGo = anchorTransform.FindChild("Bn_card_cancle").gameObject;
		_dgCardDeckCancleGo.SetActive(false);
		_dgCardDeckCancleGo.layer = 10;

		_dgCardDeckActiveGo = _dgCardAniGo.transform.FindChild("Bn_card_active").gameObject;
		_dgCardDeckActiveGo.SetActive(true);
		_dgCardDeckActiveGo.layer = 10;
		
		_dgOperationCard_event = anchorTransform.FindChild("OperationCard_event").gameObject;

	}
	//--------------------------------------------------------
	//カードを使うアクション
	//--------------------------------------------------------
	public void UseCardAction(uint useCardIdx, UnityEngine.Vector3 curPosition)
	{
		// Copies the card's sprite, name and description, plus the start position, onto the event
		// component before its object is activated, so the values are set by the time it becomes
		// active.
		OperationCardEvent ope = _dgOperationCard_event.GetComponent<OperationCardEvent>();
		ope._cardSpriteName = CardUtil.GetCardSpriteName(useCardIdx);
		ope._cardName = CardUtil.GetCardName(useCardIdx);
		ope._cardDesc = CardUtil.GetCardDesc(useCardIdx);
		ope._fromPosition = curPosition;
		_dgOperationCard_event.SetActive(true);
		return;
	}
	//---------------------------------------------------------
	//クリア
	//---------------------------------------------------------
	public void Clear()
	{
		// Empties every list, so Init must run again before any slot is accessed.
		_goBuff.Clear();
		_backBuff.Clear();
		_nameBuff.Clear();
		_descBuff.Clear();
		_positionBuff.Clear();
		_activePositionBuff.Clear();
		_activeStartBuff.Clear();
	}
	
	//-----------------------------------------------------
	//空スロット取得
	//-----------------------------------------------------
	public UnityEngine.Vector3 GetEmptySlotPos()
	{
		// The first unused slot is at index _oldCardCount. With three cards in play, index 3 is
		// the fourth slot. All five getters read that same index.
		return _positionBuff[_oldCardCount];
	}
	public UnityEngine.GameObject GetEmptySlotObject()
	{
		return _goBuff[_oldCardCount] as UnityEngine.GameObject;
	}
	public UnityEngine.GameObject GetEmptySlotBackground()
	{
		return _backBuff[_oldCardCount] as UnityEngine.GameObject;
	}
	public UnityEngine.GameObject GetEmptySlotName()
	{
		return _nameBuff[_oldCardCount] as UnityEngine.GameObject;
	}
	public UnityEngine.GameObject GetEmptySlotDesc()
	{
		return _descBuff[_oldCardCount] as UnityEngine.GameObject;
	}
	
	//--------------------------------------------------------
	//開始前の準備
	//--------------------------------------------------------
	public void Start()
	{
		//下に出るGo
		_dgCardDeckCancleGo.SetActive(true);
		
		//上に出るGo
		_dgCardDeckActiveGo.SetActive(false);
		
		//アクション
		_bActivePosition = true;
		
		// Start points are captured from where the cards are now, and the spread begins on the
		// next Update frame.
		_bActive = true;
		SetActivePosition();
	}
	//--------------------------------------------------------
	//始めのポジションをセット
	//--------------------------------------------------------
	private void SetActivePosition()
	{
		// Targets are centred on x = 0, spaced _fCardOffset apart and listed from right to left.
		// Four cards at 220 give 330, 110, -110 and -330. Six cards give 550 down to -550. A count
		// outside 1..6 adds nothing.
		switch(_oldCardCount)
		{
		case 1:
			_activePositionBuff.Add(new UnityEngine.Vector3(0,0,0));
			break;
		case 2:
			_activePositionBuff.Add(new UnityEngine.Vector3(_fCardOffset * 0.5f,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(-(_fCardOffset * 0.5f),0,0));
			break;
		case 3:
			_activePositionBuff.Add(new UnityEngine.Vector3(_fCardOffset,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(0,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(-_fCardOffset,0,0));
			break;
		case 4:
			_activePositionBuff.Add(new UnityEngine.Vector3((_fCardOffset * 0.5f) + _fCardOffset,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(_fCardOffset * 0.5f,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(-(_fCardOffset * 0.5f),0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(-((_fCardOffset * 0.5f) + _fCardOffset),0,0));
			break;
		case 5:
			_activePositionBuff.Add(new UnityEngine.Vector3(_fCardOffset * 2f,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(_fCardOffset,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(0,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(-_fCardOffset,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(-_fCardOffset* 2f,0,0));
			break;
		case 6:
			_activePositionBuff.Add(new UnityEngine.Vector3((_fCardOffset * 0.5f) + (_fCardOffset*2),0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3((_fCardOffset * 0.5f) + _fCardOffset,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(_fCardOffset * 0.5f,0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(-(_fCardOffset * 0.5f),0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(-((_fCardOffset * 0.5f) + _fCardOffset),0,0));
			_activePositionBuff.Add(new UnityEngine.Vector3(-((_fCardOffset * 0.5f) + (_fCardOffset * 2)),0,0));
			break;
		}
		
		// Start points come from the cards' current positions, which are normally the resting
		// layout left by SetCardCount.
		for(int i = 0 ; i < _oldCardCount ; i++)
		{
			// While spread, each card's layer is raised by two. Stop and SlowStop later set it to
			// 9 rather than subtracting, and the end of the fan-out sets 11.
			UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
			_activeStartBuff.Add(go.transform.localPosition);

			//レイヤー昇格
			go.layer = go.layer + 2;
		}
	}
	//---------------------------------------------------------
	//強制停止を行う
	//---------------------------------------------------------
	public void Stop()
	{
		//下に出るGo
		_dgCardDeckCancleGo.SetActive(false);
		
		//上に出るGo
		_dgCardDeckActiveGo.SetActive(true);
		
		//アクション
		_bActivePosition = false;
		_bStop = true;
		// The fan-out used the same timer, so it is reset here and the gather-back counts from
		// zero.
		_fTimer = 0f;
		
		for(int i = 0 ; i < _oldCardCount ; i++)
		{
			// Every in-play card goes to layer 9, whatever layer it had during the spread.
			UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
			//レイヤー降格
			go.layer = 9;
		}
	}
	//---------------------------------------------------------
	//スローに停止を行う
	//---------------------------------------------------------
	public void SlowStop()
	{
		SetActivePosition();
		
		//下に出るGo
		_dgCardDeckCancleGo.SetActive(false);
		
		//上に出るGo
		_dgCardDeckActiveGo.SetActive(true);
		
		//アクション
		_bActivePosition = false;
		// Unlike Stop, the cards stay spread for _fSlowStopDelayTime before gathering back.
		// UpdateSlowStopActive runs the three stages.
		_bSlowStop = true;
		_fTimer = 0f;
		
		for(int i = 0 ; i < _oldCardCount ; i++)
		{
			UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
			//レイヤー降格
			go.layer = 9;
		}
	}
	//--------------------------------------------------------
	//アンイニット
	//--------------------------------------------------------
	public void Uninit()
	{
		_goBuff.Clear();
		_positionBuff.Clear();
	}

	//--------------------------------------------------------
	//カード枚数のセット
	//--------------------------------------------------------
	public void SetCardCount(int cardCount)
	{
		//セットのみ
		for(int i = 0 ; i < cardCount ; i++)
		{
			// Indexes past the slot list are skipped. A count above six is still recorded, but
			// only six cards are moved.
			if(_goBuff.Count <= i)
				continue;

			UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
			// The implicit bool on a Unity object is false for a destroyed object as well as for
			// null.
			if(!go)
				continue;

			go.transform.localPosition = _positionBuff[i];
			go.transform.localScale = new UnityEngine.Vector3(_bottomSize, _bottomSize,1f);
			go.transform.localRotation = new UnityEngine.Quaternion(){eulerAngles = new UnityEngine.Vector3(0,0,0)};
		}
		// The count is stored even when no slot was moved. Every animation loop and the empty-slot
		// getters use it.
		_oldCardCount = cardCount;
	}
	//-------------------------------------------------------
	//カードセット関連
	//-------------------------------------------------------
	public void Update()
	{
		// All three phase methods run each frame, but each returns at once unless its own flag is
		// set.
		if(!_activeUpdate)
			return;
		
		UpdatePosActive();
		UpdateStopActive();
		UpdateSlowStopActive();
	}
	//-------------------------------------------------------
	//アニメーションしている状況
	//-------------------------------------------------------
	public void UpdatePosActive()
	{
		if(_bActivePosition)
		{
			_fTimer += UnityEngine.Time.deltaTime;
			
			// Once the timer reaches 0.2 s, the cards snap exactly to their targets at full scale.
			// This also covers a last frame that overshoots the duration.
			if(_fTimer >= _fActiveTime)
			{
				_fTimer = 0;
				_bActivePosition = false;
				
				for(int i = 0 ; i < _oldCardCount ; i++)
				{
					UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
					
					go.transform.localPosition = _activePositionBuff[i];
					go.transform.localScale = new UnityEngine.Vector3(_size, _size,1f);
					go.transform.localRotation = new UnityEngine.Quaternion(){eulerAngles = new UnityEngine.Vector3(0,0,0)}; 
					
					//前面にレイヤー降格
					go.layer = 11;
				}
			}
			else
			{
				// time runs from 0 to 1 over _fActiveTime. At 0.1 s it is 0.5: each card sits
				// halfway from start to target and its scale is 0.4, because it grows from zero
				// rather than from the resting 0.5.
				float time = _fTimer / _fActiveTime;
				for(int i = 0 ; i < _oldCardCount ; i++)
				{
					UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
					
					//方向ベクトルを出す
					//移動地点までの距離で補間を出す。
					UnityEngine.Vector3 tempVec = _activePositionBuff[i] - _activeStartBuff[i];
					// A unit direction times a fraction of the full distance gives a straight-line
					// interpolation. If start equals target, Normalize yields a zero vector and
					// the card stays put.
					tempVec.Normalize();
					
					//値の修正を行う
					float linearDistance = UnityEngine.Vector3.Distance(_activePositionBuff[i],_activeStartBuff[i]) * time;
					
					//加算分を動かす
					go.transform.localPosition = _activeStartBuff[i] + (tempVec * linearDistance);
					
					//大きさの補正
					float size = time * _size;
					go.transform.localScale = new UnityEngine.Vector3(size ,size ,1f);
					// The tilt grows with time toward _rotation, in step with the move and the
					// scale.
					go.transform.localRotation = new UnityEngine.Quaternion(){eulerAngles = new UnityEngine.Vector3(0,0,_rotation * time)}; 
				}
			}
		}
	}
	//-------------------------------------------------------
	//止まるときのアニメーション
	//-------------------------------------------------------
	public void UpdateStopActive()
	{
		if(_bStop)
		{
			_fTimer += UnityEngine.Time.deltaTime;
			if(_fTimer >= _fStopTime)
			{
				// On finishing, SetCardCount returns each card to its resting spot and scale. Both
				// lists are emptied so the next Start rebuilds them.
				_bStop = false;
				_bActive = false;
				_fTimer = 0;
				SetCardCount(_oldCardCount);
				_activePositionBuff.Clear();
				_activeStartBuff.Clear();
			}
			else
			{
				// Cards start one after another. With four cards each gets a 0.05 s slice, so card
				// 2 starts at 0.1 s, and at 0.125 s its time is 0.5. The last slice ends exactly
				// at 0.2 s.
				float separateTime = _fStopTime / _oldCardCount;
				for(int i = 0; i < _oldCardCount ; i++)
				{
					if((separateTime * i) < _fTimer)
					{
						// Skips any index with no slot, start point or target.
						if(_goBuff.Count <= i)
							continue;
						if(_activeStartBuff.Count <= i)
							continue;
						if(_activePositionBuff.Count <= i)
							continue;
						
						// Clamped so a card whose slice has passed stays at its start point while
						// later cards are still moving.
						float time = (_fTimer - (separateTime * i)) / separateTime;
						if(time > 1f)
							time = 1f;
						
						UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
						//方向ベクトルを出す
						//移動地点までの距離で補間を出す。
						UnityEngine.Vector3 tempVec = _activeStartBuff[i] - _activePositionBuff[i];
						tempVec.Normalize();
						
						//値の修正を行う
						float linearDistance = UnityEngine.Vector3.Distance(_activePositionBuff[i],_activeStartBuff[i]) * time;
						
						//加算分を動かす
						go.transform.localPosition = _activePositionBuff[i] + (tempVec * linearDistance);
						
						//大きさの補正
						float size = (1f - time) * _size;
						// Scale shrinks from 0.8 but is floored at 0.5. (1 - time) * 0.8 reaches
						// 0.5 at time 0.375, after which the card stays at rest size.
						if(size <= _bottomSize)
							size = _bottomSize;
						go.transform.localScale = new UnityEngine.Vector3(size, size,1f);
					}
				}
			}
		}
	}
	//---------------------------------------------------------
	//ゆっくりと止まるアニメーション
	//---------------------------
	public void UpdateSlowStopActive()
	{
		if(_bSlowStop)
		{
			_fTimer += UnityEngine.Time.deltaTime;
			// The slow stop ends at 2.2 s. Its three stages are unfold, hold and gather.
			if(_fTimer >= (_fSlowStopDelayTime + _fSlowStopTime))
			{
				_bSlowStop = false;
				_bActive = false;
				_fTimer = 0;
				SetCardCount(_oldCardCount);
				_activePositionBuff.Clear();
				_activeStartBuff.Clear();
			}
			else if(_fSlowStopDelayTime > _fTimer)
			{
				// In the first 0.4 s, every card starts at card 0's target, the right-most
				// position, and slides out to its own target, so the row unfolds from the right.
				if(0.4f > _fTimer)
				{
					// At 0.2 s, perTime is 0.5 and each card is halfway from card 0's target to
					// its own.
					float perTime = _fTimer / 0.4f;
					if(perTime > 1f)
						perTime = 1f;
					for(int i = 0 ; i < _oldCardCount ; i ++)
					{
						UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
						UnityEngine.Vector3 tempVec = _activePositionBuff[i] - _activePositionBuff[0];
						// Card 0's vector and distance are both zero, so it stays at its target.
						// Only the other cards are normalized.
						if(i != 0)
						{
							tempVec.Normalize();
						}
						float linearDistance = UnityEngine.Vector3.Distance(_activePositionBuff[i],_activePositionBuff[0]) * perTime;
						go.transform.localPosition = _activePositionBuff[0] + (tempVec * linearDistance);
						go.transform.localScale = new UnityEngine.Vector3(_size, _size,1f);
					}
				}
				else
				{
					// For the rest of the hold, up to 2 s, the cards are pinned at their targets
					// at full scale.
					for(int i = 0 ; i < _oldCardCount ; i ++)
					{
						UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
						go.transform.localPosition = _activePositionBuff[i];
						go.transform.localScale = new UnityEngine.Vector3(_size, _size,1f);
					}
				}
			}
			else
			{
				// The gather-back after the hold uses a fixed 0.2 s split evenly, timed from the
				// end of the delay. With five cards each slice is 0.04 s, so card 3 starts at 2.12
				// s.
				float separateTime = 0.2f / _oldCardCount;
				for(int i = 0; i < _oldCardCount ; i++)
				{
					if((separateTime * i) < _fTimer - _fSlowStopDelayTime)
					{
						float time = (_fTimer - _fSlowStopDelayTime - (separateTime * i)) / separateTime;
						if(time > 1f)
							time = 1f;
						UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
						//方向ベクトルを出す
						//移動地点までの距離で補間を出す。
						UnityEngine.Vector3 tempVec = _activeStartBuff[i] - _activePositionBuff[i];
						tempVec.Normalize();
						
						//値の修正を行う
						float linearDistance = UnityEngine.Vector3.Distance(_activePositionBuff[i],_activeStartBuff[i]) * time;
						
						//加算分を動かす
						go.transform.localPosition = _activePositionBuff[i] + (tempVec * linearDistance);
						
						//大きさの補正
						float fItemTime = 1f - time;
						float size = fItemTime * _size;
						// Same floor as in Stop: the scale falls from 0.8 to 0.5 and stays there.
						if(size <= _bottomSize)
							size = _bottomSize;
						go.transform.localScale = new UnityEngine.Vector3(size, size,1f);
					}
				}
			}
		}
	}
	
//	------------------------------------------------------------------
	public void UpdateCardDeck()
	{
		// First returns the in-play slots to the resting layout and records the deck size.
		SetCardCount(GameData._dungeonData._cardDeck.Count);
		// Loops over all slots rather than the deck size, so slots past the end of the deck are
		// hidden.
		for(int i = 0 ; i < _goBuff.Count ; i ++)
		{
			UnityEngine.GameObject bgGo = _backBuff[i] as UnityEngine.GameObject;
			UnityEngine.GameObject nameGo = _nameBuff[i] as UnityEngine.GameObject;
			UnityEngine.GameObject textGo = _descBuff[i] as UnityEngine.GameObject;
			UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;

			if(i < GameData._dungeonData._cardDeck.Count)
			{
				// The item's code selects the sprite, name and description shown in this slot.
				ItemData.Item item = GameData._dungeonData._cardDeck[i] as ItemData.Item;
				//カードの画像の取得
				string imageName = CardUtil.GetCardSpriteName(item._code);
				string cardName = CardUtil.GetCardName(item._code);
				string cardDesc = CardUtil.GetCardDesc(item._code);
				
				bgGo.GetComponent<UISprite>().spriteName = imageName;
				nameGo.GetComponent<UILabel>().text = cardName;
				textGo.GetComponent<UILabel>().text = cardDesc;

				//アクティブ設定
				go.SetActive(true);
			}
			else
			{
				//こいつはアニメーションの中で消して良いやつ
				go.SetActive(false);
			}
		}
		// Tint and lock state are applied after the slots are filled, using the team's current
		// hero data.
		UpdateCardDeckState();
	}
	//--------------------------------------------------------
	//カードスロットを非表示にする
	//--------------------------------------------------------
	public void HideCardDeck()
	{
		// Only the first deck-count slots are hidden. The slots past the deck size keep their
		// current state.
		for(int i = 0 ; i < GameData._dungeonData._cardDeck.Count ; i ++)
		{
			UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
			//こいつはアニメーションの中で消して良い
			go.SetActive(false);
		}
	}
	//--------------------------------------------------------
	//カードスロットを表示する
	//--------------------------------------------------------
	public void ShowCardDeck()
	{
		//DGチュートリアル全体で、カードスロットが表示されるかどうか
		if(TutorialGlobalData._chapterCardDeckHide)
			return;

		// Skipped entirely while the tutorial flag hides the deck.
		for(int i = 0 ; i < GameData._dungeonData._cardDeck.Count ; i ++)
		{
			UnityEngine.GameObject go = _goBuff[i] as UnityEngine.GameObject;
			if(i < GameData._dungeonData._cardDeck.Count)
			{
				//こいつはアニメーションの中で消して良い
				go.SetActive(true);
			}
		}
		
	}

	//---------------------------
	//カードリストの使用が可能かどうか
	//---------------------------
	public void UpdateCardDeckState()
	{
		// For each card, the item code selects a rule. If the rule fails, the card is tinted with
		// _disableCardColor and _isLocked is set. If it passes, the card is white and unlocked.
		// Codes with no case keep their previous tint and lock.
		for(int i = 0 ; i < GameData._dungeonData._cardDeck.Count ; i ++)
		{
			//オブジェクト
			UnityEngine.GameObject go = _backBuff[i] as UnityEngine.GameObject;
			UISprite sp = go.GetComponent<UISprite>();
			// The name label is reached through the background's parent, which is the slot root.
			UnityEngine.GameObject nameGo = go.transform.parent.transform.FindChild("Label_Name").gameObject;
			UILabel nameLabel = nameGo.GetComponent<UILabel>();
			//アイテムデータ
			ItemData.Item item = GameData._dungeonData._cardDeck[i] as ItemData.Item;
			switch(item._code)
			{
			case 1://たらふく
				bool eatCard_hpActive = false;
				/*
				 * temple以外の場合
				 * HPが減っている味方がいれば使用可能
				 * そうでないなら使用不能
				 */
				if(Pj1._dungeon.GetDungeonTypeName() != "temple"){
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for(int n = 0; n < team._dpHeroList.Count; n++){
						TeamData.Team.DpHero dpHero = team._dpHeroList[n];
						HeroData.Hero data = GameData._heroData.GetHeroData(dpHero._id);
						// Needs a hero who is alive and below max HP. A hero at 0 HP does not
						// count.
						if(data._hp > 0 && data._hp < data._hpMax){
							eatCard_hpActive = true;
							break;
						}
					}
				}
				
				if(!eatCard_hpActive)
				{
					sp.color = _disableCardColor;
					nameLabel.color = _disableCardColor;
					item._isLocked = true;
					break;
				}
				
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			case 2:
				bool eatCard_spActive = false;
				/*
				 * temple以外の場合
				 * SPが満タンでない味方がいれば使用可能
				 * そうでないなら使用不能
				 */
				if(Pj1._dungeon.GetDungeonTypeName() != "temple"){
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					// Looks at every hero in this team and enables the card if any has sp below 100.
					for(int n = 0; n < team._dpHeroList.Count; n++){
						HeroData.Hero data = GameData._heroData.GetHeroData(team._dpHeroList[n]._id);
						if(data._sp < 100){
							eatCard_spActive = true;
							break;
						}
					}
				}
		
				if(!eatCard_spActive)
				{
					sp.color = _disableCardColor;
					nameLabel.color = _disableCardColor;
					item._isLocked = true;
					break;
				}
				
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
				// These codes have no condition and are always usable.
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			case 9:
				bool haveDeadHero = false;
				/*
				 * temple以外の場合
				 * 味方が死亡なら使用を認識して
				 * そうでないなら使用不能
				 */
				if(Pj1._dungeon.GetDungeonTypeName() != "temple"){
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for(int n = 0; n < team._dpHeroList.Count; n++){
						TeamData.Team.DpHero dpHero = team._dpHeroList[n];
						HeroData.Hero data = GameData._heroData.GetHeroData(dpHero._id);
						// Enabled only if some hero in the team has exactly 0 HP.
						if(data._hp == 0){
							haveDeadHero = true;
							break;
						}
					}
				}
				
				if(!haveDeadHero)
				{
					sp.color = _disableCardColor;
					nameLabel.color = _disableCardColor;
					item._isLocked = true;
					break;
				}
				
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			case 10:
				bool eatRootCard_hpActive = false;
				/*
				 * temple以外の場合
				 * HPが減っている味方がいれば使用可能
				 * そうでないなら使用不能
				 */
				if(Pj1._dungeon.GetDungeonTypeName() != "temple"){
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for(int n = 0; n < team._dpHeroList.Count; n++){
						TeamData.Team.DpHero dpHero = team._dpHeroList[n];
						HeroData.Hero data = GameData._heroData.GetHeroData(dpHero._id);
						// Same rule as code 1: a living hero below max HP.
						if(data._hp > 0 && data._hp < data._hpMax){
							eatRootCard_hpActive = true;
							break;
						}
					}
				}

				if(!eatRootCard_hpActive)
				{
					sp.color = _disableCardColor;
					nameLabel.color = _disableCardColor;
					item._isLocked = true;
					break;
				}
				
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			case 11:
				bool eatRootCard_spActive = false;
				/*
				 * temple以外の場合
				 * SPが満タンでない味方がいれば使用可能
				 * そうでないなら使用不能
				 */
				if(Pj1._dungeon.GetDungeonTypeName() != "temple"){
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for(int n = 0; n < team._dpHeroList.Count; n++){
						HeroData.Hero data = GameData._heroData.GetHeroData(team._dpHeroList[n]._id);
						// Same rule as code 2: some hero with SP below 100.
						if(data._sp < 100){
							eatRootCard_spActive = true;
							break;
						}
					}
				}
				
				if(!eatRootCard_spActive)
				{
					sp.color = _disableCardColor;
					nameLabel.color = _disableCardColor;
					item._isLocked = true;
					break;
				}
				
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			case 12:
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			case 13:
				bool returnHaveDeadHero = false;
				/*
				 * temple以外の場合
				 * 味方が死亡なら使用を認識して
				 * そうでないなら使用不能
				 */
				if(Pj1._dungeon.GetDungeonTypeName() != "temple"){
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for(int n = 0; n < team._dpHeroList.Count; n++){
						TeamData.Team.DpHero dpHero = team._dpHeroList[n];
						HeroData.Hero data = GameData._heroData.GetHeroData(dpHero._id);
						// Same rule as code 9: some hero at exactly 0 HP.
						if(data._hp == 0){
							returnHaveDeadHero = true;
							break;
						}
					}
				}
				
				if(!returnHaveDeadHero)
				{
					sp.color = _disableCardColor;
					nameLabel.color = _disableCardColor;
					item._isLocked = true;
					break;
				}
				
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			case 14:
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			case 15:// シーフギミック
				//シーフギミックを取得する。
				ThiefEventData thiefEventData = Pj1._dungeon.GetThiefEvent();
				if(thiefEventData != null)
				{
					//ノード
					DgNode node = thiefEventData._thiefMarkerData.GetCurNode();
					if(node != null)
					{
						//使用可能設定を行う
						sp.color = UnityEngine.Color.white;
						nameLabel.color = UnityEngine.Color.white;
						item._isLocked = false;
						break;
					}
				}
				
				//色変えて終了
				sp.color = _disableCardColor;
				nameLabel.color = _disableCardColor;
				item._isLocked = true;
				break;
			case 16:
				bool eatScrollCard_hpActive = false;
				/*
				 * temple以外の場合
				 * HPが満タンでない味方がいれば使用可能
				 * そうでないなら使用不能
				 */
				if(Pj1._dungeon.GetDungeonTypeName() != "temple"){
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for(int n = 0; n < team._dpHeroList.Count; n++){
						TeamData.Team.DpHero dpHero = team._dpHeroList[n];
						HeroData.Hero data = GameData._heroData.GetHeroData(dpHero._id);
						// Unlike codes 1 and 10, there is no hp > 0 check, so a hero at 0 HP,
						// being below max, also enables this card.
						if(data._hp < data._hpMax){
							eatScrollCard_hpActive = true;
							break;
						}
					}
				}
		
				if(!eatScrollCard_hpActive)
				{
					sp.color = _disableCardColor;
					nameLabel.color = _disableCardColor;
					item._isLocked = true;
					break;
				}
				
				sp.color = UnityEngine.Color.white;
				nameLabel.color = UnityEngine.Color.white;
				item._isLocked = false;
				break;
			}
		}
	}
}
