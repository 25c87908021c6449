/*
 * Shows a paged grid of card slots and a preview of the selected card. Init collects the slot
 * widgets and registers the click handler. Activate takes a table of card code to count, keeps the
 * codes with a positive count and draws page 0, and UpdateCardList redraws the current page, the
 * page label and the arrows. OnClick turns arrow clicks into page changes, and turns slot clicks
 * into a selection that is copied into the preview widget. Init must run before the other calls,
 * and Uninit releases the widgets and the handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardListCtrl{
    public void Init(GameObject rootGo , GameObject frameGo){
        _rootGo = rootGo;
        _frameGo = frameGo;
        
        Transform slotRoot = Util.FindChild(_rootGo.transform,"Item_slot_box");
        // The loop has no condition. It probes "item_slot_" plus the index formatted by
        // Util.GetTwoFiguresNoStr, from 0 upward, and stops at the first missing child. The slot
        // count is therefore the number of consecutively numbered children, and it sets the page
        // size.
        for(int i=0; ; i++){
            Transform slotTrans = Util.FindChild(slotRoot,"item_slot_" + Util.GetTwoFiguresNoStr(i));
            if( slotTrans!=null){
                SlotItemWidget slotItemWidget = new SlotItemWidget();
                // The name "slot_item_" plus the unpadded index is the form OnClick parses back
                // into a list index, so the two must stay in step.
                slotItemWidget.Init(slotTrans,"slot_item_" + i,null);
                slotItemWidget.SetItem(null,false);
                _slotItemWidgetList.Add(slotItemWidget);
            }else{
                break;
            }
        }
        
        _selSlotItemWidget = new SlotItemWidget();
        _selSlotItemWidget.Init( Util.FindChild(_rootGo.transform,"Card_Info_box/Card_sample"), null, null );
        
        // Both roots are registered because the slots live under the root while the arrows and
        // page label are found under the frame.
        Util.RegisterUIButtonMessage(_rootGo);
        Util.RegisterUIButtonMessage(_frameGo);

        _rootGo.SetActive(false);

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this,OnClick);
    }
    
    public void Uninit(){
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

        foreach( SlotItemWidget slotItemWidget in _slotItemWidgetList ){
            slotItemWidget.Uninit();
        }
        _slotItemWidgetList.Clear();
        
        _selSlotItemWidget.Uninit();
        _selSlotItemWidget = null;
        
        _rootGo = null;
        _frameGo =null;
    }

    public bool IsActive(){
        return _isActive;
    }

    public void Activate( Hashtable cardCntTable ){
        _isActive = true;
        _rootGo.SetActive(true);
        _cardCodeList.Clear();
        
        // The casts require keys boxed as uint and values boxed as int, or an InvalidCastException
        // is thrown. Codes keep the Hashtable's enumeration order, which is not sorted. For
        // {101:2, 102:0} only 101 is listed.
        foreach(DictionaryEntry entry in cardCntTable){
            uint cardCode = (uint)entry.Key;
            int cardCnt = (int)entry.Value;
            if( cardCnt > 0 ){
                _cardCodeList.Add(cardCode);
            }
        }
        
        _curPageIdx = 0;
        _selectedSlotIdx = -1;
        UpdateCardList();
    }

    public void Deactivate(){
        _isActive = false;
        _rootGo.SetActive(false);
        _cardCodeList.Clear();
    }

    private void UpdateCardList(){
        int slotCnt = _slotItemWidgetList.Count; 
        // Page p starts at p times the slot count. With 7 slots, 10 codes and page 1, slots 0 to 2
        // get codes 7 to 9, and slots 3 to 6 are cleared and marked unused.
        int startIdx = _curPageIdx * slotCnt;
        for( int i=0; i<slotCnt; i++ ){
            bool isUnUse = false;
            ItemData.Item item = null;
            if( startIdx < _cardCodeList.Count ){
                item = new ItemData.Item();
                item._code = _cardCodeList[startIdx];
                item._itemCategory = ItemData.Item.ItemCategory.Card;
            }else{
                isUnUse = true;
            }
            SlotItemWidget slotItemWidget = (SlotItemWidget)_slotItemWidgetList[i];
            slotItemWidget.SetItem( item,isUnUse );
            startIdx++;
        }
        // Any redraw drops the selection index and empties the preview.
        _selectedSlotIdx = -1;
        _selSlotItemWidget.SetItem(null,false);
        
        int totalPageCnt = GetTotalPageCount();
        _frameGo.transform.FindChild("item_slot_page_info").GetComponent<UILabel>().text
                    = string.Format("{0}/{1}",(_curPageIdx+1),totalPageCnt);
        // The left arrow is hidden on the first page and the right arrow on the last, so a single
        // page shows neither.
        Util.FindChild(_frameGo.transform,"Bn_arrow_L").gameObject.SetActive(_curPageIdx==0?false:true);
        Util.FindChild(_frameGo.transform,"Bn_arrow_R").gameObject.SetActive(((_curPageIdx+1)==totalPageCnt)?false:true);
    }
    
    private int GetTotalPageCount(){
        int dataCnt = _cardCodeList.Count;
        int slotCnt = _slotItemWidgetList.Count;
        // This is ceiling division, and an empty list still counts as one page so the label reads
        // "1/1". For example, 10 codes in 7 slots give 1 + 1 = 2 pages, and 14 codes give exactly
        // 2.
        int totalPageCnt = dataCnt / slotCnt;
        if( ((dataCnt%slotCnt)>0) || (dataCnt==0) ){
            totalPageCnt += 1;
        }
        return totalPageCnt;
    }

    public void OnClick( GameObject uiObj ){
        // Clicks are ignored while inactive or while the root is not visible in the hierarchy.
        if( !IsActive()==true || !_rootGo.activeInHierarchy ){
            return;
        }
        switch( uiObj.name ){
        case "Bn_arrow_L":{
               int minPageIdx = 0;
               // Clamping keeps the index between 0 and the last page, and a click that would not
               // change the page skips the redraw.
               int pageIdx = Mathf.Max( minPageIdx, _curPageIdx-1 );
               if( pageIdx!=_curPageIdx ){
                   _curPageIdx = pageIdx;
                   UpdateCardList();
               }
            }break;
        case "Bn_arrow_R":{
               int maxPageIdx = GetTotalPageCount()-1;
               int pageIdx = Mathf.Min( _curPageIdx+1,maxPageIdx );
               if( pageIdx!=_curPageIdx ){
                   _curPageIdx = pageIdx;
                   UpdateCardList();
               }
            }break;
        default:{
            if(uiObj.name.StartsWith( "slot_item_" )){
                int slotItemIdx = System.Convert.ToInt32(uiObj.name.Substring("slot_item_".Length));
                // Clicking the selected slot again does nothing, and an empty slot (no item data)
                // cannot be selected. Otherwise the previous slot's highlight is cleared, the new
                // one is set, and its item is mirrored in the preview.
                if( slotItemIdx != _selectedSlotIdx ){
                    SlotItemWidget slotItemWidget = (SlotItemWidget)_slotItemWidgetList[slotItemIdx];
                    if( slotItemWidget._itemData != null ){
                        if( _selectedSlotIdx!=-1 ){
                            SlotItemWidget preSelSlotItemWidget = (SlotItemWidget)_slotItemWidgetList[_selectedSlotIdx];
                            preSelSlotItemWidget.SetSelection(false);
                        }
                        slotItemWidget.SetSelection(true);
                        _selSlotItemWidget.SetItem(slotItemWidget._itemData,false);
                        _selectedSlotIdx = slotItemIdx;
                    }
                }
            }
            }break;
        }
    }
    
    private bool _isActive;
    private GameObject _rootGo;
    private GameObject _frameGo;
    private ArrayList _slotItemWidgetList = new ArrayList();
    public SlotItemWidget _selSlotItemWidget;
    /// <summary>
    /// Zero-based page index.
    /// </summary>
    private int _curPageIdx;
    private List<uint> _cardCodeList = new List<uint>();
    /// <summary>
    /// Index into _slotItemWidgetList of the highlighted slot, or -1 for none.
    /// </summary>
    private int _selectedSlotIdx = -1;
}
