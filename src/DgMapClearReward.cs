/*
 * Runs the reward box shown after a dungeon map is cleared. Activate clones one tile per reward
 * into a scroll view: a silver total first, then items, hero pictures and cherry stat rewards from
 * the acquired prize list. It lays the tiles out in fixed slot layouts or a five-column grid.
 * Locked prizes are opened one per second by UpdateAutoRelease, or all at once by the open-all
 * button. Each opened prize is queued as a ReleaseObject that Update animates in two 0.1 s steps.
 * ProcessLockReleaseEnd swaps the open-all button for the camp button once nothing stays locked.
 * Pressing camp sets _deactivate, which the owner is expected to read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DgMapClearReward
{

    /// <summary>
    /// Set by the camp button; this class never acts on it, so the owning code must poll it and
    /// call Deactivate.
    /// </summary>
    public bool                     _deactivate = false;

    private GameObject              _rewardUi = null;
    private GameObject              _scrollUi = null;
    private GameObject              _scrollParentUi = null;        
    private GameObject              _allOpenBtn = null;
    private GameObject              _campBtn = null;

    /// <summary>
    /// True while any release animation is queued; OnClick ignores camp, picture and tile clicks
    /// while it is set.
    /// </summary>
    private bool                    _releaseActive = false;

    private string                  _viewHeroCode = string.Empty;

    private GameObject              _itemAttributeBtn = null;
    private GameObject              _itemPicPopup = null;

    /// <summary>
    /// Tiles in display order: the silver tile, when present, comes first, followed by prize tiles
    /// named "RewardItem_" plus their index in the acquired prize list.
    /// </summary>
    private List<GameObject>        _itemList = new List<GameObject>();
    /// <summary>
    /// Length of each of the two steps of a release animation, so one tile takes about 0.2 s from
    /// queue to removal.
    /// </summary>
    private float                   _releaseTime = 0.1f;
    private List<ReleaseObject>     _releaseLock = new List<ReleaseObject>();
    private GameObject              _toolTipGo = null;

    private float                   _autoReleaseTime = 1.0f;
    /// <summary>
    /// Starts equal to _autoReleaseTime, so the first UpdateAutoRelease call opens a prize at once
    /// instead of waiting a full second.
    /// </summary>
    private float                   _autoReleaseTimer = 1.0f;

    /// <summary>
    /// Latches after the first automatic scroll, so the view jumps at most once per activation.
    /// </summary>
    private bool                    _autoScrollMove = false;
    /// <summary>
    /// Also set by ProcessLockReleaseEnd during Activate, which stops auto release right away when
    /// nothing is locked.
    /// </summary>
    private bool                    _releaseAllEnd = false;

    //------------------------------------------------
    // 초기화
    //------------------------------------------------
    public void Init(GameObject rewardPage, GameObject toolTipGo)
    {
        _rewardUi = rewardPage.transform.FindChild("box_reward").gameObject;
        _scrollUi = _rewardUi.transform.FindChild("Scroll View").gameObject;
        _scrollParentUi = _scrollUi.transform.FindChild("scroll_view_item_parent").gameObject;        
        _itemAttributeBtn = _rewardUi.transform.FindChild("Item").gameObject;
        // The Item child is a hidden template; every reward tile is a clone of it.
        _itemAttributeBtn.SetActive(false);
        _allOpenBtn = _rewardUi.transform.FindChild("Image Button_item").gameObject;
        _campBtn = _rewardUi.transform.FindChild("Image Button_camp").gameObject;

        _rewardUi.SetActive(false);
        _toolTipGo = toolTipGo;
    }

    //------------------------------------------------
    // 시작
    //------------------------------------------------
    public void Activate(int boxSilverPrize)
    {
        _rewardUi.SetActive(true);

        // Silver must be inserted before the prizes so it takes the first tile and slot.
        ProcessInsertSilverData(boxSilverPrize);
        ProcessInsertItemData();
        // Positions depend on the final tile count, so layout runs only after all tiles exist.
        ProcessItemPosition();

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(this.OnClick));

        // Runs once up front so the camp button appears immediately when there is nothing to open.
        ProcessLockReleaseEnd();
    }

    //------------------------------------------------
    // 비활성화 시 해제 처리
    //------------------------------------------------
    public void Deactivate()
    {
        // Tiles in _itemList are only forgotten here, not destroyed; only the picture pop-up is
        // destroyed.
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

        if (_itemPicPopup != null)
        {
            GameObject.Destroy(_itemPicPopup);
            _itemPicPopup = null;
        }

        _itemList.Clear();
        _releaseLock.Clear();
    }

    //------------------------------------------------
    // silver 인포 정보 생성
    //------------------------------------------------
    private void ProcessInsertSilverData(int boxSilverPrize)
    {
        //-- 드랍 해택에 의한 보상액 정보를 추가한다.
        if (GameData._dungeonData._totalSilver > 0)
        {
            // 순수하게 드랍으로 획득한 실버량을 구한다.
            int resultTotalSilver = GameData._dungeonData._totalSilver - boxSilverPrize;            

            // 기본 사용 마커를 가져온다.
            UserData.Marker baseMarker = GameData._userData.GetActiveMarker();
            // Reads the active marker's silver_r column as a percentage string; with no marker,
            // the lookup is skipped.
            string baseSilverR = baseMarker == null ? null : TableData.GetStr("db_marker", baseMarker._code, "silver_r");
            float baseSilverAdd = 0f;
            if (baseSilverR != null && baseSilverR != string.Empty && baseSilverR != "0") {
                // The percentage becomes a fraction of the drop-only silver, e.g. "10" on 800
                // silver gives 80.
                baseSilverAdd = System.Convert.ToSingle(baseSilverR) * 0.01f;
                baseSilverAdd = resultTotalSilver * baseSilverAdd;
            }
            
            float eventSilverR = 0.0f;
            // Rates from every active silver event are summed before they are applied, so two 5%
            // events act as one 10% bonus.
            for (int i = 0; i < GameData._eventData.Count; i++)
            {
                EventData.Event e = GameData._eventData.GetEvent(i);
                if (e.IsSilver)
                {
                    eventSilverR += System.Convert.ToSingle(e.silver_rate);
                }
            }

            if (eventSilverR > 0)
            {
                eventSilverR *= 0.01f;
                eventSilverR = resultTotalSilver * eventSilverR;
            }

            if (baseSilverAdd > 0f || eventSilverR > 0f) {
                // The two bonuses are added together and then rounded to the nearest integer by
                // Convert.ToInt32.
                resultTotalSilver += System.Convert.ToInt32(baseSilverAdd + eventSilverR);
            }

            // Worked example: a total of 1000 with a box prize of 200 leaves 800 from drops; a 10%
            // marker and 10% of events add 80 each; the final amount is 800 + 160 + 200 = 1160.
            resultTotalSilver += boxSilverPrize;
            //--

            GameObject o = Util.CreateGameObject(_itemAttributeBtn, null, true);
            o.SetActive(true);
            o.transform.parent = _scrollParentUi.transform;
            o.transform.localPosition = Vector3.zero;
            o.transform.localScale = Vector3.one;
            // Named "silver" rather than "RewardItem_", so the release loops and tile clicks all
            // skip this tile.
            o.name = "silver";
            //--
            o.transform.FindChild("unknown_item").gameObject.SetActive(false);
            GameObject unlockGoods = o.transform.FindChild("unlock_goods").gameObject;
            unlockGoods.SetActive(true);
            UISprite unlockGoodsSprite = unlockGoods.transform.FindChild("unlock_item").GetComponent<UISprite>();
            unlockGoodsSprite.spriteName = "icon_silvercoin"; // 현재는 silver 가 있으므로... 강제로 설정해준다.
            o.transform.FindChild("unlock_Item").gameObject.SetActive(false);
            o.transform.FindChild("unknown_picture").gameObject.SetActive(false);
            o.transform.FindChild("unlock_picture").gameObject.SetActive(false);
            o.transform.FindChild("Item_info").gameObject.SetActive(true);

            _itemList.Add(o);

            // Label_grade1 ~ Label_grade7 중 7 번만 켜주는 역활..
            for (int levelIdx = 1; levelIdx < 8; levelIdx++)
            {
                // Only the seventh grade label is used, to show the comma-formatted silver total;
                // the other six are hidden.
                Transform levelTrans = o.transform.FindChild("Item_info/Label_grade" + levelIdx);

                if (levelIdx == 7)
                {
                    levelTrans.GetComponent<UILabel>().text = Util.GetComma(resultTotalSilver);
                    levelTrans.gameObject.SetActive(true);

                    Animator anim = levelTrans.GetComponent<Animator>();
                    if (anim != null)
                    {
                        anim.Play("Reward_basic");
                    }
                }
                else
                {
                    levelTrans.gameObject.SetActive(false);
                }
            }
        }
    }

    //------------------------------------------------
    // Item 정보 생성
    //------------------------------------------------
    private void ProcessInsertItemData()
    {
        ArrayList acqPrizeList = GameData._dungeonData.GetAcqPrizeList();
        for (int i = 0; i < acqPrizeList.Count; i++)
        {
            // The index i is written into the tile name and parsed back later, so the acquired
            // prize list must keep its order while this page is shown.
            Prize prize = acqPrizeList[i] as Prize;
            // Sold items get no tile and fall through to the picture and cherry checks.
            if (prize._itemCode != 0 && !prize._itemSelled)
            {
                GameObject o = Util.CreateGameObject(_itemAttributeBtn, null, true);
                o.SetActive(true);
                o.transform.parent = _scrollParentUi.transform;
                o.transform.localPosition = Vector3.zero;
                o.transform.localScale = Vector3.one;
                o.name = "RewardItem_" + i;

                ItemData.Item item = new ItemData.Item();
                item._code = prize._itemCode;
                // Level 0 is used only to get the item type for the placeholder icon; the tooltip
                // later uses the prize's real level.
                item._level = 0;

                int itemType = ItemUtil.GetItemType(item);

                UISprite unknownSprite = o.transform.FindChild("unknown_item/Node_Item").GetComponent<UISprite>();
                unknownSprite.spriteName = ItemUtil.GetItemNodeSpriteName(itemType);

                UITexture iconTexture = o.transform.FindChild("unlock_Item/Sprite").GetComponent<UITexture>();
                UISprite gradeSprite = o.transform.FindChild("unlock_Item/Sprite_grade").GetComponent<UISprite>();
                UISprite frameSprite = o.transform.FindChild("unlock_Item/Sprite_frame").GetComponent<UISprite>();

                ItemUtil.SetItemIconFromCode(iconTexture, prize._itemCode.ToString());
                string gradeSpriteName = ItemUtil.GetItemGradeSpriteName(prize._itemCode, 0);
                gradeSprite.spriteName = gradeSpriteName;
                string frameSpriteName = ItemUtil.GetItemGradeSlotName(prize._itemCode);
                frameSprite.spriteName = frameSpriteName;

                string reqLv = ItemUtil.GetStrValue(prize._itemCode.ToString(), ItemUtil.DbAtrbBase.reqLv);
                o.transform.FindChild("unlock_Item/Label_down").GetComponent<UILabel>().text = ("LV " + reqLv);

                _itemList.Add(o);

                // Item prizes keep the lock state they arrived with: a locked one shows the
                // unknown placeholder, while an unlocked one is revealed straight away.
                if (prize._isLocked)
                {
                    o.transform.FindChild("unlock_goods").gameObject.SetActive(false);
                    o.transform.FindChild("unknown_item").gameObject.SetActive(true);
                    o.transform.FindChild("unlock_Item").gameObject.SetActive(false);
                    o.transform.FindChild("unknown_picture").gameObject.SetActive(false);
                    o.transform.FindChild("unlock_picture").gameObject.SetActive(false);
                    o.transform.FindChild("Item_info").gameObject.SetActive(false);

                    // Puts the Get_Item_E child on the layer after the tile's own; it is shown
                    // when the prize is opened.
                    UiUtil.SetUiLayer(o.transform.FindChild("Get_Item_E"), o.layer + 1);
                }
                else
                {
                    o.transform.FindChild("unlock_goods").gameObject.SetActive(false);
                    o.transform.FindChild("unknown_item").gameObject.SetActive(false);
                    o.transform.FindChild("unlock_Item").gameObject.SetActive(true);
                    o.transform.FindChild("unknown_picture").gameObject.SetActive(false);
                    o.transform.FindChild("unlock_picture").gameObject.SetActive(false);
                    o.transform.FindChild("Item_info").gameObject.SetActive(false);
                }
            }
            else if (prize._heroPicCode != 0)
            {
                if (_itemPicPopup == null)
                {
                    // A single picture pop-up is shared by every hero picture prize and is created
                    // only on first need.
                    _itemPicPopup = Util.AddUiPage(11, "UiPage/UI_Reward_Finish_Picture");
                }

                GameObject o = Util.CreateGameObject(_itemAttributeBtn, null, true);
                o.SetActive(true);
                o.transform.parent = _scrollParentUi.transform;
                o.transform.localPosition = Vector3.zero;
                o.transform.localScale = Vector3.one;
                o.name = "RewardItem_" + i;

                // Grade names count from zero, so a hero grade of 3 gives "grade_2".
                int heroGrade = Util.GetHeroGrade((int)prize._heroPicCode) - 1;
                UISprite gradeSprite = o.transform.FindChild("unlock_picture/Grade").GetComponent<UISprite>();
                gradeSprite.spriteName = string.Format("grade_{0}", heroGrade);
                
                string tHeroPersonCode = "thumb" + Util.GetThreeFiguresHeroPersonCodeStr(prize._heroPicCode);
                Util.SetHeroThumb(o.transform.FindChild("unlock_picture/Sprite_Hero").GetComponent<UITexture>(), tHeroPersonCode, 0, UIDrawCall.Clipping.AlphaClip);

                // Each picture prize overwrites the pop-up's picture, so with several of them the
                // last one processed is what the pop-up shows.
                UiUtil.SetPictureUI(_itemPicPopup.transform.FindChild("Anchor/Picture").gameObject, System.Convert.ToInt32(prize._heroPicCode.ToString()));

                _itemList.Add(o);

                o.transform.FindChild("unlock_goods").gameObject.SetActive(false);
                o.transform.FindChild("unknown_item").gameObject.SetActive(false);
                o.transform.FindChild("unlock_Item").gameObject.SetActive(false);
                o.transform.FindChild("unknown_picture").gameObject.SetActive(true);
                o.transform.FindChild("unlock_picture").gameObject.SetActive(false);
                o.transform.FindChild("Item_info").gameObject.SetActive(false);

                UiUtil.SetUiLayer(o.transform.FindChild("Get_Item_E"), o.layer + 1);

                // Picture prizes are always forced to locked, so every one of them goes through
                // the open animation.
                prize._isLocked = true;
            }
            else if (prize.isCherry())
            {
                GameObject o = Util.CreateGameObject(_itemAttributeBtn, null, true);
                o.SetActive(true);
                o.transform.parent = _scrollParentUi.transform;
                o.transform.localPosition = Vector3.zero;
                o.transform.localScale = Vector3.one;
                o.name = "RewardItem_" + i;

                _itemList.Add(o);

                // Until it is opened, the tile shows this generic stat icon; the clone made below
                // carries the specific cherry icon.
                o.transform.FindChild("unlock_goods/unlock_item").GetComponent<UISprite>().spriteName = "stat_0";

                GameObject cherryObj = o.transform.FindChild("unlock_goods").gameObject;

                // The clone named "cherry" sits beside unlock_goods with the same transform;
                // Update swaps between the two when the tile is opened.
                GameObject cloneCherry = Util.CreateGameObject(cherryObj, null, true);
                cloneCherry.name = "cherry";
                cloneCherry.transform.parent = cherryObj.transform.parent;
                cloneCherry.transform.localPosition = cherryObj.transform.localPosition;
                cloneCherry.transform.localRotation = cherryObj.transform.localRotation;
                cloneCherry.transform.localScale = cherryObj.transform.localScale;

                string cherryType = string.Empty;

                // The first non-zero count decides the icon, in the order int, spr, spd, str, vit,
                // exp; if no count is set, an empty type is passed.
                if (prize._cherryIntCount > 0)
                {
                    cherryType = "int";
                }
                else if (prize._cherrySprCount > 0)
                {
                    cherryType = "spr";
                }
                else if (prize._cherrySpdCount > 0)
                {
                    cherryType = "spd";
                }
                else if (prize._cherryStrCount > 0)
                {
                    cherryType = "str";
                }
                else if (prize._cherryVitCount > 0)
                {
                    cherryType = "vit";
                }
                else if (prize._cherryExp1Count > 0)
                {
                    cherryType = "exp";
                }

                cloneCherry.transform.FindChild("unlock_item").GetComponent<UISprite>().spriteName = CherryUtil.GetCherrySpriteName(cherryType);
                cloneCherry.SetActive(false);

                o.transform.FindChild("unlock_goods").gameObject.SetActive(true);
                o.transform.FindChild("unknown_item").gameObject.SetActive(false);
                o.transform.FindChild("unlock_Item").gameObject.SetActive(false);
                o.transform.FindChild("unknown_picture").gameObject.SetActive(false);
                o.transform.FindChild("unlock_picture").gameObject.SetActive(false);
                o.transform.FindChild("Item_info").gameObject.SetActive(false);

                UiUtil.SetUiLayer(o.transform.FindChild("Get_Item_E"), o.layer + 1);

                // Cherry prizes are also forced to locked.
                prize._isLocked = true;
            }
        }
    }

    //------------------------------------------------
    // Item 위치 설정
    //------------------------------------------------
    private void ProcessItemPosition()
    {
        Transform itemSlot = null;

        bool slotAutoMove = false;

        // Counts 1 to 7 use matching prebuilt layouts; 0, 8 and anything larger use ItemSlot_over,
        // which leaves tile drag scrolling enabled.
        switch (_itemList.Count)
        {
            case 1: itemSlot = _rewardUi.transform.FindChild("ItemSlot/ItemSlot_1").transform; break;
            case 2: itemSlot = _rewardUi.transform.FindChild("ItemSlot/ItemSlot_2").transform; break;
            case 3: itemSlot = _rewardUi.transform.FindChild("ItemSlot/ItemSlot_3").transform; break;
            case 4: itemSlot = _rewardUi.transform.FindChild("ItemSlot/ItemSlot_4").transform; break;
            case 5: itemSlot = _rewardUi.transform.FindChild("ItemSlot/ItemSlot_5").transform; break;
            case 6: itemSlot = _rewardUi.transform.FindChild("ItemSlot/ItemSlot_6").transform; break;
            case 7: itemSlot = _rewardUi.transform.FindChild("ItemSlot/ItemSlot_7").transform; break;

            default:
                slotAutoMove = true;
                itemSlot = _rewardUi.transform.FindChild("ItemSlot/ItemSlot_over").transform; 
                break;
        }
        
        //-- 8개 이하이면 슬롯 위치로 아이템 위치를 설정    
        if (_itemList.Count <= 8)
        {
            // With eight tiles this uses Slot_1 to Slot_8 of ItemSlot_over; with none, nothing is
            // placed.
            for (int i = 0; i < _itemList.Count; i++)
            {
                if (!slotAutoMove)
                {
                    _itemList[i].GetComponent<UIDragScrollView>().enabled = false;
                }

                _itemList[i].transform.localPosition = itemSlot.FindChild("Slot_" + (i + 1)).localPosition;
            }
        }
        else
        {
            //-- 8개 초과이면 직접 수동으로 아이템 위치를 설정      
            Vector3 startPos = itemSlot.FindChild("Slot_1").localPosition;
            // Column and row steps come from the gap between Slot_1 and Slot_2 and between Slot_1
            // and Slot_6 of the over layout.
            float offsetHorX = itemSlot.FindChild("Slot_2").localPosition.x - startPos.x;
            float offsetVerY = itemSlot.FindChild("Slot_6").localPosition.y - startPos.y;
            for (int i = 0; i < _itemList.Count; i++)
            {
                if (!slotAutoMove)
                {
                    _itemList[i].GetComponent<UIDragScrollView>().enabled = false;
                }

                int ver = 0;
                int hor = 0;

                if (i > 0){
                    // Five tiles per row; for example, tile index 7 goes to row 1, column 2. For
                    // index 0 this also gives 0, as the defaults do.
                    ver = i / 5;
                    hor = i % 5;
                }

                _itemList[i].transform.localPosition = new Vector3(startPos.x+(hor * offsetHorX), startPos.y+(ver * offsetVerY), startPos.z);
            }
        }
    }

    //------------------------------------------------
    // 자동 해제 처리  - > 1 초마다 한개씩 찾아간다.
    //------------------------------------------------
    public void UpdateAutoRelease()
    {
        if (_releaseAllEnd)
        {
            return;
        }

        _autoReleaseTimer += Time.deltaTime;

        // At most one prize opens per second, and the timer restarts only when a tick happens.
        if (_autoReleaseTimer >= _autoReleaseTime)
        {
            _autoReleaseTimer = 0.0f;

            ArrayList acqPrizeList = GameData._dungeonData.GetAcqPrizeList();

            // Opens only the first locked prize tile found, then returns; the silver tile is
            // skipped by its name.
            foreach (GameObject itemObj in _itemList)
            {
                if (!itemObj.name.StartsWith("RewardItem_"))
                {
                    continue;
                }

                int prizeIndex = System.Convert.ToInt32(itemObj.name.Substring("RewardItem_".Length));
                Prize prize = acqPrizeList[prizeIndex] as Prize;

                if (prize._isLocked)
                {
                    Pj1._soundMgr.AddSound("sfx_open_something", false);

                    // The prize is unlocked in the shared data at once; the visual swap happens
                    // later in Update.
                    prize._isLocked = false;

                    ReleaseObject releaseObj = new ReleaseObject();
                    releaseObj._obj = itemObj;

                    // The type picks which tile child Update reveals; the same checks are used as
                    // in ProcessInsertItemData.
                    if (prize._itemCode != 0 && !prize._itemSelled)
                    {
                        releaseObj._type = 0;
                    }
                    else if (prize._heroPicCode != 0)
                    {
                        releaseObj._type = 1;
                    }
                    else if (prize.isCherry())
                    {
                        releaseObj._type = 2;
                    }

                    releaseObj._prizeIndex = prizeIndex;

                    releaseObj._obj.transform.FindChild("Get_Item_E").gameObject.SetActive(true);

                    _releaseLock.Add(releaseObj);

                    //--
                    if (!_autoScrollMove && _itemList.Count > 10)
                    {
                        for (int i = 10; i < _itemList.Count; i++)
                        {
                            if (_itemList[i] == releaseObj._obj)
                            {
                                _autoScrollMove = true;

                                Vector3 disVec = new Vector3(0f, -releaseObj._obj.transform.localPosition.y, 0f);

                                SpringPanel.Begin(_scrollUi, disVec, 14f);

                                break;
                            }
                        }
                    }
                    //--

                    return;
                }

            }
        }
    }

    //-----------------------------------
    // Update 처리
    //-----------------------------------
    public void Update()
    {
        UpdateAutoRelease();

        // _releaseActive mirrors whether any animation is queued; OnClick reads it to block
        // clicks.
        if (_releaseLock.Count == 0)
        {
            _releaseActive = false;
            return;
        }

        _releaseActive = true;
        List<ReleaseObject> removeList = new List<ReleaseObject>();

        float offsetTime = 0.0f;
        for (int i = 0; i < _releaseLock.Count; i++)
        {
            ReleaseObject releaseObject = _releaseLock[i];
            Transform trans = releaseObject._obj.transform;

            releaseObject._timer += Time.deltaTime;

            // Two steps per tile: after the first 0.1 s the visuals are swapped and the timer is
            // reset; after the next 0.1 s the tile is queued for removal.
            if (releaseObject._timer >= _releaseTime)
            {
                if (!releaseObject._changeOn)
                {
                    releaseObject._changeOn = true;

                    releaseObject._timer = 0.0f;

                    switch (releaseObject._type)
                    {
                        case 0:
                            trans.FindChild("unlock_goods").gameObject.SetActive(false);
                            trans.FindChild("unknown_item").gameObject.SetActive(false);
                            trans.FindChild("unlock_Item").gameObject.SetActive(true);
                            trans.FindChild("unknown_picture").gameObject.SetActive(false);
                            trans.FindChild("unlock_picture").gameObject.SetActive(false);
                            trans.FindChild("Item_info").gameObject.SetActive(false);
                            break;

                        case 1:
                            trans.FindChild("unlock_goods").gameObject.SetActive(false);
                            trans.FindChild("unknown_item").gameObject.SetActive(false);
                            trans.FindChild("unlock_Item").gameObject.SetActive(false);
                            trans.FindChild("unknown_picture").gameObject.SetActive(false);
                            trans.FindChild("unlock_picture").gameObject.SetActive(true);
                            trans.FindChild("Item_info").gameObject.SetActive(false);
                            break;

                        case 2:
                            trans.FindChild("unlock_goods").gameObject.SetActive(false);
                            // For cherries, the pre-hidden clone replaces the generic unlock_goods
                            // icon.
                            trans.FindChild("cherry").gameObject.SetActive(true);
                            trans.FindChild("unknown_item").gameObject.SetActive(false);
                            trans.FindChild("unlock_Item").gameObject.SetActive(false);
                            trans.FindChild("unknown_picture").gameObject.SetActive(false);
                            trans.FindChild("unlock_picture").gameObject.SetActive(false);
                            trans.FindChild("Item_info").gameObject.SetActive(false);
                            break;
                    }
                }
                else
                {
                    removeList.Add(releaseObject);
                    releaseObject._timer = _releaseTime;
                }
            }
        }

        // Removal is done after the loop so that _releaseLock is not changed while it is being
        // iterated.
        for (int i = 0; i < removeList.Count; i++)
        {
            ReleaseObject releaseObject = removeList[i];
            _releaseLock.Remove(releaseObject);
        }
        removeList.Clear();

        // When the queue empties, ProcessLockReleaseEnd checks whether every prize is now open.
        if (_releaseLock.Count == 0)
        {
            ProcessLockReleaseEnd();
        }
    }

    //-------------------------------------------------------
    // 해제가 완료된 이후 처리
    //-------------------------------------------------------    
    private void ProcessLockReleaseEnd()
    {
        _releaseAllEnd = true;

        //-- all open 이 완료 되었다면
        ArrayList acqPrizeList = GameData._dungeonData.GetAcqPrizeList();
        foreach (Prize prize in acqPrizeList)
        {
            // Only prizes that got a tile are checked; sold items and silver never block the end
            // state.
            if ((prize._itemCode != 0 && !prize._itemSelled) || prize._heroPicCode != 0 || prize.isCherry())
            {
                if (prize._isLocked)
                {
                    _releaseAllEnd = false;
                    break;
                }
            }
        }

        // Once every prize is open, the open-all button is replaced by the camp button; until
        // then, camp cannot be pressed.
        if (_releaseAllEnd)
        {
            _allOpenBtn.SetActive(false);
            _campBtn.SetActive(true);
        }
    }
    
    private void SelectCallBack(CommonTooltip select)
    {
        if (select != null)
        {
            select.Uninit();
        }
    }

    //-----------------------------------
    // 버튼 처리
    //-----------------------------------
    public void OnClick(GameObject uiObj)
    {
        switch (uiObj.name)
        {
            // Queues every locked prize at once, with the same steps as UpdateAutoRelease; the
            // auto-release tick then finds nothing left to open.
            case "Image Button_item":

                ArrayList acqPrizeList = GameData._dungeonData.GetAcqPrizeList();

                foreach (GameObject itemObj in _itemList)
                {
                    if (!itemObj.name.StartsWith("RewardItem_"))
                    {
                        continue;
                    }

                    int prizeIndex = System.Convert.ToInt32(itemObj.name.Substring("RewardItem_".Length));
                    Prize prize = acqPrizeList[prizeIndex] as Prize;

                    if (prize._isLocked)
                    {
                        Pj1._soundMgr.AddSound("sfx_open_something", false);

                        prize._isLocked = false;

                        ReleaseObject releaseObj = new ReleaseObject();
                        releaseObj._obj = itemObj;

                        if (prize._itemCode != 0 && !prize._itemSelled)
                        {
                            releaseObj._type = 0;
                        }
                        else if (prize._heroPicCode != 0)
                        {
                            releaseObj._type = 1;
                        }
                        else if (prize.isCherry())
                        {
                            releaseObj._type = 2;
                        }

                        releaseObj._prizeIndex = prizeIndex;

                        releaseObj._obj.transform.FindChild("Get_Item_E").gameObject.SetActive(true);

                        _releaseLock.Add(releaseObj);

                        //--
                        if (!_autoScrollMove && _itemList.Count > 10)
                        {
                            for (int i = 10; i < _itemList.Count; i++)
                            {
                                if (_itemList[i] == releaseObj._obj)
                                {
                                    _autoScrollMove = true;

                                    Vector3 disVec = new Vector3(0f, -releaseObj._obj.transform.localPosition.y, 0f);

                                    SpringPanel.Begin(_scrollUi, disVec, 14f);

                                    break;
                                }
                            }
                        }
                        //--                        
                    }
                }

                break;
        }

        // Runs after the open-all case; if animations were just queued, the blocking flag is set
        // only by the next Update.
        if (_releaseActive)
        {
            return;
        }

        switch (uiObj.name)
        {
            case "Image Button_camp":                
                _deactivate = true;
                break;

            case "Picture":
                _itemPicPopup.SetActive(false);
                break;

            default:

                if (uiObj.name.StartsWith("RewardItem_"))
                {
                    // Tile clicks are ignored while any release is queued, even when
                    // _releaseActive is still false.
                    if (_releaseLock.Count > 0)
                    {
                        break;
                    }

                    int prizeIndex = System.Convert.ToInt32(uiObj.name.Substring("RewardItem_".Length));
                    ArrayList acqPrizeList = GameData._dungeonData.GetAcqPrizeList();
                    Prize prize = acqPrizeList[prizeIndex] as Prize;

                    // Locked tiles do nothing when clicked; only opened ones show details.
                    if (!prize._isLocked)
                    {
                        //-- 해제된 아이템 정보라면
                        int type = -1;

                        if (prize._itemCode != 0 && !prize._itemSelled)
                        {
                            type = 0;
                        }
                        else if (prize._heroPicCode != 0)
                        {
                            type = 1;
                        }
                        else if (prize.isCherry())
                        {
                            type = 2;
                        }

                        switch (type)
                        {
                            case 0:
                                ItemData.Item item = new ItemData.Item();
                                item._level = prize._itemLevel;
                                item._code = prize._itemCode;
                                item._id = prize._itemId;

                                CommonTooltip select = new CommonTooltip();
                                select.Init(_toolTipGo, CommonUi._tooltipCenterPos);
                                // The tooltip is released by SelectCallBack when its confirm
                                // button is used.
                                select.SetFrameItemInfo(new CommonItemInfo(), item, null, null, null, TextMacro.TextUI.Text_확인, null, null, null, SelectCallBack, null);
                                break;

                            case 1:
                                // Cherry prizes have no detail view, so type 2 does nothing.
                                _itemPicPopup.SetActive(true);
                                break;
                        }
                    }
                }

                break;
        }
    }

    //-----------------------------------------
    // 해제 클래스 정보
    //-----------------------------------------
    private class ReleaseObject
    {
        public GameObject _obj = null;
        /// <summary>
        /// 0 is an item, 1 a hero picture and 2 a cherry, as assigned in UpdateAutoRelease and
        /// OnClick.
        /// </summary>
        public int _type = 0;                // 오픈 타입      
        public float _timer = 0.0f;
        /// <summary>
        /// False during the first timer step; after the visuals are swapped it becomes true, so the
        /// next expiry removes the entry.
        /// </summary>
        public bool _changeOn = false;
        public int _prizeIndex = -1;
    }
}
