/*
 * Runs a popup with a horizontal scroll list of cards, each shown while its remaining count is
 * above zero. Init binds to the shared CommonUi._popupHorScroll and measures the card prefab.
 * Active copies counts from GameData._itemData._cardCntTable, subtracts cards already picked,
 * builds a new HtHorScrollList and fills it through UpdateList. Selecting a card passes its code
 * to the handler given to Init, and Deactive, or a click on an object named Sprite, tears the list
 * down and hides the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupCardScroll
{
	public delegate void OnClickHandler(int cardCode);

    OnClickHandler _onClickHandler;
	bool _isActive = false;
	
    GameObject _pageGo;
    GameObject _scrollGo;
    UIScrollView _scrollView;
    HtHorScrollList _cardScroll;
    HtHorScrollListItem _select;
    /// <summary>
    /// Card codes in scroll order, so a code's position here is its item index in _cardScroll.
    /// </summary>
    List<int> _cardCodeList = new List<int>();
    /// <summary>
    /// Remaining count per card code; keys 1..N are overwritten on every Active.
    /// </summary>
    Dictionary<uint, int> _cardDataList = new Dictionary<uint, int>();
    float _interval = 0f;
    float _spriteWidth = 0f;
    
    public void Init(OnClickHandler onClickHandler)
    {
        _pageGo = CommonUi._popupHorScroll;
        _pageGo.SetActive(false);
        
		_onClickHandler = onClickHandler;
		
        _scrollGo = _pageGo.transform.Find("Scroll/ScrollView").gameObject;
        _scrollView = _scrollGo.GetComponent<UIScrollView>();
		
        // The card's collider width and sprite width are scaled in Active and passed to
        // HtHorScrollList.Init.
        _interval = CommonUi._card.GetComponent<BoxCollider>().size.x;
        _spriteWidth = CommonUi._card.transform.Find("Sprite_Card").GetComponent<UISprite>().width;
	}
    
    public void Uninit()
    {
        _cardDataList.Clear();
        _cardDataList = null;

        _cardCodeList.Clear();
        _cardCodeList = null;

        if (_cardScroll != null)
        {
            _cardScroll.Uninit();
            _cardScroll = null;
        }
        
        _scrollView = null;
        _scrollGo = null;
        _pageGo = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Active(List<int> selectedCardList = null)
    {
        _pageGo.SetActive(true);
        _isActive = true;

        // 스크롤 리스트에 표현될 카드데이터 셋팅
        for (int cardCode = 1; cardCode <= GameData._itemData._cardCntTable.Count; cardCode++)
        {
            uint code = (uint)cardCode;
            _cardDataList[code] = (int)GameData._itemData._cardCntTable[code];
        }
        
        // 스크롤 리스트에 뽑혀진 카드들은 제거
        if (selectedCardList != null && selectedCardList.Count > 0)
        {
            // Each picked code lowers its count by one, so picking the same code twice subtracts
            // two. A card reaching 0 is left out by UpdateList.
            for (int i = 0; i < selectedCardList.Count; i++)
                _cardDataList[(uint)selectedCardList[i]] -= 1;
        }

        // A new list is built on each Active, and Deactive uninitialises it.
        _cardScroll = new HtHorScrollList();
        _cardScroll.Init(_scrollGo, null, null, new HtHorScrollList.ItemSelectionCb(SelectCallBack), _interval * 2, _spriteWidth * 1.8f, -1, 0.2f, GameData._itemData._cardCntTable.Count + 1);

        UpdateList();
    }

    public void Deactive()
    {
        _isActive = false;

        if (_cardScroll != null)
        {
            _cardScroll.Uninit();
            _cardScroll = null;
        }

        _pageGo.SetActive(false);
    }

    public void Clear()
    {
    }

    public void OnClick(GameObject uiObj)
    {
        if (!IsActive())
            return;

        if (uiObj.name == "Sprite")
        {
    		Deactive();
        }
    }

    void UpdateList()
    {
        _cardScroll.ClearItem();
        _cardScroll.ClearSelection();
        _cardCodeList = new List<int>();

        // Codes are visited in ascending order, and only those with a count above 0 get an item.
        // For example, counts {1:2, 2:0, 3:1} show cards 1 and 3.
        for (int i = 1; i <= _cardDataList.Count; i++)
        {
            if (_cardDataList[(uint)i] > 0)
                InsertPicture(i);
        }

        // The shop shortcut is appended after all cards, with id "0".
        if (TutorialGlobalData._activeShopPage)
        {
            // 카드 상점으로 인도
            InsertGoToShop();
        }

        _cardScroll.TweenCancle();
    }

    void InsertPicture(int cardCode)
    {
        // The item id is the card code as text, which SelectCallBack converts back with
        // Convert.ToInt32.
        HtHorScrollListItem item = _cardScroll.InsertItem(cardCode.ToString(), CommonUi._card, "Sprite_Card");
        item._go.SetActive(true);
        
        // 대표 그림 셋팅
        string name = CardUtil.GetCardSpriteName((uint)cardCode);
        var icon = item._go.transform.Find("Sprite_Card").GetComponent<UISprite>();
        
        var cardName = item._go.transform.Find("Label_Name").GetComponent<UILabel>();
        var cardDesc = item._go.transform.Find("Label_Text").GetComponent<UILabel>();
        icon.spriteName = name;
        cardName.text = CardUtil.GetCardName((uint)cardCode);
        cardDesc.text = CardUtil.GetCardDesc((uint)cardCode);

        // The card's slot and selection markers stay hidden in this list.
        item._go.transform.Find("Sprite_Slot").gameObject.SetActive(false);
        item._go.transform.Find("Sprite_Select").gameObject.SetActive(false);
        
        _cardCodeList.Add(cardCode);
    }
    void InsertGoToShop()
    {
        HtHorScrollListItem item = _cardScroll.InsertItem("0", CommonUi._goToShopGamble, "Sprite_Bg");
        item._go.SetActive(true);
    }

    void RemoveHero(int cardCode)
    {
        // _select must be set here. The index is taken before the code is removed because
        // DeleteItem works by position; for example, codes [1,3,4] with 3 removed deletes item 1.
        GameData._pictureData.Remove(_select._id);
        int selected = _cardCodeList.IndexOf(cardCode);
        _cardCodeList.Remove(cardCode);
        _cardScroll.DeleteItem(selected);
        _select = null;
    }
    
	void SelectCallBack(int index)
    {
        // Calls with no list, no selection, or a repeat of the current selection are ignored, so
        // the handler fires once per new pick.
        if (_cardScroll == null)
            return;
		
        if (_cardScroll.GetSelectionIdx() == -1)
            return;

        if (_select != null && _select == _cardScroll.GetSelectionObj())
            return;

        _select = _cardScroll.GetSelectionObj();
        if (_select == null)
        {
            // A null selection object closes the popup.
            Deactive();
            return;
        }
        // The shop entry's id "0" reaches the handler as card code 0.
        if (_onClickHandler != null)
            _onClickHandler(System.Convert.ToInt32(_select._id));
    }
}
