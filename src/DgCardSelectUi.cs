/*
 * Shows a pop-up strip of cards the player can still add to the dungeon deck and reports which one
 * was picked. Init builds the hidden page once. Activate fills a horizontal scroll list with every
 * card code the player owns more copies of than the deck holds. A tap on a card, or the cancel
 * button, only sets _destroy. The next Update then calls Deactivate to tear the list down. The
 * caller reads the result once through GetSelectCardIdClear. Uninit destroys the page, so Init
 * must run again before any later Activate.
 */
using System.Collections.Generic;
using UnityEngine;

public class DgCardSelectUi
{

    /// <summary>
    /// Indexed directly by the index the scroll list passes to ClickCallBack, so it must keep the
    /// same order in which items were inserted into _htHorScrollList.
    /// </summary>
    private List<HtHorScrollListItem>   _itemList = new List<HtHorScrollListItem>();
    /// <summary>
    /// Holds -1 when nothing is picked; cancel also writes -1, so callers cannot tell a cancel from
    /// no answer yet.
    /// </summary>
    private int                         _selectCardId = -1;
    /// <summary>
    /// Last clicked slot; it is reused when the scroll list reports index -1.
    /// </summary>
    private int                         _selectSlot = -1;

    private bool                        _isActive = false;
    private GameObject                  _cardSelectGo = null;
    private GameObject                  _itemBtn = null;
    private GameObject                  _scrollUi = null;

    private HtHorScrollList             _htHorScrollList = null;

    /// <summary>
    /// Set by a card pick or by cancel; Update turns it into a Deactivate call on the next frame,
    /// so the page never closes inside a click handler.
    /// </summary>
    private bool                        _destroy = false;

    //------------------------------------------
    // 필드에서 선택된 Card id 을 가져온 후 Clear 처리
    //------------------------------------------
    public int GetSelectCardIdClear()
    {
        // Read-once result: a second call returns -1 until a new card is picked.
        int ret = _selectCardId;

        _selectCardId = -1;

        return ret;
    }

    //------------------------------------------------------
    // 활성화 상태 정보 리턴
    //------------------------------------------------------
    public bool isActive()
    {
        return _isActive;
    }

    //---------------------------------------------------
    // 초기화
    //---------------------------------------------------
    public void Init()
    {
        //-- card select 서포트 페이지 UI 생성        
        _cardSelectGo = Util.AddUiPage(10, "UiPage/UI_Dungeon_CardSelect");
        // The page starts hidden; the template item is hidden too, and InsertItem clones it for
        // each card.
        _cardSelectGo.SetActive(false);

        _scrollUi = _cardSelectGo.transform.FindChild("Anchor/Scroll View").gameObject;        
        _itemBtn = _cardSelectGo.transform.FindChild("Anchor/Item").gameObject;
        
        _itemBtn.SetActive(false);
    }

    //------------------------------------------------
    // UI 활성화
    //------------------------------------------------
    public void Activate()
    {
        // Each Activate builds a new scroll list. Deactivate must run in between, or the old list
        // and handler registration remain.
        _isActive = true;

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(this.OnClick));

        _cardSelectGo.SetActive(true);

        _htHorScrollList = new HtHorScrollList();

        float chilldWidth = _itemBtn.transform.FindChild("Background").GetComponent<UISprite>().width;
        // Each page is the card width plus a 30-unit gap, e.g. a 200-wide card gives 230.
        float pageWidth = (chilldWidth + 30.0f);
       
        _htHorScrollList.Init(_scrollUi, null, null, ClickCallBack, pageWidth, chilldWidth, -1.0f, -1.0f, GameData._itemData._cardCntTable.Count);

        ProcessInsertCardData();
    }
        
    private void ProcessInsertCardData()
    {
        for (int i = 0; i < GameData._itemData._cardCntTable.Count; i++)
        {
            // Pads i + 1 to three digits and parses it back, so the result is simply i + 1; for
            // example, i = 4 gives "005" and then 5.
            uint cardCode = System.Convert.ToUInt16((i + 1).ToString("D3"));

            // Code 14 is never offered; the temple dungeon excludes eight more codes below.
            if (cardCode == 14) continue;

            if (!GameData._itemData._cardCntTable.ContainsKey(cardCode) ) continue;

            if (Pj1._dungeon.GetDungeonTypeName() == "temple")
            {
                if (cardCode == 1 || cardCode == 10 || cardCode == 2 || cardCode == 11 ||
                    cardCode == 9 || cardCode == 13 || cardCode == 15 || cardCode == 16)
                    continue;
            }

            // Owned copies of this card; zero means the player has none to add.
            int cardCount = (int)GameData._itemData._cardCntTable[cardCode];
            if (cardCount == 0) continue;

            int gameCardCount = 0;
            // Counts how many copies of this code are already in the dungeon deck.
            for (int deck = 0; deck < GameData._dungeonData._cardDeck.Count; deck++)
            {
                ItemData.Item item = (ItemData.Item)GameData._dungeonData._cardDeck[deck];
                if (item._code == cardCode) gameCardCount++;
            }            

            // Skips the card once the deck holds every owned copy; for example, owning 2 with 2 in
            // the deck hides it, while owning 3 shows it.
            if (gameCardCount >= cardCount) continue;

            // The item id is the card code as text, which ClickCallBack parses back into
            // _selectCardId.
            HtHorScrollListItem htItem = _htHorScrollList.InsertItem(cardCode.ToString(), _itemBtn, "Background");
                        
            UISprite sprite = htItem._go.transform.FindChild("Background").GetComponent<UISprite>();
         
            string spriteName = CardUtil.GetCardSpriteName(cardCode);

            sprite.spriteName = spriteName;

            string cardName = CardUtil.GetCardName(cardCode);
            string cardDesc = CardUtil.GetCardDesc(cardCode);

            htItem._go.transform.FindChild("Label_Name").GetComponent<UILabel>().text = cardName;
            htItem._go.transform.FindChild("Label_Text").GetComponent<UILabel>().text = cardDesc;

            _itemList.Add(htItem);
        }
    }

    //------------------------------------------------------
    // 아이템 클릭 콜백
    //------------------------------------------------------
    private void ClickCallBack(int selItemIdx)
    {
        // Ignores further clicks between a pick and the Deactivate that follows on the next
        // Update.
        if (_destroy)
        {
            return;
        }

        //-- 선택된 자식을 화면의 중앙으로 오게 스프링 한다.
        if (selItemIdx == -1)
        {
            // Index -1 means no new item was reported, so the previous slot is picked again.
            selItemIdx = _selectSlot;            
        }

        _selectSlot = selItemIdx;
        HtHorScrollListItem item = _itemList[_selectSlot];
        // The item's position is taken in the scroll view's own space; negating x gives the panel
        // offset that brings the item to the centre.
        Vector3 v = _scrollUi.transform.InverseTransformPoint(item._go.transform.position);
        v.x *= -1;

        SpringPanel.Begin(_scrollUi, v, 6);

        _selectCardId = System.Convert.ToInt32(item._id);        
                
        _destroy = true;
    }


    //------------------------------------------------------
    // 비활성화
    //------------------------------------------------------
    public void Deactivate()
    {
        _isActive = false;
        // Cleared here so the next Activate starts accepting clicks again.
        _destroy = false;

        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);                

        _cardSelectGo.SetActive(false);

        if (_htHorScrollList != null)
        {
            // Releases the scroll list before the item list is cleared, so no stale entries stay
            // indexed.
            _htHorScrollList.Uninit();
            _htHorScrollList = null;
        }

        _itemList.Clear();
    }

    //------------------------------------------------------
    // 프레임 처리
    //------------------------------------------------------
    public void Update()
    {
        // Deferred close: selection and cancel only set the flag, and the page is closed here.
        if (_destroy)
        {
            Deactivate();
        }
    }

    //------------------------------------------------------
    // 종료 처리
    //------------------------------------------------------
    public void Uninit()
    {
        // The click handler is only registered while active, so it is unregistered only in that
        // case.
        if (_isActive)
        {
            _isActive = false;
            Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        }

        if (_htHorScrollList != null)
        {
            _htHorScrollList.Uninit();
            _htHorScrollList = null;
        }

        _itemList.Clear();

        // After this the page object is gone; Init must run again before another Activate.
        GameObject.Destroy(_cardSelectGo);
        _cardSelectGo = null;
    }

    //------------------------------------------------------
    // 버튼 처리
    //------------------------------------------------------
    public void OnClick(GameObject uiObj)
    {
        switch (uiObj.name)
        {            
            // Cancel closes the page like a pick does, but leaves -1 as the result.
            case "Bn_Cancle": _destroy = true; _selectCardId = -1; break;
            
        }
    }
}
