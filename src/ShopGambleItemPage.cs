/*
 * Runs the item gamble tab of the shop: five slots, where slots 0 to 3 sell a random item of a
 * given type for silver and slot 4 sells one for friend points. The slot list comes from
 * GameData._gambleData, which is refreshed by an "item_gamble_list" request whenever the cooldown
 * runs out or the player pays gold to reset it. Buying goes through a chain of steps: a balance
 * and stock check, a confirm box, an "item_gamble" request, and then a timed reveal effect in the
 * shared message box. Message box replies come back to OnResultMsgBox and are routed by the string
 * tag passed when each box was opened.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class ShopGambleItemPage {
    bool _isActive;
    /// <summary>
    /// Maps each slot's Bn_Buy button object to its slot, so a clicked button can be looked up
    /// directly; lookups by slot number instead scan the values through GetGambleItem.
    /// </summary>
    readonly Dictionary<GameObject, GambleItem> _gambleItemDic = new Dictionary<GameObject, GambleItem>();
                             	 
	/// <summary>
	/// True while any slot's GambleItemFx animation is playing, as set by Update; OnClick ignores
	/// every click while it is set.
	/// </summary>
	public bool _playingAni;
	GameObject _tabItemGo;
	/// <summary>
	/// The Bn_Buy object of the slot being bought. It is set in OnSelectGambleItem and read by
	/// RequestItemGamble, ConfirmResult and the "Buy_Ok" reply, so it must stay set until the
	/// purchase result has been confirmed.
	/// </summary>
	GameObject _selectGo;
    ShopGamblePage _shopGameblePage;
    GambleData.GambleItem _selectGambleItem;
	/// <summary>
	/// The item node from the last gamble response; the "Item" click reads its "id" attribute and
	/// the reveal steps read its "code" attribute.
	/// </summary>
	XmlNode _itemNode;
	CommonTooltip _itemInfoPopup;
	/// <summary>
	/// Guards against sending a second list request while one is still in flight; it is cleared
	/// when the ItemGambleListOutput event arrives.
	/// </summary>
	bool _recieveWait;
	float _requestTime;
	GameObject _fxGo;
	/// <summary>
	/// Stays false from the moment a gamble response arrives until Complete runs, so the item
	/// tooltip cannot open in the middle of the reveal.
	/// </summary>
	bool _isItemOpenComplete;
	
	/// <summary>
	/// Must be called before any other member, because every later step uses the tab object and the
	/// five slots built here.
	/// </summary>
	public void Init(ShopGamblePage shopGamblePage, GameObject tabItemGo) {
		_shopGameblePage = shopGamblePage;
		
		_tabItemGo = tabItemGo;
		_tabItemGo.SetActive(false);
			
        // Each slot is a clone of the "ItemSample" child, so the clones share the tab as their
        // parent and are destroyed along with it in Uninit. Setting InstanceId also places the
        // slot at x = (i - 2) * 190, so slots 0 to 4 land at -380, -190, 0, 190 and 380.
        for (int i = 0; i < 5; ++i) {
            GambleItem gambleItem = new GambleItem( _tabItemGo.transform.Find("ItemSample").gameObject );
            gambleItem.InstanceId = i;
            _gambleItemDic[gambleItem.go.transform.Find("Item/Bn_Buy").gameObject] = gambleItem;
        }
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

	public void Uninit() {
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);
		
        _shopGameblePage = null;
        _selectGambleItem = null;
		_selectGo = null;
		_itemNode = null;
		GameObject.Destroy(_tabItemGo);
		_tabItemGo = null;
    }

    public bool IsActive() {
        return _isActive;
    }
    
    /// <summary>
    /// Shows the slots in their current state without animation by using SetState. If no list has
    /// been received, the slots keep the sold-out look they were given in the GambleItem
    /// constructor, and the Cooltime call just above sends the request once the cooldown has
    /// expired.
    /// </summary>
    public void Activate() {
        _isActive = true;
        _tabItemGo.SetActive(true);
        
        Cooltime();
        _selectGambleItem = null;
		
        if (!GameData._gambleData._isRecieveGambleItem) {
        }
        else {
            // GetGambleList returns the entry whose _slot equals i, or null when slot i is missing
            // from the list. A missing slot is shown as sold out.
            for (int i = 0; i < 5; ++i ) {
                GambleData.GambleItem gambleItem = GetGambleList( i );
                if( gambleItem != null ) {
                    
                    if ( i == gambleItem._slot ) {
                        GetGambleItem( i ).SetState(ShopGambleItemPage.GambleItem.Stated.판매);
                        GetGambleItem( i ).InstanceId = gambleItem._slot;
                        GetGambleItem( i ).Type = gambleItem._type;
                        // Slots 0 to 3 are priced in silver and slot 4 in friend points;
                        // BuyGambleItem and OnSelectGambleItem use the same split.
                        if (i < 4)
                            GetGambleItem( i ).Price = gambleItem._silver;
                        else
                            GetGambleItem( i ).Price = gambleItem._friendPoint;
                    } else {
                        GetGambleItem( i ).SetState(ShopGambleItemPage.GambleItem.Stated.품절);
                    }
                }
                else {
                    GetGambleItem( i ).SetState(ShopGambleItemPage.GambleItem.Stated.품절);
                }
            }
        }
    }

    /// <summary>
    /// Closes any open item tooltip and hides the tab. The slots and the received list are kept for
    /// the next Activate.
    /// </summary>
    public void Deactivate() {
        _isActive = false;
		_playingAni = false;
        _itemNode = null;

		if (_itemInfoPopup != null) {
			_itemInfoPopup.Uninit ();
			_itemInfoPopup = null;
		}

		_tabItemGo.SetActive(false);
    }
    
    /// <summary>
    /// Polls each slot's animation every frame. One playing slot is enough to mark the page busy,
    /// which blocks input.
    /// </summary>
    public void Update() {
        if (!IsActive()) {
            return;
        }
        
		bool isPlaying = false;
		for (int i = 0; i < 5; ++i) {
			if(GetGambleItem(i).IsPlaying){
				isPlaying = true;
				break;
			}
		}

		_playingAni = isPlaying;
    }
    
    /// <summary>
    /// Returns true for the four events it handles and false for all others. UnixTimeSecPass
    /// arrives once a second and refreshes the cooldown label, but only while the page is active.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
        switch(gameEvent) {
        case Pj1.GameEvent.UnixTimeSecPass:
            if (IsActive()) {
                Cooltime();
            }
            return true;
        // 아이템 뽑기 리스트 요청 응답
        case Pj1.GameEvent.ItemGambleListOutput:
            _recieveWait = false;
            // Refreshes the slots through the State setter, which plays the exhibition or sold-out
            // animation. Activate uses SetState instead, which does not animate.
            RecieveGambleItemList();
            return true;
        // 아이템 뽑기 요청 응답
        case Pj1.GameEvent.ItemGambleOutput:
            RecieveItemGamble( eventData as XmlDocument );
            return true;
        case Pj1.GameEvent.ItemGambleMissMatchOutput:
            // The "MissMatach" tag goes into the first custom data field, so only the Button01
            // branch of OnResultMsgBox sees it, and it requests a fresh list.
            CommonUi._basicMsgBox.Activate( OnResultMsgBox, 119, null, "MissMatach");
            return true;
        }
        return false;
    }
    
    public void OnClick(GameObject uiObj) {
        if (!IsActive()) {
            return;
        }
        
		if (_playingAni) {
			return;
		}
		
		if (_tabItemGo.activeInHierarchy == false) {
			return;
		}

        // Clicks are routed by the clicked object's name. All five Bn_Buy buttons share one name,
        // and BuyGambleItem tells them apart through the dictionary key.
        switch (uiObj.name) {
        case "Item":
            if (_isItemOpenComplete == true && _itemNode != null) {
                uint code = Convert.ToUInt32(_itemNode.Attributes["id"].Value);
                var drawItem = GameData.GetEqItemData(code);

				_itemInfoPopup = new CommonTooltip();
				_itemInfoPopup.Init(CommonUi._basicMsgBox.GetBoxGo().transform.Find("Tooltips").gameObject, CommonUi._tooltipCenterPos, false);
				_itemInfoPopup.SetFrameItemInfo(new CommonItemInfo(), drawItem, null, null, null, TextMacro.TextUI.Text_확인, null, null, null, SelectCallBack, null);
            }
            break;
        case "Bn_Reset":
            Reset();
            break;
        case "Bn_Buy":
            BuyGambleItem(uiObj);
            break;
        }
    }

	void SelectCallBack(CommonTooltip select){
		_itemInfoPopup.Uninit();
		_itemInfoPopup = null;
	}

    /// <summary>
    /// Passing isCoolReset = true clears the wait flag first, so a paid reset is always sent even
    /// if a normal request is still pending. Without it, a pending request drops the call.
    /// </summary>
    void RequestGambleItemList(bool isCoolReset = false) {
        if (isCoolReset) {
            _recieveWait = false;
        }
        if (_recieveWait) {
            return;
        }
        
        _recieveWait = true;
        _requestTime = Time.time;
        
        Pj1.RequestWww("item_gamble_list", Protocol.ItemGambleList.MakeInput(isCoolReset));
    }
            
    void RecieveGambleItemList() {
        for (int i = 0; i < 5; ++i ) {
            GambleData.GambleItem gambleItem = GetGambleList( i );
            if( gambleItem != null ) {
                GetGambleItem( i ).InstanceId = gambleItem._slot;
                GetGambleItem( i ).Type = gambleItem._type;
                if (i < 4)
                    GetGambleItem( i ).Price = gambleItem._silver;
                else
                    GetGambleItem( i ).Price = gambleItem._friendPoint;
                GetGambleItem( i ).State = ShopGambleItemPage.GambleItem.Stated.판매;
            }
            else {
                GetGambleItem( i ).State = ShopGambleItemPage.GambleItem.Stated.품절;
            }
        }
    }
    
    /// <summary>
    /// Linear search of the received list by slot number; the first entry with a matching _slot
    /// wins, and null means the slot is absent.
    /// </summary>
    GambleData.GambleItem GetGambleList(int slot) {
        for (int i = 0; i < GameData._gambleData._gambleItemList.Count; i++)
        {
            if (GameData._gambleData._gambleItemList[i]._slot == slot)
            {
                return GameData._gambleData._gambleItemList[i];
            }
        }

        return null;
    }

    void GambleItemView() {
        foreach (GambleItem gambleItem in _gambleItemDic.Values) {
            gambleItem.PlaySetting(gambleItem.State);
        }
    }

    /// <summary>
    /// Looks a slot up by InstanceId rather than by position in the dictionary. The lookup only
    /// holds because InstanceId is reassigned from a _slot value that equals the index, and it
    /// asserts and returns null when no slot matches.
    /// </summary>
    GambleItem GetGambleItem( int index ) {
        foreach (GambleItem gambleItem in _gambleItemDic.Values) {
            if ( gambleItem.InstanceId == index ) {
                return gambleItem;
            }
        }

        Util.Assert( false );
        return null;
    }

    /// <summary>
    /// Opens confirm box 60 with the item type name and price. The "Buy" tag in the second custom
    /// data field routes Button02 to RequestItemGamble.
    /// </summary>
    void OnSelectGambleItem(GameObject uiObj) {
        if (_gambleItemDic.ContainsKey(uiObj)) {
            _selectGo = uiObj;
            var strs = new string[] { ItemUtil.GetItemTypeName(_gambleItemDic[uiObj].Type) };
            var priceStr = _gambleItemDic[uiObj].Price.ToString();
            BasicMsgBox.Icon icon = BasicMsgBox.Icon.Silver;
            if (_gambleItemDic[uiObj].InstanceId == 4)
                icon = BasicMsgBox.Icon.FriendPoint;

            CommonUi._basicMsgBox.Activate(OnResultMsgBox, 60, strs, null, "Buy", icon, priceStr);
        }
    }
    
    /// <summary>
    /// Checks happen in order: first the currency balance, then free stock space, and only then the
    /// confirm box. For example, a silver slot priced at 1000 with 800 silver opens box 35, which
    /// offers the silver shop. If the stock count is at or above _eqItemStockSlotCount, box 61
    /// offers to go to the stock page.
    /// </summary>
    void BuyGambleItem(GameObject uiObj) {
        if (!_gambleItemDic.ContainsKey(uiObj)) {
            Util.Assert( false );
            return;
        }
        
        if (_gambleItemDic[uiObj].InstanceId < 4) {
            if (GameData._userData._silver < _gambleItemDic[uiObj].Price) {
                CommonUi._basicMsgBox.Activate(OnResultMsgBox, 35, null, null, "Silver_Buy");
            }
            else {
                if (GameData.GetStockItemCount() >= GameData._itemData._eqItemStockSlotCount) {
                    CommonUi._basicMsgBox.Activate(OnResultMsgBox, 61, null, null, "StockPage");
                }
                else {
                    OnSelectGambleItem(uiObj);
                }

            }
        } else {
            if (Friend._curFriendPoint < _gambleItemDic[uiObj].Price) {
                // This box is opened without a callback, so its buttons trigger nothing on this
                // page.
                CommonUi._basicMsgBox.Activate(null, 63);
            }
            else {
                if (GameData.GetStockItemCount() >= GameData._itemData._eqItemStockSlotCount) {
                    CommonUi._basicMsgBox.Activate(OnResultMsgBox, 61, null, null, "StockPage");
                }
                else {
                    OnSelectGambleItem(uiObj);
                }

            }

        }
    }
    
    /// <summary>
    /// Remaining seconds are the target unix time minus the current time, clamped at zero; for
    /// example, a target of 1000 at time 940 gives 60. At zero, the list is marked stale and one
    /// request is sent. The wait flag stops the once-a-second calls from sending more while that
    /// request is pending.
    /// </summary>
    void Cooltime() {
        int time = (int)Mathf.Max(GameData._gambleData._itemGambleUpdateCooltimeTargetUnixTime - Util.GetUnixTimestampUtcNow(true), 0);
        _tabItemGo.transform.Find("Reset/Label_Cooltime").GetComponent<UILabel>().text = Util.GetSuitableTimeStr(time);
        if (time <= 0) {
            GameData._gambleData._isRecieveGambleItem = false;
            
            if (!_recieveWait) {
                RequestGambleItemList(false);
            }
        }
    }
    
    /// <summary>
    /// While the cooldown is running, an early reset costs _itemGambleUpdateCooltimeResetGold, or
    /// opens a link to the gold shop if the player has too little gold. Once the cooldown has
    /// expired, a normal request is sent instead.
    /// </summary>
    void Reset() {
        int time = (int)Mathf.Max(GameData._gambleData._itemGambleUpdateCooltimeTargetUnixTime - Util.GetUnixTimestampUtcNow(true), 0);
        if (time > 0) {
            if (GameData._userData._gold >= GameData._gambleData._itemGambleUpdateCooltimeResetGold)
            {
                CommonUi._basicMsgBox.Activate(OnResultMsgBox, 64, null, null, "ShopGambleItemListReset", BasicMsgBox.Icon.Gold, GameData._gambleData._itemGambleUpdateCooltimeResetGold.ToString());
            }
            else {
                CommonUi._basicMsgBox.Activate(OnResultMsgBox, 43, null, null, "Gold_Buy");
            }
        }
        else {
            RequestGambleItemList();
        }
    }
    
    /// <summary>
    /// Button02 replies are routed by customData02 and Button01 replies by customData01, so each
    /// box places its tag in the field that matches the button it expects.
    /// </summary>
    void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02) {
        if (button == BasicMsgBox.Button.Button02) {
            var str = customData02 as string;
            if (str == "ShopGambleItemListReset") {
                int txtnum = UnityEngine.Random.Range(1, 3);
                var gamblerMent = TableData.GetStr("db_npc", string.Format("gamble_reset_{0}", txtnum), "text");
                _shopGameblePage.SetSpeach(gamblerMent);
                
                RequestGambleItemList( true );
            } else if (str == "StockPage") {     
                if (Pj1._dailyQuestMgr != null) {
                    Pj1._dailyQuestMgr.GetDailyQuestUi().ProcessQuestWindowClose();
                }
                
                _shopGameblePage.SetNextPage( "StockPage2" );
            }
            else if (str == "Buy") {
                RequestItemGamble();
            } else if (str == "Gold_Buy") {
                GoToShop(ShopCashPage.Tab.Gold);
            } else if (str == "Silver_Buy") {
                GoToShop(ShopCashPage.Tab.Silver);
            }
        } else if (button == BasicMsgBox.Button.Button01) {
            var str = customData01 as string;
            if (str == "Buy_Ok") {
                // Marks the bought slot as sold out. The loop then checks all five slots and has
                // the NPC speak the sold-out line only when none is left on sale.
                _gambleItemDic[_selectGo].State = GambleItem.Stated.품절;
                _selectGo = null;
                // MoveNext is called once before the loop, so Current holds the first slot on
                // entry; each pass that does not break advances to the next slot.
                Dictionary<GameObject,ShopGambleItemPage.GambleItem>.Enumerator e = _gambleItemDic.GetEnumerator();
                e.MoveNext();
                bool bGetSoldOut = true;
                for(int i = 0 ;i<_gambleItemDic.Count ; ++i)
                {
                    GambleItem item = e.Current.Value;
                    
                    if (item.State != GambleItem.Stated.품절)
                    {
                        bGetSoldOut = false;
                        break;
                    }
                    e.MoveNext();
                }

                if (bGetSoldOut)
                {
                    var gamblerMent = TableData.GetStr("db_npc", "gamble_soldout", "text");
                    _shopGameblePage.SetSpeach(gamblerMent);
                }
            } else if (str == "MissMatach") {
                RequestGambleItemList();
            }
        }
    }

    /// <summary>
    /// Switches the current stage page to the cash shop on the given tab and records this page's
    /// object as the page to return to.
    /// </summary>
    void GoToShop(ShopCashPage.Tab tabPage = ShopCashPage.Tab.Invalid) {
        var shop = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
        shop._tabPage = tabPage;
        shop.Activate();
        Pj1._gameMgr._stageMgr._curStage._curPage = shop;
        UiUtil.PreviousPage = _shopGameblePage.GetPageGo();
    }

    /// <summary>
    /// Only the slot and the type of the selected slot are sent. For slot 4, friend points are
    /// deducted locally as soon as the request is sent; silver is not touched here.
    /// </summary>
    void RequestItemGamble() {
        GambleData.GambleItem gambleItem = new GambleData.GambleItem();

        gambleItem._slot = _gambleItemDic[_selectGo].InstanceId;
        gambleItem._type = _gambleItemDic[_selectGo].Type;

        Pj1.RequestWww("item_gamble", Protocol.ItemGamble.MakeInput(gambleItem));

        if(gambleItem._slot == 4)
            Friend._curFriendPoint -= _gambleItemDic[_selectGo].Price;
	}
    
    /// <summary>
    /// Stores the drawn item node, then resets the reveal flag before starting the reveal sequence.
    /// </summary>
    void RecieveItemGamble(XmlDocument outputDoc) {
        XmlNode output = outputDoc.DocumentElement;
        XmlNode drawItem = output.SelectSingleNode("./item_stock/item");
		_itemNode = drawItem;

		_isItemOpenComplete = false;
		CheckRecieve ();
    }

	/// <summary>
	/// When there is no item node yet, this plays the message box's "Item_Open" animation and
	/// checks again when it ends. Once a node is present, it schedules the four reveal steps and
	/// blocks Esc until Complete re-enables it.
	/// </summary>
	void CheckRecieve() {
		if (_itemNode == null) {
			CommonUi._basicMsgBox.GetObject().GetComponent<AnimatorPlayer>().AnimatorPlayCallback("Item_Open", CheckRecieve);
		} else {
			//Fx : 오픈시작 -> 결과보여주기 -> 오픈끝나고 -> 확인버튼 활성화

            List<FxCallBack> fxCallbackList = new List<FxCallBack>();
            fxCallbackList.Add(new FxCallBack(0.0f, 1.0f, ConfirmResult));
            fxCallbackList.Add(new FxCallBack(0.3f, 0.5f, OpenFxStart));
            fxCallbackList.Add(new FxCallBack(0, 0.5f, OpenFxEnd));
            fxCallbackList.Add(new FxCallBack(0.7f, 1f, Complete));

            _shopGameblePage.AvailableEsc = false;
            Pj1._gameMgr.FxCallbackPlay("BuyItem", fxCallbackList);
		}
	}
	 /// <summary>
	 /// Opens the result box with the colored item name and the tag "Buy_Ok". Its confirm controls
	 /// stay hidden until Complete runs. Daily quest 101 counts every draw, and quest 102 counts
	 /// only draws of grade 4 or higher.
	 /// </summary>
	 void ConfirmResult() {
		uint code = Convert.ToUInt32(_itemNode.Attributes["code"].Value);
        int level = Convert.ToInt32(_itemNode.Attributes["level"].Value);

		var name = ItemUtil.GetStrValue(code.ToString(), ItemUtil.DbAtrbBase.name); // Level 01~15까지 다리고 있어서 Level 제거
		name = ItemUtil.GetItemNameColor(code, name);
		string[] _param = {name, null};
        CommonPrize prize = new CommonPrize();
        prize.Type = CommonPrize.CommonType.Item_Ran;
        prize.Param1 = _gambleItemDic[_selectGo].Type;
        CommonUi._basicMsgBox.ActiveResultConfirm(OnResultMsgBox, 65, _param, "Buy_Ok", null, null, prize);
		CommonUi._basicMsgBox.SetActResultConfirmUI(false);
		Pj1._dailyQuestMgr.SuccessQuest(101);
        var itemGrade = ItemUtil.GetIntValue(code.ToString(), ItemUtil.DbAtrbBase.grade);
        if (itemGrade >= 4) {
            Pj1._dailyQuestMgr.SuccessQuest(102);
        }
	}
	
	/// <summary>
	/// Spawns the draw effect over the result box's "Item" slot, one layer above the message box
	/// page so that it renders on top.
	/// </summary>
	void OpenFxStart(){
		//시작하기
		var go = ResourcesBundle.Load("Effect/Fx_Get_Item_gamble") as GameObject;
		_fxGo = Util.CreateGameObject(go, null);
        _fxGo.transform.localScale = Vector3.one;
		_fxGo.transform.position = CommonUi._basicMsgBox.GetConfirmObject().transform.Find("Item").position;
        UiUtil.SetUiLayer(_fxGo.transform, CommonUi._basicMsgBox.GetPageGo().layer + 1);
        Pj1._soundMgr.AddSound("sfx_item_draw");
	}
	
	/// <summary>
	/// Shows the actual drawn item, by its code, in the result box.
	/// </summary>
	void OpenFxEnd(){
		//아이템 보여주기
		CommonPrize prize = new CommonPrize();
		prize.Type = CommonPrize.CommonType.Item_Fixed; 
		prize.Param1 = Convert.ToInt32(_itemNode.Attributes["code"].Value);
		UiUtil.SetPrize(CommonUi._basicMsgBox.GetConfirmObject(), prize);
		CommonUi._basicMsgBox.SetResultConfirmDesc (prize);
	}
	
	/// <summary>
	/// Ends the reveal: it shows the confirm controls, removes the effect, allows the item tooltip,
	/// clears the "BuyItem" callbacks and re-enables Esc.
	/// </summary>
	void Complete(){
		//끝나기
		CommonUi._basicMsgBox.SetActResultConfirmUI (true);
		GameObject.Destroy (_fxGo);
		_fxGo = null;
		_isItemOpenComplete = true;
		Pj1._gameMgr.FxCallbackClear("BuyItem");
		
		Pj1._soundMgr.AddSound("evm_satisfied");
        _shopGameblePage.AvailableEsc = true;
	}



	//각각의 아이템 요소
	public class GambleItem {	
		public GameObject go;
		private int instanceId = -1;
		private int type;
        private int price;
		
        private Animator ani;
		private UITexture txur_item;
		private Stated state = Stated.품절;
		private GambleItemFx aniFx;

		/// <summary>
		/// Clones the sample into the sample's own parent and starts the clone showing the sold-out
		/// view with its animator disabled. The slot number stays -1 until InstanceId is assigned.
		/// </summary>
		public GambleItem( GameObject sample ) {
            go = Util.AddUiObj(sample.transform.parent.gameObject, sample);
            go.SetActive(true);

			go.transform.Find("Exhibition").gameObject.SetActive(false);
			go.transform.Find("Item").gameObject.SetActive(false);
			go.transform.Find("Soldout").gameObject.SetActive(true);

			txur_item = go.transform.Find("Item/ItemSlot_0/Texture_Item").GetComponent<UITexture>();
			ani = go.GetComponent<Animator>();
			ani.enabled = false;
			aniFx = go.GetComponent<GambleItemFx>();
		}

		public void Init(int _id, int _type, int _price) {
            InstanceId = _id;
            Type = _type;
            Price = _price;
		}

		public void Uninit() {
			ani = null;
			GameObject.Destroy(go);
			go = null;
        }

        /// <summary>
        /// Resets only the stored type and price; the name and price labels keep their old text.
        /// </summary>
        public void Clear()
		{
			type = 0;
			price = 0;
		}

		public void OnClick() {
			
        }
		
		public void PlaySetting(Stated st){
			aniFx.PlaySoldOut(InstanceId);
		}

		IEnumerator Setting(Stated st){
			yield return new WaitForSeconds(instanceId * 0.1f);
			State = st;
		}

        /// <summary>
        /// Sets the state without animation by toggling the three child views directly. A sold-out
        /// state also clears the type and price.
        /// </summary>
        public void SetState(Stated stats) {
			ani.enabled = false;
            state = stats;

            if (stats == Stated.판매) {
				go.transform.Find("Exhibition").gameObject.SetActive(false);
				go.transform.Find("Item").gameObject.SetActive(true);
				go.transform.Find("Soldout").gameObject.SetActive(false);
            }
            else {
				go.transform.Find("Exhibition").gameObject.SetActive(false);
				go.transform.Find("Item").gameObject.SetActive(false);
				go.transform.Find("Soldout").gameObject.SetActive(true);
				Clear();
            }
        }

        public Stated State {
			get {
				return state;
			}

			// Unlike SetState, assigning the state here plays the matching GambleItemFx animation
			// for this slot.
			set {
				state = value;
				if (state == Stated.판매) {
					aniFx.PlayExhibition(instanceId);
				} 
				else {
						Clear();
						aniFx.PlaySoldOut(instanceId);
				}
			}
		}
        
        public int InstanceId {
            get {
                return instanceId;
            }
            
            // Besides storing the slot number, the setter places and styles the slot. Slots below
            // 4 get the green silver look, while slot 4 gets the grey friend-point look and its
            // own set of button sprites.
            set {
                instanceId = value;
                var localPos = new Vector3((instanceId - 2) * 190f, 58, 0);
                go.transform.localPosition = localPos;
				UILabel label_Title = go.transform.Find("Item/Label_Title").GetComponent<UILabel>();
				UISprite sprite_Box = go.transform.Find("Item/Sprite_Box").GetComponent<UISprite>();
				UISprite sprite_Frame = go.transform.Find("Item/Sprite_Frame").GetComponent<UISprite>();
				UISprite background = go.transform.Find("Item/Bn_Buy/Background").GetComponent<UISprite>();
				UISprite sprite = go.transform.Find("Item/Bn_Buy/Sprite").GetComponent<UISprite>();
				UISprite Boxsprite = go.transform.Find("Item/ItemSlot_0/Sprite_Box").GetComponent<UISprite>();

				Color imp_color = new Color( 18f / 255f, 126f / 255f, 99f/ 255f );
				Color imp_box_color = new Color( 18f/ 255f, 245f / 255f, 179 / 255f, 130f / 255f);
				Color imp_frame_color = new Color( 18F / 255f, 222f / 255f, 173f / 255f, 255f / 255f);

				if (instanceId < 4) {
					label_Title.color = imp_color;
					sprite_Box.color = imp_box_color;
					sprite_Frame.color = imp_frame_color;
					background.spriteName = "btn_imp";
					sprite.spriteName = "icon_silvercoin";

					Boxsprite.spriteName = "shop_box_gamble2";
				} else {
					label_Title.color = new Color(195f / 255f, 189f / 255f, 189f / 255f, 255f / 255f);
					sprite_Box.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 98 / 255f);
					sprite_Frame.color = new Color(134f / 255f, 137f / 255f, 137f / 255f, 255f / 255f);
					background.spriteName = "btn_info";
					sprite.spriteName = "icon_fspoint";

					Boxsprite.spriteName = "shop_box_gamble";

					UIImageButton imageButton = go.transform.Find("Item/Bn_Buy").GetComponent<UIImageButton>();
					imageButton.normalSprite = imageButton.hoverSprite = imageButton.disabledSprite = "btn_info";
					imageButton.pressedSprite = "btn_info_on";
				}
			}
		}

		public int Type {
			get {
				return type;
			}
			
			// Updates the name label and the icon texture from the item type.
			set {
				type = value;
				go.transform.Find("Item/Label_Name").GetComponent<UILabel>().text = ItemUtil.GetItemTypeName(type);
				ItemUtil.SetItemIconFromType(txur_item, type);
			}
        }
        
        public int Price {
            get {
                return price;
            }
            
            // The label shows the price with thousands separators.
            set {
                price = value;
				var itemPriceLabel = go.transform.Find("Item/Bn_Buy/Label").GetComponent<UILabel>();
				itemPriceLabel.text = Util.GetComma(price);
            }
        }

		public bool IsPlaying {
			get {
				return aniFx.IsPlaying;
			}

			set {
				aniFx.IsPlaying = value;
			}
		}

		/// <summary>
		/// 판매 means on sale and shows the "Item" view, while 품절 means sold out and shows the
		/// "Soldout" view.
		/// </summary>
		public enum Stated {
			판매 = 0,
			품절 = 1,
		}
    }

   
}
