/*
 * Runs the blacksmith extract tab, where the player picks up to six unequipped items of grade 3 or
 * higher from the shared item list and sends them in one item_melt request. The candidate list and
 * the six selection slots are both redrawn from _selectItemDataList on every change, and a
 * selected item is left out of the candidates. Tapping a list item opens a tooltip whose extract
 * button adds it to the selection, and tapping a filled slot removes it. Extraction asks for
 * confirmation first, and OnExtractEnd, handed to the result popup, clears the selection and
 * redraws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static ItemData;
// using CharData;
// using ShopData;

public class ItemExtractPage {
    private bool _isActive;
    private GameObject _tabGo;

    private ShopBlacksmithPage _blackSmithPage;
    private ItemExtractResultPopup _extractResult;

    /// <summary>
    /// Candidates, rebuilt on each Draw from the equipment list.
    /// </summary>
    private List<ItemData.Item> _itemDataList = new List<ItemData.Item>();
    /// <summary>
    /// Items chosen for extraction, capped at six and unique by _id.
    /// </summary>
    private List<ItemData.Item> _selectItemDataList = new List<ItemData.Item>();
    /// <summary>
    /// One slot view per selection position, six in all, filled in order from _selectItemDataList.
    /// </summary>
    private List<CommonItem> _selectCommonItemList = new List<CommonItem>();

    /// <summary>
    /// Returns the live list, not a copy, so callers see and can change the current selection.
    /// </summary>
    public List<ItemData.Item> GetSelectItemList() {
        return _selectItemDataList;
    }

    public void Init( GameObject pageGo, ShopBlacksmithPage blackSmithPage ) {
        _tabGo = pageGo.transform.FindChild( "Anchor/Tab_Extract" ).gameObject;
        _tabGo.SetActive( false );

        // Builds the six fixed selection slots; slot clicks go to OnClickSelectItem, and each
        // highlight object is raised one layer above the tab.
        for( int i = 0; i < 6; ++i ) {
            string itemSlotPath = string.Format( "Blacksmith/Bn_Item_{0}/ItemSlot_0", i );            

            NGUITools.SetLayer( _tabGo.transform.Find( string.Format("Blacksmith/Bn_Item_{0}/OnSelect/Item_On", i) ).gameObject, _tabGo.layer + 1 );
            CommonItem cm = new CommonItem();
            CommonItem.CreatedItem( _tabGo.transform.Find( itemSlotPath ).gameObject, out cm, OnClickSelectItem );
            _selectCommonItemList.Add( cm );
        }

        _extractResult = new ItemExtractResultPopup();
        _extractResult.Init( _tabGo, this, OnExtractEnd );

        _blackSmithPage = blackSmithPage;

        Pj1._gameMgr.RegisterUiBtnOnClickHandler( this, OnClick );
        Pj1._gameMgr.RegisterGameEventHandler( this, OnGameEvent );
    }

    public void Uninit() {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler( this );
        Pj1._gameMgr.UnregisterGameEventHandler( this );

        _blackSmithPage = null;

        _extractResult.Uninit();
        _extractResult = null;

        _itemDataList.Clear();
        _selectItemDataList.Clear();

        for( int i = 0; i < _selectCommonItemList.Count; ++i ) {
            _selectCommonItemList[i].Uninit();
        }
        _selectCommonItemList.Clear();

        _tabGo = null;
    }

    public void Activate() {
        // Switches the shared item list view into extract mode before drawing.
        _blackSmithPage._itemListView.ViewExtract();

        _isActive = true;
        Draw();
        _tabGo.SetActive( true );

        // Range with integer bounds excludes the maximum, so the key is blacksmith_extract_1 or
        // blacksmith_extract_2.
        int speakKey = UnityEngine.Random.Range( 1, 3 );
        string speak = TableData.GetStr( "db_npc", string.Format( "blacksmith_extract_{0}", speakKey ), string.Empty );
        _blackSmithPage.SetSpeach( speak );
    }

    public void Deactivate() {
        _isActive = false;
        // Closing drops the selection, so reopening the tab starts empty.
        _itemDataList.Clear();
        _selectItemDataList.Clear();
        _tabGo.SetActive( false );
        CommonUi.TooltipClear();
        if( _extractResult.IsActivate() == true ) {
            _extractResult.Deactivate();
        }
    }

    /// <summary>
    /// Calls Activate or Deactivate only when the state actually changes, so repeated calls do
    /// nothing.
    /// </summary>
    public void SetActive( bool active ) {
        if( active == true ) {
            if ( IsActive() == false ) {
                Activate();
            }
        }
        else {
            if ( IsActive() == true ) {
                Deactivate();
            }
        }
    }

    public bool IsActive() {
        return _isActive;
    }

    /// <summary>
    /// Handles no events and always returns false.
    /// </summary>
    public bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData ) {
        if ( IsActive() == false ) {
            return false;
        }
        switch( gameEvent ) {
        default:
            break;
        }
        return false;
    }

    public void OnClick( GameObject uiObj ) {
        if( IsActive() == false ) {
            return;
        }
        switch( uiObj.name ) {
        case "Bn_Extract":
            Extract();
            break;
        case "Bn_Deselect":
            _selectItemDataList.Clear();
            Draw();
            break;
        }
    }
    /// <summary>
    /// Redraws candidates and slots, then registers OnSelect as the list view's select handler.
    /// </summary>
    private void Draw() {
        ActiveItemList();
        DrawSelectItemList();

        _blackSmithPage._itemListView.SetSelectHandler( OnSelect );
    }
    private void ActiveItemList() {
        _itemDataList = new List<ItemData.Item>();

        // Keeps items with _heroId 0 and grade 3 or above that are not already selected, matched
        // by _id; e.g. a grade 2 item or one already in a slot is skipped.
        foreach ( Item item in GameData._itemData._eqItemDataList ) {
            if ( item._heroId != 0 ) {
                continue;
            }
            if ( item._grade < 3 ) {
                continue;
            }

            bool isAdd = false;
            for( int i = 0; i < _selectItemDataList.Count; ++i ) {
                if( _selectItemDataList[i]._id == item._id ) {
                    isAdd = true;
                    break;
                }
            }

            if ( isAdd == false ) {
                _itemDataList.Add( item );
            }
        }

        // During tutorial step 5, a constructed item with a fixed code, grade 3 and level 3 is put
        // first in the list.
        if ( null != Pj1._tutorialMgr && TutorialGlobalData._outGame_Tutorial_Server_Step == 5 ) {
            Item fakeItem = new Item();
            fakeItem._code = 110003;
            fakeItem._grade = 3;
            fakeItem._level = 3;
            _itemDataList.Insert( 0, fakeItem );
        }

        _blackSmithPage._itemListView.SetData( _itemDataList, true, 0, true );
        _blackSmithPage._itemListView.Active();
    }
    private void DrawSelectItemList() {
        // Slots below the selection count show the selected item and its highlight, and the rest
        // are emptied; e.g. with two items, slots 0 and 1 are filled and 2 to 5 are blank.
        for( int i=0; i<_selectCommonItemList.Count; i++ ) {
            if( i < _selectItemDataList.Count ) {
                _selectCommonItemList[i].SetItem( _selectItemDataList[i], false, 0 );
                _selectCommonItemList[i].GetItemSlotObject().transform.parent.Find("OnSelect").gameObject.SetActive( true );
            }
            else {
                _selectCommonItemList[i].SetItem( null, true, 0 );
                _selectCommonItemList[i].GetItemSlotObject().transform.parent.Find("OnSelect").gameObject.SetActive( false );
            }
        }

        // Extract and deselect buttons are shown only while something is selected.
        _tabGo.transform.Find("Bn_Extract").gameObject.SetActive( _selectItemDataList.Count > 0 );
        _tabGo.transform.Find("Blacksmith/Bn_Deselect").gameObject.SetActive( _selectItemDataList.Count > 0 );
    }
    private void OnSelect( CommonItem selectItem ) {
        // Opens a tooltip for the tapped item with an extract button that reports back to
        // SelectCallBack.
        CommonTooltip ct = new CommonTooltip();
        ct.Init( _tabGo.transform.parent.Find("Tooltips").gameObject, CommonUi._tooltipRightPos, false, false );
        ct.SetFrameItemInfo( new CommonItemInfo(), selectItem.GetItemData(), null, TableData.GetStr( "db_text_ui", "button_extract", "text" ), null, null, null, SelectCallBack, null, null, null );
    }
    private void SelectCallBack( CommonTooltip select ) {
        // The cap of six matches the slot count; a full selection, a null tooltip or an item
        // already selected by _id adds nothing and leaves the tooltip open.
        if ( _selectItemDataList.Count < 6 ) {
            if ( select != null ) {
                ItemData.Item invenItem = select.GetItemFrame().GetItem();

                for( int i = 0; i < _selectItemDataList.Count; ++i ) {
                    if( invenItem._id == _selectItemDataList[i]._id ) {
                        return;
                    }
                }

                // After adding, Draw drops the item from the candidates, and then the tooltip is
                // closed.
                _selectItemDataList.Add( invenItem );
                Draw();
                select.Uninit();
            }
        } else {
            //추출 품목 6개 등록 초과 예외처리
        }
    }

    private void OnClickSelectItem( CommonItem selectItem ) {
        // Tapping a filled slot removes the first entry with the same _id and redraws, putting the
        // item back among the candidates; an empty slot has no data and changes nothing.
        selectItem.DeselectedItem();

        ItemData.Item selectItemData = selectItem.GetItemData();
        if ( selectItemData != null ) {
            for ( int i = 0; i < _selectItemDataList.Count; ++i ) {
                if ( selectItemData._id == _selectItemDataList[i]._id ) {
                    _selectItemDataList.RemoveAt( i );
                    break;
                }
            }
            Draw();
        }
    }
    private void Extract() {
        // The tag Extract in the custom data lets MsgBoxCallBack recognise the answer to this box.
        CommonUi._basicMsgBox.Activate( MsgBoxCallBack, 11, null, null, "Extract", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic );
    }
    private void MsgBoxCallBack( BasicMsgBox.Button button, object customData01, object customData02 ) {
        // Only the second button of a box tagged Extract sends the request, with the whole current
        // selection in one item_melt call.
        if( button == BasicMsgBox.Button.Button02 && customData02.ToString() == "Extract" ) {
            Pj1.RequestWww( "item_melt", Protocol.ItemMelt.MakeInput( _selectItemDataList ), true );
        }
    }

    /// <summary>
    /// Clears the selection and redraws both the candidates and the slots.
    /// </summary>
    private void OnExtractEnd() {
        _selectItemDataList.Clear();
        Draw();
    }
}
