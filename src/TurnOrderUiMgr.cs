/// <summary>
/// Keeps the battle's turn-order strip of hero thumbnails in step with the order the battle
/// reports. Init must run first: it registers the death handler, collects the Hero_N slot
/// transforms, extends them to 14 evenly spaced slots and derives the vertical drop distance.
/// ApplyNewTurnOrder and ApplySlow match the shown entries against a new list of hero iids and
/// queue BattleUiDynamic position, scale and alpha tweens between slot positions, while death
/// events drop entries. Thumbnail transforms are recycled through a pool that removals fill and
/// NewHeroTr drains.
/// </summary>
public class TurnOrderUiHero
{
}
public class TurnOrderUiMgr
{
	/// <summary>
	/// Length every list passed to ApplyNewTurnOrder must have; slot index 7 is also the off-strip
	/// position that unlisted entries slide toward in ApplySlow.
	/// </summary>
	public const int kMaxTurnOrderHeroCnt = 7;

	public class TurnOrderHero
	{
		public uint _iid;
		public UnityEngine.Transform _tr;
	}

	private UnityEngine.Transform _parentTr;
	private System.Collections.Generic.List<TurnOrderHero> _turnOrderHeroList = new System.Collections.Generic.List<TurnOrderHero>();
	/// <summary>
	/// Entries ApplySlow found no place for in the new order; they are faded out and collected
	/// here.
	/// </summary>
	private System.Collections.Generic.List<TurnOrderHero> _unlistedTurnOrderHeroList = new System.Collections.Generic.List<TurnOrderHero>();
	private System.Collections.Generic.List<UnityEngine.Transform> _srcHeroTrList;
	private UnityEngine.GameObject _heroDataGo;
	private System.Collections.Generic.List<UnityEngine.Transform> _remainedHeroTrList = new System.Collections.Generic.List<UnityEngine.Transform>();
	/// <summary>
	/// Distance the slowed hero drops and rises in ApplySlow, taken from the horizontal spacing
	/// between slots 1 and 2.
	/// </summary>
	private float _moveY;

	public void Init(UnityEngine.Transform turnOrderTr)
	{
		Pj1._battlePlayer.RegisterBattleEventHandler(HandleBattleEvent);

		_parentTr = turnOrderTr;

		_heroDataGo = turnOrderTr.Find("Hero_Data").gameObject;

		// src tr list
		{
			// Finds Hero_0, Hero_1 and onward until a name is missing, hiding each one; the scene
			// needs at least two for the padding below, and a gap in the numbering ends the search
			// early.
			_srcHeroTrList = new System.Collections.Generic.List<UnityEngine.Transform>();
			for (int index = 0; ; index++)
			{
				UnityEngine.Transform srcTr = turnOrderTr.Find(string.Format("Hero_{0}", index));
				if (srcTr == null)
				{
					break;
				}

				srcTr.gameObject.SetActive(false);
				_srcHeroTrList.Add(srcTr);
			}

			// Pads the list to 14 slots by repeating the last spacing. Example: Hero_0 to Hero_6
			// at x 0, 50, ..., 300 give new slots at 350 up to 650, each with the previous slot's
			// scale, and a drop distance of 50. NewHeroTr works here because _parentTr and
			// _heroDataGo are already set.
			for (int index = _srcHeroTrList.Count; index < 14; ++index)
			{
				UnityEngine.Vector3 lastPos = _srcHeroTrList[index - 1].position;
				UnityEngine.Vector3 lastLastPos = _srcHeroTrList[index - 2].position;
				UnityEngine.Vector3 newPos = lastPos;
				newPos.x += (lastPos.x - lastLastPos.x);
				UnityEngine.Transform tr = NewHeroTr();
				tr.position = newPos;
				tr.localScale = _srcHeroTrList[index - 1].localScale;
				tr.gameObject.SetActive(false);
				_srcHeroTrList.Add(tr);
			}
		}

		_moveY = UnityEngine.Mathf.Abs(_srcHeroTrList[2].position.x - _srcHeroTrList[1].position.x);
	}


	public void Uninit()
	{
		_parentTr = null;
		_srcHeroTrList = null;
	}


	public void Update()
	{
	}


	private bool IsSameOrderList(System.Collections.Generic.List<uint> a, System.Collections.Generic.List<TurnOrderHero> b)
	{
		if (a.Count != b.Count)
		{
			return false;
		}

		for (int index = 0; index < a.Count; index++)
		{
			if (a[index] != b[index]._iid)
			{
				return false;
			}
		}

		return true;
	}


	private void SetHero(UnityEngine.Transform heroTr, string heroIid)
	{
		BtHero hero = Pj1._battlePlayer.GetHero(heroIid);
		uint heroId = hero._heroCode;


		BtHero.Side side = hero.GetSide();

		UITexture heroSprite = heroTr.Find("Sprite_hero").GetComponent<UITexture>();
		UISprite boxSprite = heroTr.Find("Sprite_box").GetComponent<UISprite>();

        Util.SetHeroThumb(heroSprite, heroId, hero._clothed_index, false, UIDrawCall.Clipping.AlphaClip);
		// The texture is sampled from v 0.35 up to 1.0, so only the upper 65 percent of the
		// thumbnail shows.
		UnityEngine.Rect heroUvRect = heroSprite.uvRect;
		heroUvRect.y = 0.35f;
		heroUvRect.height = 1.0f - heroUvRect.y;
		heroSprite.uvRect = heroUvRect;
		// Right-side heroes are rotated 180 degrees about Y to mirror them and get a red box at
		// about 84 percent alpha; left-side heroes keep a white box.
		heroSprite.transform.localRotation = (side == BtHero.Side.Left) ? UnityEngine.Quaternion.identity : new UnityEngine.Quaternion(0.0f, 1.0f, 0.0f, 0.0f);
		boxSprite.color = (side == BtHero.Side.Left) ? UnityEngine.Color.white : new UnityEngine.Color(1.0f, 0.0f, 0.0f, 0.84313725490196078431372549019608f);
	}


	public void ClearActionTarget()
	{
		for (int i = 0; i < _turnOrderHeroList.Count; i++)
		{
			TurnOrderHero heroUi = _turnOrderHeroList[i];
			heroUi._tr.Find("Sprite_Target").gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Marks every entry holding the target iid, so a hero shown several times is marked in each
	/// place; ClearActionTarget hides all marks again.
	/// </summary>
	public void SetActionTarget(uint targetHeroIid)
	{
		for (int index = 0; index < _turnOrderHeroList.Count; index++)
		{
			TurnOrderHero heroUi = _turnOrderHeroList[index];
			if (heroUi._iid == targetHeroIid)
			{
				heroUi._tr.Find("Sprite_Target").gameObject.SetActive(true);
			}
		}
	}


	/// <summary>
	/// Takes the oldest pooled transform when the pool has one, otherwise clones Hero_Data under
	/// the strip's parent; either way the transform comes back active.
	/// </summary>
	public UnityEngine.Transform NewHeroTr()
	{
		UnityEngine.Transform tr = null;

		if (_remainedHeroTrList.Count > 0)
		{
			tr = _remainedHeroTrList[0];
			_remainedHeroTrList.RemoveAt(0);

		}
		else
		{
			UnityEngine.GameObject obj = Util.AddUiObj(_parentTr.gameObject, _heroDataGo, true);
			tr = obj.transform;
		}

		tr.gameObject.SetActive(true);
		return tr;
	}


    //							target position
    //					Src position 0      1      2       ...
    //						       ↓       ↓      ↓
    //						  ■   ■   ■  ■□■□■□■□■□■□■□■ 
    //                     ____  ____  ____  ____  ____  ____                                               
    //                    [____][____][____][____][____][____]                                             
    //                                 ↑       [_ _ _ _]
    //                                 ↑         /\
    //                                 ↑         mOderIidList.Count
    //                                 mTurnOrderHeroList.Count
    public void ApplyNewTurnOrder(System.Collections.Generic.List<uint> newOrderIidList)
	{
		// Expects exactly seven iids and does nothing when they already match the shown entries.
		// Otherwise it stops running tweens, moves the front entry to the pool, and gives each of
		// the seven positions its hero plus a 0.3 second slide from the slot its entry occupies
		// now into slot index; new entries also fade in from alpha 0.
		Util.Assert(newOrderIidList.Count == kMaxTurnOrderHeroCnt);

		// check is same
		if (IsSameOrderList(newOrderIidList, _turnOrderHeroList))
		{
			return;
		}

        //					Src position 0      1      2       ...
        //						       ↓       ↓      ↓
        //						  ■   ■   ■  ■□■□■□■□■□■□■□■ 
        //                     ____  ____  ____  ____  ____  ____                                               
        //                    [____][____][____][____][____][____]                                             
        //                                 ↑       [_ _ _ _  ]
        //                                 ↑         /\
        //                                 ↑         mOderIidList.Count
        //                                 mTurnOrderHeroList.Count

        BattleUiDynamic.EndDynObjs();

		// death hero remove
		if (_turnOrderHeroList.Count > 0)
		{
			UnityEngine.Transform tr = _turnOrderHeroList[0]._tr;
			tr.gameObject.SetActive(false);
			_turnOrderHeroList.RemoveAt(0);
			_remainedHeroTrList.Add(tr);
		}

		// apply pos,scale,alpha animation
		float startTime = UnityEngine.Time.time;
		float endTime = UnityEngine.Time.time + 0.3f;
		int index2 = 0;
		int index3 = 0;

		for (int index = 0; index < newOrderIidList.Count; ++index)
		{
			index2 = index;

			// new hero check
			bool isNewUnit = false;
			// A new entry starts one slot to the right of the previous one. Example: six remaining
			// entries in slots 1 to 6 slide to 0 to 5, leaving index3 at 6, so the seventh is
			// created and slides from slot 7 into slot 6. With no entries at all, index3 runs 1 to
			// 7.
			if (index >= _turnOrderHeroList.Count)
			{
				index3++;
				TurnOrderHero unit = new TurnOrderHero();
				unit._tr = NewHeroTr();
				_turnOrderHeroList.Add(unit);
				isNewUnit = true;
			}
			else
			{
				TurnOrderHero unit = _turnOrderHeroList[index];
				// An entry's current slot is the last one whose x is at or left of the entry's x,
				// which relies on slot x values increasing along the list.
				for (int index4 = 0; index4 < _srcHeroTrList.Count; ++index4)
				{
					if (_srcHeroTrList[index4].position.x <= unit._tr.position.x)
					{
						index3 = index4;
					}
					else
					{
						break;
					}
				}
			}

			// set texture
			TurnOrderHero heroUi = _turnOrderHeroList[index];

			heroUi._iid = newOrderIidList[index];
			SetHero(heroUi._tr, heroUi._iid.ToString());

			UnityEngine.Transform fromTr = _srcHeroTrList[index2];
			UnityEngine.Transform toTr = _srcHeroTrList[index3];
			BattleUiDynamic.Add(new BattleUiDynamic.PosX(heroUi._tr.gameObject, startTime, endTime, toTr.position.x, fromTr.position.x));
			BattleUiDynamic.Add(new BattleUiDynamic.Scale(heroUi._tr.gameObject, startTime, endTime, toTr.localScale, fromTr.localScale));

			if (isNewUnit)
			{
				BattleUiDynamic.Add(new BattleUiDynamic.Alpha(heroUi._tr.gameObject, startTime, endTime, 0.0f, 1.0f));
			}
		}

		BattleUiDynamic.Update();
	}


    //							   target position
    //					Src position 0      1      2       ...
    //						       ↓       ↓      ↓
    //						  ■   ■   ■  ■□■□■□■□■□■□■□■ 
    //                     ____  ____  ____  ____  ____  ____                                               
    //                    [____][____][____][____][____][____]                                             
    //        slow hero slot _____
    //                      [     ]
    //                      [_ _ _]
    //                         /\
    //mTurnOrderHeroList.Count[______^___________________]
    //                                 /
    //                                - mUnlistedTurnOrderHeroList.Count
    public void ApplySlow(uint slowHeroIid, System.Collections.Generic.List<uint> newOrderIidList)
	{
		// 이전에 실행중인 애니메이션 종료.!!!!
		// 이전에 한 파괴허 스킬 연출등 완벽히 종료시키고, 이펙트도 원래 만들어 진적이 있다면 지워버린다
		BattleUiDynamic.EndDynObjs();

		// Stops running tweens and re-slots every shown entry into newOrderIidList in three
		// phases: from 0 to 0.2 s the slowed hero drops by _moveY, from 0.2 to 0.4 s entries slide
		// to their new slots, and from 0.4 to 0.6 s the slowed hero rises back. orderDic maps each
		// new slot index to the entry moving there.
		System.Collections.Generic.Dictionary<int, TurnOrderHero> orderDic = new System.Collections.Generic.Dictionary<int, TurnOrderHero>();
		// Counts the copies of each iid seen so far, so the nth shown copy pairs with the nth
		// occurrence in the new list. Example: shown [4, 9, 4] against new [9, 4, 2, 4, ...] sends
		// the first 4 to slot 1, 9 to slot 0 and the second 4 to slot 3.
		System.Collections.Generic.Dictionary<uint, int> placeDic = new System.Collections.Generic.Dictionary<uint, int>(); // 리스트 중복체크용

		float weightStartTime = UnityEngine.Time.time;
		float weightEndTime = UnityEngine.Time.time + 0.2f;
		float moveStartTime = UnityEngine.Time.time + 0.2f;
		float moveEndTime = UnityEngine.Time.time + 0.4f;
		float dynStartTime = UnityEngine.Time.time + 0.4f;
		float dynEndTime = UnityEngine.Time.time + 0.6f;

        //				target position
        //		Src position 0    1	 2		...
        //				       ↓　   ↓		↓
        //			      ■   ■  ■□■□■□■□■□■ 
        //__　__　__　__　__　__　__　__
        //[__][__][__][__][__][__]
        //오른쪽으로 한칸씩..
        // 마지막 슬롯이 원래 대기타임이 있었던 유닛 채워짐 : 잠시 대기 . 
        //removsed unit ([__])
        foreach (TurnOrderHero heroUi in _turnOrderHeroList)
        {
            uint iid = heroUi._iid;
            if (placeDic.ContainsKey(iid))
            {
                placeDic[iid]++;
            }
            else
            {
                placeDic.Add(iid, 1);
            }
            int same = placeDic[iid];

            int moveIndex = -1;
            int count = 0;
            for (int findIndex = 0; findIndex < newOrderIidList.Count; ++findIndex)
            {
                if (newOrderIidList[findIndex] == iid)
                {
                    ++count;
                    if (count == same)
                    {
                        moveIndex = findIndex;
                        break;
                    }
                }
            }

            // With no matching occurrence, the entry slides toward slot 7, takes that slot's scale
            // and fades from 1 to 0.
            if (moveIndex == -1)
            {
                // unlisted
                UnityEngine.Transform fromTr = _srcHeroTrList[kMaxTurnOrderHeroCnt];
                UnityEngine.Transform toTr = heroUi._tr;
                BattleUiDynamic.Add(new BattleUiDynamic.PosX(heroUi._tr.gameObject, moveStartTime, moveEndTime, toTr.position.x, fromTr.position.x));
                BattleUiDynamic.Add(new BattleUiDynamic.Scale(heroUi._tr.gameObject, moveStartTime, moveEndTime, toTr.localScale, fromTr.localScale));
                BattleUiDynamic.Add(new BattleUiDynamic.Alpha(heroUi._tr.gameObject, moveStartTime, moveEndTime, 1.0f, 0.0f));
                _unlistedTurnOrderHeroList.Add(heroUi);
            }
            else
            {
                Util.Assert(orderDic.ContainsKey(moveIndex) == false);
                orderDic.Add(moveIndex, heroUi);
                UnityEngine.Transform fromTr = _srcHeroTrList[moveIndex];
                UnityEngine.Transform toTr = heroUi._tr;
                BattleUiDynamic.Add(new BattleUiDynamic.PosX(heroUi._tr.gameObject, moveStartTime, moveEndTime, toTr.position.x, fromTr.position.x));
                BattleUiDynamic.Add(new BattleUiDynamic.Scale(heroUi._tr.gameObject, moveStartTime, moveEndTime, toTr.localScale, fromTr.localScale));
            }

            // Every entry holding the slowed hero's iid gets the drop and rise, including
            // duplicates and an unlisted one.
            if (iid == slowHeroIid)
            {
                //						   target position
                //				Src position 0      1      2       ...
                //						      ｜上 　 up↑ 　　
                //						s ■ _[□]□□□□□□□ //slow hero는 아래로 내려온다가
                //	             _____ ____  ____  ____ 슬롯으로 올라옴
                //slowHeroslot → [_____][____][____][____]
                // 대기중임
                // 슬로우 히어로 (대기임)
                BattleUiDynamic.Add(new BattleUiDynamic.PosY(heroUi._tr.gameObject, weightStartTime, weightEndTime, heroUi._tr.position.y, heroUi._tr.position.y - _moveY));
                BattleUiDynamic.Add(new BattleUiDynamic.PosY(heroUi._tr.gameObject, dynStartTime, dynEndTime, heroUi._tr.position.y - _moveY, heroUi._tr.position.y));// 슬로우 타임이끝나면 슬롯으로
            }
        }
        // The rebuilt list keeps only the slots a shown entry moved into, in slot order; iids in
        // the new order with no shown entry get no entry here, and later entries close up the
        // gaps.
        _turnOrderHeroList = new System.Collections.Generic.List<TurnOrderHero>();
		for (int index = 0; index < kMaxTurnOrderHeroCnt; ++index) // 데이터 상에서..
		{
			if (orderDic.ContainsKey(index))  // 데이터 수정..
			{
				_turnOrderHeroList.Add(orderDic[index]);
			}
		}

		BattleUiDynamic.Update();
	}


	public void HandleBattleEvent(BattleEvent battleEvent)
	{
		switch (battleEvent._type)
		{
			case BattleEvent.Type.Death:
				// On Death, every entry whose iid, compared as a string, equals the event's iid is
				// hidden and pooled; index advances only when nothing was removed, so adjacent
				// duplicates are both caught.
				for (int index = 0; index < _turnOrderHeroList.Count;)
				{
					if (_turnOrderHeroList[index]._iid.ToString() == battleEvent._iid)
					{
						UnityEngine.Transform tr = _turnOrderHeroList[index]._tr;
						tr.gameObject.SetActive(false);
						_turnOrderHeroList.RemoveAt(index);
						_remainedHeroTrList.Add(tr);
					}
					else
					{
						index++;
					}
				}
				break;

			default:
                break;
        }
	}
}
