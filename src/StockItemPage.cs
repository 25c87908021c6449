/*
 * Shows the equipment stock as a fixed grid of item slots and handles selling items and buying
 * more slots. Init builds 200 slots once. Active either requests the server's item list or has
 * CommonItem build the item entries under the slot parent, and the PostCreateItemData callback
 * then runs RefreshStock. RefreshStock collects the items with no owning hero, and UpdateDraw maps
 * them onto slots, marking slots past the purchased count as over stock. Items are sold one at a
 * time through a tooltip, or in multi sell mode, where picked items leave the grid and are
 * credited as silver locally until Bn_sale_on sends them in one request. Items of grade 4 or
 * higher pass through the warning popup first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic ;

public class StockItemPage {
	
    /// <summary>
    /// Upper bound both for the slots built in Init and for the purchasable slot count; the expand
    /// button is swapped for its disabled form once the slot count reaches it.
    /// </summary>
    const int max_stock_count = 200 ;
    
	bool _isActive ;
    
    /// <summary>
    /// True from pressing Bn_sale until the request is sent; while set, selecting an item queues it
    /// instead of opening a tooltip.
    /// </summary>
    bool _multiSell ;
    
	List<ItemData.Item> _stockItemList = new List<ItemData.Item>() ;
	List<CommonItem> _commonItemList = new List<CommonItem>() ;
	/// <summary>
	/// Items picked in multi sell mode that the server has not confirmed yet; their prices are
	/// already added to the local silver.
	/// </summary>
	List<ItemData.Item> _itemSellList = new List<ItemData.Item>() ;
    
    // goes
    GameObject _pageGo ;
    GameObject _scrollViewGo ;
    GameObject _tooltipParentGo ;
    GameObject _scrollViewItemParentGo ;
    
    UILabel lbl_item_count ;
    ScrollViewFeedBackComponent _scrollFeedBack ;
    PopupItemSellWarning _popupItemSellWarning ;
	/// <summary>
	/// Shop tab picked through the top bar's plus button while a sale was pending; when the sale
	/// result arrives, the page opens this tab instead of refreshing and then resets the field to
	/// Invalid.
	/// </summary>
	ShopCashPage.Tab _btnTab_Plus ;
    
    public void Init( GameObject parentGo )
    {
		_pageGo = parentGo.transform.Find( "Anchor/item" ).gameObject ;
        _pageGo.SetActive(true);
        
		_scrollViewGo = _pageGo.transform.Find( "scroll_view" ).gameObject ;
		
        _tooltipParentGo = _pageGo.transform.parent.Find("Tooltips").gameObject;
        
        lbl_item_count = _pageGo.transform.Find("ItemCount/LB_boxSlotNum").GetComponent<UILabel>() ;
        
        _scrollViewItemParentGo = _scrollViewGo.transform.Find( "scroll_view_item_parent").gameObject ;
		GameObject slotGo = _scrollViewGo.transform.Find( "ItemSlot_0" ).gameObject ;
		
		Vector2 defaultSlotPos = slotGo.transform.localPosition;
		Vector2 intervalValue = new Vector2(10.0f, 10.0f);
		Vector2 slotSize = new Vector2(117.5f, 117.5f);
		
        // Slots are laid out seven per row from the template's position, each step being 117.5
        // plus 10; e.g. slot 9 sits at column 2, row 1, offset by (255, -127.5).
        for( int i = 0;i < max_stock_count;++i )
        {
            int x = ( i % 7 ) ;
            int y = ( i / 7 ) ;
            
            float offsetX = ( slotSize.x + intervalValue.x) * x;
            float offsetY = ( slotSize.y + intervalValue.y) * y;
            
			GameObject newItemSlotGo = Util.CreateGameObject( slotGo, null, true ) ;
			newItemSlotGo.name = string.Format("ItemSlot_{0}", i);
			
			newItemSlotGo.transform.parent = _scrollViewItemParentGo.transform ;
			newItemSlotGo.transform.localScale = new Vector3(1.175f, 1.175f, 1.175f);
			newItemSlotGo.transform.localPosition = new Vector3(defaultSlotPos.x + offsetX, defaultSlotPos.y - offsetY, 0);
			newItemSlotGo.SetActive(true) ;
        }
        _scrollFeedBack = _scrollViewGo.AddComponent<ScrollViewFeedBackComponent>() ;
        if( _scrollFeedBack != null )
        {
            _scrollFeedBack.Init( _scrollViewGo.GetComponent<UIScrollView>(), _scrollViewItemParentGo ) ;
        }
		_popupItemSellWarning = new PopupItemSellWarning();
		_popupItemSellWarning.Init(parentGo);
        
        // The page stays shown while it is built and is hidden at the end, so Active has to show
        // it again.
        _pageGo.SetActive(false);
	}
    
    public void Uninit()
    {
		if( _popupItemSellWarning != null )
		{
			_popupItemSellWarning.Uninit();
			_popupItemSellWarning = null ;
		}
        
		for( int i = 0 ;i < _commonItemList.Count ;++i )
		{
			_commonItemList[i].Uninit() ;
		}
		_commonItemList.Clear() ;
		_itemSellList.Clear() ;
		
		_stockItemList.Clear() ;
        
        lbl_item_count = null ;
        
        _tooltipParentGo = null ;
        _scrollViewGo = null ;
        _pageGo = null ;
	}
	
	public bool IsActive()
    {
		return _isActive ;
	}
	
	public void Active()
    {
		_isActive = true ;
		
        RefreshSellButton();
        RefreshExpandButton();
		
        _pageGo.SetActive(true);
        
		// Without the server's item list, a request is sent instead; otherwise the entries are
		// created with SeleteItem as the selection callback and PostCreateItemData run after
		// creation.
		if( GameData._itemData._eqItemDataListReceived == false )
		{
			Pj1.RequestWww( "item_list", Protocol.ItemList.MakeInput(true, true) ) ;
		}
		else
		{
			CommonItem.CreatedBufferItem( _scrollViewItemParentGo, _commonItemList,  null, SeleteItem, PostCreateItemData, null ) ;
		}
		CommonUi._topUiOfCampPage.SetPlusHandler(PlusHandler);
	}
	
	public void Deactive()
    {
		_isActive = false ;
		// Still in multi sell mode means the pending items were never requested, so their silver
		// added by ItemSellTemp is taken back; once requested, the server's silver stands.
		if( _multiSell )
		{
			foreach( ItemData.Item item in _itemSellList )
			{
				int itemLevel = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.reqLv);
				int itemGrade = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.grade);
				GameData._userData._silver -= (int)HtCore.EvalItemPrice(itemLevel, itemGrade);
			}
		}
	    _multiSell = false ;
		_itemSellList.Clear() ;
		_stockItemList.Clear() ;
        _pageGo.SetActive(false);
		CommonUi._topUiOfCampPage.SetPlusHandler(null);
	}
	
	public void Update()
    {
	}
	
	public bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData )
    {
		if( IsActive() == false ) return false ;
		
		switch( gameEvent )
        {
		case Pj1.GameEvent.StockBuyOutput :
			RecieveExpandStock() ;
            return true ;
		case Pj1.GameEvent.ItemSellOutput :
			// A confirmed sale empties the pending list, so Deactive will not take back silver for
			// it.
			_itemSellList.Clear() ;
			if( _btnTab_Plus == ShopCashPage.Tab.Invalid )
			{
				RefreshStock() ;
			}
            else
			{
				CommonUi._topUiOfCampPage.GoToShop( _btnTab_Plus ) ;
				_btnTab_Plus = ShopCashPage.Tab.Invalid ;
			}
            return true ;
        }
        
        return false;
	}
	
	public void OnClick( GameObject uiObj )
    {
		if( IsActive() == false ) return ;
		
		switch( uiObj.name )
        {
		case "Bn_expendBox" :
			ConfirmExpandStock() ;
            break ;
        case "Bn_sale" :
            // This only enters the mode and swaps the buttons; nothing is sent until Bn_sale_on is
            // pressed.
            _multiSell = true ;
            RefreshSellButton();
            break ;
        case "Bn_sale_on" :
            RequestItemSell() ;
            break ;
			
		case "Bn_Warning_Ok" :
			ItemSellWarningOk() ;
			break ;
		case "Bn_Warning_Cancel" :
		case "Bn_Warning_Close" :
		case "Bn_Warning_Bg" :
			_popupItemSellWarning.Deactive() ;
			break ;
        }
    }
    
    public bool IsEnableMultiSell()
    {
        return _multiSell ;
    }
    
    public void RequestItemSell()
    {
        // An empty list sends no request, but in both cases the mode is left and the buttons are
        // restored.
        if( _itemSellList.Count > 0 )
        {
            Pj1.RequestWww("item_sell", Protocol.ItemSell.MakeInput(_itemSellList)) ;
        }
        _multiSell = false ;
        RefreshSellButton();
    }
	
	bool PlusHandler( ShopCashPage.Tab tab )
	{
		// With pending sales, the sale is sent, the tab is kept for after the result and false is
		// returned; with nothing pending it returns true and does nothing else.
		bool bottomUiDeactive = _itemSellList.Count > 0 ;
		if( bottomUiDeactive == true )
		{
			_btnTab_Plus = tab ;
			RequestItemSell() ;
		}
		return (bottomUiDeactive == false) ;
	}
    
	void PostCreateItemData( ArrayList arrayList )
    {
		for( int i = 0 ;i < _commonItemList.Count ;++i )
		{
			// Each entry's object gets a drag component bound to this scroll view, so dragging
			// over a slot scrolls the grid.
			_commonItemList[i].GetItemObject().AddComponent<UIDragScrollView>().scrollView = _scrollViewGo.GetComponent<UIScrollView>();
		}
        
		RefreshStock() ;
	}
	
	void RefreshStock()
	{
		Transform focusObjectTransform = _scrollViewGo.transform ;
        
        // 먼저 _stockItemList에 heroId 값이 0인 장비(창고에 있는 장비) 넣어준다.
        UpdateData();
        UpdateDraw();
		
        if( _scrollFeedBack != null )
		{
            // While the stock is not full, the feedback search covers the purchased slots; when
            // full it covers the item count, which can exceed the slot count.
            if( GameData._itemData.IsFullStock() == false )
            {
                _scrollFeedBack.SetSearchRange( 0, GameData._itemData._eqItemStockSlotCount ) ;
            }
            else
            {
                _scrollFeedBack.SetSearchRange( 0, _stockItemList.Count ) ;
            }
            _scrollFeedBack.UpdatePos() ;
        }
	}
    
    void UpdateData()
    {
        // A new list replaces the old one and holds every item in the server list whose heroId is
        // 0.
        _stockItemList = new List<ItemData.Item>();
        
        foreach( ItemData.Item itemData in GameData._itemData._eqItemDataList )
        {
            if( itemData._heroId == 0 )
            {
                _stockItemList.Add(itemData) ;
            }
        }
    }
    
    void UpdateDraw()
    {
        // 잠사수량 늘어남에 따른 패널 늘어남
        for( int i = 0 ;i < _commonItemList.Count ;++i )
        {
            // Slot i shows the i-th stock item or is emptied; slots at or past the purchased count
            // are flagged as over stock even when they hold an item.
            if( i < _stockItemList.Count )
            {
                ItemData.Item itemData = _stockItemList[i] ;
                _commonItemList[i].SetItem( itemData, true, 0 ) ;
            }
            else
            {
                _commonItemList[i].SetItem( null ) ;
            }
            
            if( i < GameData._itemData._eqItemStockSlotCount )
            {
                _commonItemList[i].OverStack(false);
            }
            else
            {
                _commonItemList[i].OverStack(true);
            }
        }
        
        if( GameData._itemData.IsFullStock() == false )
        {
            for( int i = 0 ;i < _commonItemList.Count ;++i )
            {
                if (i < GameData._itemData._eqItemStockSlotCount)
                {
                    _commonItemList[i].Active();
                }
                else
                {
                    _commonItemList[i].Deactive();
                }
            }
        }
        else
        {
            // When full, the visible slots are whichever is larger, the item count or the slot
            // count; e.g. 53 items in 50 slots shows 53 slots, flags the last three as over stock
            // and turns the "(53/50)" label red.
            int maxDrawValue = _stockItemList.Count ;
            if( _stockItemList.Count < GameData._itemData._eqItemStockSlotCount )
            {
                maxDrawValue = GameData._itemData._eqItemStockSlotCount ;
            }
            
            for( int i = 0 ;i < _commonItemList.Count ;++i )
            {
                if (i < maxDrawValue)
                {
                    _commonItemList[i].Active();
                }
                else
                {
                    _commonItemList[i].Deactive();
                }
            }
        }
        
        string labelStr = string.Format("({0}/{1})", _stockItemList.Count, GameData._itemData._eqItemStockSlotCount);
        lbl_item_count.text = labelStr ;
		
		if( _stockItemList.Count > GameData._itemData._eqItemStockSlotCount )
		{
            lbl_item_count.color = Color.red;
		}
		else
		{
            lbl_item_count.color = Color.white;
		}
		
		RefreshResInfo();
	}
	
	void RefreshResInfo()
	{
		CommonUi._topUiOfCampPage.UpdateCash( null, null, null ) ;
	}
    
	void RefreshExpandButton()
	{
		bool enableExpad = (GameData._itemData._eqItemStockSlotCount < max_stock_count) ;
		_pageGo.transform.Find( "Bn_expendBox" ).gameObject.SetActive( enableExpad ) ;
		_pageGo.transform.Find( "Bn_expendBox_Disable" ).gameObject.SetActive( enableExpad == false ) ;
	}
    
    void RefreshSellButton()
    {
        _pageGo.transform.Find( "Bn_sale" ).gameObject.SetActive( _multiSell == false ) ;
        _pageGo.transform.Find( "Bn_sale_on" ).gameObject.SetActive( _multiSell ) ;
		_pageGo.transform.Find( "Text_001" ).gameObject.SetActive( _multiSell ) ;
    }
	
	void SeleteItem( CommonItem selectItem )
    {	
		// Empty slots are only deselected; for a real item, any open item tooltip is removed
		// first.
		if( selectItem == null ) return ;
		if( selectItem.IsEmpty() )
		{
			selectItem.DeselectedItem() ;
			return ;
		}
	
		if( _tooltipParentGo == null ) return ;
		if( _tooltipParentGo.transform.Find("ItemInfo") != null )
		{
			CommonUi.TooltipRemove(_tooltipParentGo.transform.Find("ItemInfo").gameObject, true);
		}
		
		ItemData.Item itemData = selectItem.GetItemData() ;
		if( itemData == null ) return ;
		
		// Outside multi sell, a tooltip opens with a sell button wired to
		// RequestItemSell(CommonTooltip).
		if( _multiSell == false )
		{
			CommonTooltip tooltip = new CommonTooltip() ;
			tooltip.Init( _tooltipParentGo, CommonUi._tooltipRightPos, false, false ) ;
			
			tooltip.SetFrameItemInfo( 
				new CommonItemInfo(), 
				itemData,
				null, 
				null, 
				null, 
				TextMacro.TextUI.Text_판매, 
				null, null, 
				null,
				RequestItemSell, null );
		}
        else
		{
			// In multi sell the slot is deselected at once; items below grade 4 are queued
			// directly, and others only after OK in the warning popup.
			selectItem.DeselectedItem() ;
            
            if( itemData._grade < 4 )
            {
                ItemSellTemp( itemData ) ;
            }
            else
            {
                _popupItemSellWarning.Active(itemData);
            }
		}
	}
	
	void ItemSellTemp( ItemData.Item item )
	{
		_itemSellList.Add(item);
		// The item is removed from the displayed stock by id only; the full equipment list is left
		// as it is until the server responds.
		for( int i = 0 ;i < _stockItemList.Count ;++i )
		{
			if( item._id == _stockItemList[i]._id )
			{
				_stockItemList.RemoveAt(i) ;
				break ;
			}
		}
		
		UpdateDraw();
		
		// The search range follows whichever is larger, the item count or the slot count.
		if( _stockItemList.Count > GameData._itemData._eqItemStockSlotCount )
		{
            _scrollFeedBack.SetSearchRange( 0, _stockItemList.Count ) ;
		}
		else
		{
            _scrollFeedBack.SetSearchRange( 0, GameData._itemData._eqItemStockSlotCount ) ;
		}
		
		long itemType = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.type);
		
		int itemLevel = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.reqLv);
		int itemGrade = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.grade);
		// The price comes from the item's table level and grade and is added to silver
		// immediately; Deactive subtracts the same amount if the sale was never sent.
		int sellPrice = (int)HtCore.EvalItemPrice(itemLevel, itemGrade);
		int gameCash = GameData._userData._silver;
		gameCash += sellPrice;
		GameData._userData._silver = gameCash;
		
		Pj1._soundMgr.AddSound( "sfx_coin_drop", false ) ;
	}
	
	void ConfirmExpandStock()
    {
		// The cost from GetCurStockSlotGold is shown in a box tagged "Expand"; confirming it
		// reaches RequestExpandStock through ResultMsgBox.
		int goldValue = GameData._itemData.GetCurStockSlotGold() ;
		CommonUi._basicMsgBox.Activate( ResultMsgBox, 68, null, null, "Expand", BasicMsgBox.Icon.Gold, goldValue.ToString() ) ;
	}
	
	void RequestExpandStock() 
    {
		int goldValue = GameData._itemData.GetCurStockSlotGold() ;
		// Without enough gold, a box tagged "Buy_Gold" is shown instead, and confirming it opens
		// the shop's gold tab.
		if( GameData._userData._gold >= goldValue )
		{
        	Pj1.RequestWww("item_stock_buy", Protocol.StockBuy.MakeInput(goldValue.ToString()));
		}
		else
		{
			CommonUi._basicMsgBox.Activate( ResultMsgBox, 70, null, null, "Buy_Gold" ) ;
		}
    }
	
	void RecieveExpandStock( )
    {
        ExpandStock();
	}
	
	void ExpandStock()
	{
		// After a purchase, the five slots just below the new count are reactivated and every slot
		// at or past it is deactivated before UpdateDraw sets the final visibility; e.g. a count
		// of 55 reactivates slots 50 to 54.
		for( int i = GameData._itemData._eqItemStockSlotCount - 5 ;i < GameData._itemData._eqItemStockSlotCount;++i )
		{
			_commonItemList[i].Active();
		}
		
		for( int i = GameData._itemData._eqItemStockSlotCount;i < _commonItemList.Count;++i )
		{
			_commonItemList[i].Deactive();
            
        }
        
        UpdateDraw();
		
		RefreshExpandButton();
        
		if( _scrollFeedBack != null )
		{
            if( GameData._itemData.IsFullStock() == false )
            {
                _scrollFeedBack.SetSearchRange( 0, GameData._itemData._eqItemStockSlotCount ) ;
			}
            else
            {
                _scrollFeedBack.SetSearchRange( 0, _stockItemList.Count ) ;
            }
        }
	}
    
    void RequestItemSell( CommonTooltip clickEquip )
    {
        if( clickEquip == null ) return;
        if( clickEquip.GetItemFrame() == null ) return;
        if( clickEquip.GetItemFrame().GetItem() == null ) return;
        
        // The item is looked up again in GameData by id; grades below 4 are sold at once and the
        // tooltip is closed, while higher grades open the warning popup.
        uint itemId = clickEquip.GetItemFrame().GetItem()._id;
		List<ItemData.Item> sellList = new List<ItemData.Item>() ;
		sellList.Add( GameData.GetEqItemData(itemId) ) ;
		
		if( sellList[0]._grade < 4 )
		{
        	Pj1.RequestWww("item_sell", Protocol.ItemSell.MakeInput(sellList)) ;
		
			CommonUi.TooltipRemove(_tooltipParentGo.transform.Find("ItemInfo").gameObject, true);
		}
        else if( _popupItemSellWarning != null )
        {
            // 팝업
            _popupItemSellWarning.Active(sellList[0]);
        }
    }
	
	void ResultMsgBox( BasicMsgBox.Button btn, object data1, object data2 )
    {
		// Only Button02 acts. A string data2 is treated as a tag, and any other data2 that is an
		// item is queued like a multi sell pick, with the tooltip closed.
		if( btn == BasicMsgBox.Button.Button02 )
		{
			string tag = data2 as string ;
			if( tag != null )
			{
				if( tag == "Expand" )
				{
					RequestExpandStock();
				}
				else if( tag == "Buy_Gold" )
				{
					// Switches the current page to the shop on its gold tab and records this page
					// as the page to go back to.
					ShopCashPage shopCashPage = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage ;
				    shopCashPage._tabPage = ShopCashPage.Tab.Gold ;
					
					shopCashPage.Activate() ;
					Pj1._gameMgr._stageMgr._curStage._curPage = shopCashPage ;
					UiUtil.PreviousPage = _pageGo ;
				}
			}
            else
            {
                ItemData.Item item = data2 as ItemData.Item ;
                if( item != null )
                {
                    ItemSellTemp(item) ;
                    
        			Transform itemInfo = _tooltipParentGo.transform.Find("ItemInfo");
        			if(itemInfo != null)
        			{
                        CommonUi.TooltipRemove(itemInfo.gameObject, true);
                    }
                }
            }
        }
    }
    
    // 팝업
    void ItemSellWarningOk()
    {
        // OK either queues the popup's item in multi sell or sends it alone and closes the
        // tooltip; in both cases the popup is hidden afterward.
        ItemData.Item itemData = _popupItemSellWarning.GetItemData();
        
        if( _multiSell )
        {
            ItemSellTemp( itemData ) ;
        }
        else
        {
            List<ItemData.Item> sellList = new List<ItemData.Item>() ;
		    sellList.Add(itemData);
    		
            Pj1.RequestWww("item_sell", Protocol.ItemSell.MakeInput(sellList)) ;
    		
    		Transform itemInfo = _tooltipParentGo.transform.Find("ItemInfo");
    		if(itemInfo != null)
    			CommonUi.TooltipRemove(itemInfo.gameObject, true);
        }
        
        _popupItemSellWarning.Deactive();
    }
}
