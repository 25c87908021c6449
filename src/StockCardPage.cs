/*
 * Lists the player's tactical cards that have a nonzero count in a horizontal scroll list, and
 * opens a sell popup for the card whose sale button is pressed. Init locates the page, a hidden
 * card template and the popup, and measures the template for spacing; Active builds a new scroll
 * list and fills it, and Deactive tears that list down again. UpdateList rebuilds everything from
 * GameData's card count table, read at card codes 1 through its count, and runs again whenever a
 * card sale result event arrives. While the page is active, Update, clicks and events are also
 * forwarded to the popup.
 */
using UnityEngine;
using System.Collections.Generic ;

public class StockCardPage {
	
	bool _isActive ;
	/// <summary>
	/// Sum of owned copies across all card codes, shown on the page's count label; reset on each
	/// rebuild and on Deactive.
	/// </summary>
	int _total_tacticalCard_count = 0 ;
    
	// goes
	GameObject _pageGo ;
	GameObject _scrollViewGo ;
	GameObject _cardSampleGo ;
	
	/// <summary>
	/// Codes of cards the player holds at least one of, in ascending code order, rebuilt by
	/// UpdateList.
	/// </summary>
	List<uint> _cardCodeList = new List<uint>() ;
	
	HtHorScrollList _cardScroll ;
    PopupCardSellPage _popupCardSell ;
	float _interval ;
    float _width ;
    
	public void Init( GameObject pageGo )
    {
		_pageGo = pageGo;
		_pageGo.SetActive(false) ;
		
		_scrollViewGo = _pageGo.transform.Find( "CardList/scroll_view").gameObject ;
		_scrollViewGo.SetActive(true) ;
        
		GameObject itemParentGo = _scrollViewGo.transform.Find( "scroll_view_item_parent").gameObject ;
		_cardSampleGo = itemParentGo.transform.Find( "CardSample" ).gameObject ;
		_cardSampleGo.SetActive(false);
        
        _popupCardSell = new PopupCardSellPage();
        _popupCardSell.Init(_pageGo.transform.Find("Popup_SellCard").gameObject);
		
		// The template's collider width becomes the base spacing between cards and the card sprite
		// width becomes the item width; both are passed to the scroll list in Active.
		_interval = _cardSampleGo.GetComponent<BoxCollider>().size.x;
        _width = _cardSampleGo.transform.Find("Card/Sprite_Card").GetComponent<UISprite>().width;
    }
	
	public void Uninit()
    {
        _cardCodeList.Clear();
        
        _popupCardSell.Uninit();
        _popupCardSell = null;
        
        if( _cardScroll != null ) 
        {
            _cardScroll.Uninit(); 
        }
        _cardScroll = null;
        
        _scrollViewGo = null;
        _cardSampleGo = null;
        _pageGo = null;
	}
	
	public bool IsActive()
    {
		return _isActive ;
	}
	
	public void Active()
    {
	    _isActive = true ;
        _pageGo.SetActive(_isActive);
        
        // A fresh scroll list is made on every activation because Deactive uninitializes and
        // discards the previous one; UpdateList needs it to be non-null.
        _cardScroll = new HtHorScrollList();
        // Spacing adds 30 to the template's collider width; the last argument is the size of the
        // card count table.
        _cardScroll.Init(_scrollViewGo, null, null, null, _interval + 30.0f, _width, -1.0f, 0.2f, GameData._itemData._cardCntTable.Count);
        
		UpdateList() ;
	}
	
	public void Deactive()
    {
        _isActive = false;
        _total_tacticalCard_count = 0;
        
        if( _cardScroll != null )
        {
            _cardScroll.Uninit();
            _cardScroll = null;
        }
        
        _popupCardSell.Deactive();
        _pageGo.SetActive(_isActive);
	}
    
    public void Update()
    {
        if( IsActive() == false ) return ;
        
        _popupCardSell.Update();
    }
	
	public bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData )
    {
		if( IsActive() == false ) return false ;
        
		bool handle = false ;
		
		switch(gameEvent)
		{
        // A finished sale changes the counts, so the list is rebuilt and the popup closed; the
        // event is still passed to the popup below, and its result is what this method returns.
        case Pj1.GameEvent.CardSellOutput :
            UpdateList();
            
            _popupCardSell.Deactive();
            
            break ;
        }
        
        handle = _popupCardSell.OnGameEvent(gameEvent, eventData);
        
        return handle ;
    }
    
	public void OnClick( GameObject uiObj )
    {
		if( IsActive() == false ) return ;
		
		switch( uiObj.name )
        {
        // Every click is also forwarded to the popup after this switch, including clicks on a sale
        // button.
        case "Bn_sale":
            SellCard(uiObj) ;
            break ;
        }
        
        _popupCardSell.OnClick(uiObj);
    }
    
    void UpdateList()
    {
        _total_tacticalCard_count = 0 ;
        _cardCodeList.Clear() ;
        _cardScroll.ClearItem();
        
        // Codes run from 1 up to the table's count inclusive; e.g. counts {1:2, 2:0, 3:1} give the
        // list [1, 3] and a total of 3.
        for( uint cardCode = 1;cardCode <= GameData._itemData._cardCntTable.Count;++cardCode )
        {
            int countCard = (int)GameData._itemData._cardCntTable[cardCode];
            if( countCard > 0 )
            {
                _cardCodeList.Add( cardCode );
                _total_tacticalCard_count += countCard;
            }
        }
        
		UILabel cardCntLabel = _pageGo.transform.Find( "Bn_cardNum/LB_boxSlotNum" ).GetComponent<UILabel>();
		cardCntLabel.text = string.Format(TableData.GetStr( "db_text_ui", "text_count_cards", "text" ), _total_tacticalCard_count ) ;
        
        // With no cards, the placeholder text node is shown, the whole card list is hidden and no
        // items are inserted.
        bool isEmptyCardList = (_cardCodeList.Count == 0) ;
        _pageGo.transform.Find( "Text_001" ).gameObject.SetActive(isEmptyCardList);
		_pageGo.transform.Find( "CardList" ).gameObject.SetActive( isEmptyCardList == false ) ;
		
		if( isEmptyCardList == false ) 
        {
			for( int i = 0;i < _cardCodeList.Count;++i )
            {
				InsertCard( _cardCodeList[i] ) ;
			}
		}
    }
    
    void InsertCard( uint cardCode )
    {
		// The item id is the card code as a string, which SellCard converts back to learn which
		// card was pressed.
		HtHorScrollListItem item = _cardScroll.InsertItem( cardCode.ToString(), _cardSampleGo, "Card/Sprite_Card", null, false, 0.0f, true, null ) ;
		
		var cardSpriteName = CardUtil.GetCardSpriteName(cardCode);
		UISprite cardSprt = item._go.transform.Find("Card/Sprite_Card").GetComponent<UISprite>() ;
		UILabel nameLabel = item._go.transform.Find("Card/Label_Name").GetComponent<UILabel>();
        UILabel descLabel = item._go.transform.Find("Card/Label_Text").GetComponent<UILabel>();
        
		cardSprt.spriteName = cardSpriteName ;
		nameLabel.text = CardUtil.GetCardName(cardCode) ;
		descLabel.text = CardUtil.GetCardDesc(cardCode);
		
        int cardCnt = (int)GameData._itemData._cardCntTable[cardCode];
		UILabel cardCntLabel = item._go.transform.Find( "Label_Count" ).GetComponent<UILabel>();
		cardCntLabel.text = string.Format(TableData.GetStr( "db_text_ui", "text_count_cards", "text" ), cardCnt ) ;
	}
    
    void SellCard( GameObject uiObj )
    {
        // The clicked button is matched by reference against each listed item's own Bn_sale child;
        // the first match opens the popup for that card and ends the search.
        for( int i = 0;i < _cardScroll._uiHeroList.Count;++i )
        {
            HtHorScrollListItem item = _cardScroll._uiHeroList[i];
            GameObject sellGo = item._go.transform.Find("Bn_sale").gameObject;
            if( sellGo == uiObj )
            {
                uint cardCode = System.Convert.ToUInt32(item._id);
                _popupCardSell.Active(cardCode);
                break ;
            }
        }
    }
}
