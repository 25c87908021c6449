/*
 * Shows a paged list of lost items for sale, ten slots per page, with one shared item tooltip.
 * Activate only resets state; the list appears when a LostItemListOutput or LostItemBuyOutput
 * event arrives, which returns to the first page and calls Refresh. The prev and next buttons move
 * between pages, and clicking a slot selects that item and opens the tooltip beside it. Init
 * registers the page's own click and event handlers with the game manager, and Uninit removes
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopItemLostPage
{
	/// <summary>
	/// Slots per page; Refresh and both slot-index calculations multiply the page index by this
	/// value.
	/// </summary>
	const int kItemSlotCount = 10;

	bool _isActive = false;

	UILabel _dlgLabel;
	Transform _lostTr;
	Transform _itemTooltipTr;

	int _curPageIdx = 0;
	List<CommonItem> _lostItemList = new List<CommonItem>();

	ShopItemData.LostItem _selectedLostItem;

	public void Init(GameObject pageGo)
	{
		_dlgLabel = pageGo.transform.Find("Anchor/frame/Label").GetComponent<UILabel>();

		_lostTr = pageGo.transform.Find("Anchor/Lost");
		_lostTr.gameObject.SetActive(false);

		// Tooltip_Item은 GameObject 객체는 1개만 생성해서 Activate/Deactivate로 재사용한다.
		if (pageGo.transform.Find("Anchor/Tooltip_Item(Clone)") == null)	// Orphan GameObject이므로
			_itemTooltipTr = Util.AddUiObj(pageGo.transform.Find("Anchor").gameObject, CommonUi._commonGo.transform.Find("Anchor/Tooltip_Item").gameObject, true).transform;
		else
			_itemTooltipTr = pageGo.transform.Find("Anchor/Tooltip_Item(Clone)");
		// Places the tooltip on the layer one above the list's layer.
		UiUtil.SetUiLayer(_itemTooltipTr, _lostTr.gameObject.layer + 1);
		_itemTooltipTr.gameObject.SetActive(false);

		// Fills _lostItemList with slot objects from item_list and passes Refresh and SelectItem
		// as their callbacks.
		CommonItem.CreatedBufferItem(_lostTr.Find("item_list").gameObject, _lostItemList, Refresh, SelectItem, null);

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		_dlgLabel = null;
		_lostTr = null;
		_itemTooltipTr = null;

		// Each slot is uninitialised before the list is emptied.
		for (int i = 0; i < _lostItemList.Count; ++i)
			_lostItemList[i].Uninit();
		_lostItemList.Clear();
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Activate()
	{
		_isActive = true;
		// Each time the page opens it starts on the first page with nothing selected; nothing is
		// shown until Refresh runs.
		_curPageIdx = 0;
		_selectedLostItem = null;
		_dlgLabel.text = "보관창고 이용 수수료가 포함된 가격이에요. 싸죠?";
	}

	public void Deactivate()
	{
		_isActive = false;
		_selectedLostItem = null;
		_lostTr.gameObject.SetActive(false);
		_itemTooltipTr.gameObject.SetActive(false);
	}

	void Refresh()
	{
		_lostTr.gameObject.SetActive(true);

		int count = 0;
		// Index of the first item on the current page: page 2 starts at index 20.
		int itemCodeIdx = _curPageIdx * kItemSlotCount;
		// Fills all ten slots and hides any slot past the end of the list. For example, with 23
		// items, page 2 shows items 20 to 22 and hides slots 3 to 9.
		while (count < kItemSlotCount)
		{
			if (itemCodeIdx < GameData._shopItemData._itemLostData._itemList.Count)
			{
				ShopItemData.LostItem lostItem = GameData._shopItemData._itemLostData._itemList[itemCodeIdx];
				_lostItemList[count].SetItem(lostItem._code, false, 0, 0);
				_lostItemList[count].GetItemObject().transform.parent.Find("cost/Label_silver").GetComponent<UILabel>().text = lostItem._price.ToString();
				_lostItemList[count].Active();
			}
			else
			{
				_lostItemList[count].Deactive();
			}
			++count; ++itemCodeIdx;
		}
		
		// Ceiling of count / 10: 23 items give 2, plus 1 for the remainder, so 3 pages.
		int maxPageCount = GameData._shopItemData._itemLostData._itemList.Count / kItemSlotCount;
		if (GameData._shopItemData._itemLostData._itemList.Count % kItemSlotCount > 0) ++maxPageCount;
		// Prev appears only after the first page and next only before the last one. With no items,
		// maxPageCount is 0, both buttons stay hidden and the page labels are emptied.
		_lostTr.Find("item_list/Bn_ItemPage_prev").gameObject.SetActive((_curPageIdx > 0) ? true : false);
		_lostTr.Find("item_list/Bn_ItemPage_next").gameObject.SetActive((_curPageIdx < maxPageCount - 1) ? true : false);
		_lostTr.Find("Label_CurPageNo").GetComponent<UILabel>().text = (maxPageCount > 0) ? (_curPageIdx + 1).ToString() : string.Empty;
		_lostTr.Find("Label_TotalPageNo").GetComponent<UILabel>().text = (maxPageCount > 0) ? string.Format("/{0}", maxPageCount.ToString()) : string.Empty;
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (IsActive() == false)
			return false;

		bool handled = false;

		switch (gameEvent)
		{
		case Pj1.GameEvent.LostItemListOutput:
		case Pj1.GameEvent.LostItemBuyOutput:
			// A new list and a purchase result both restart at the first page.
			_curPageIdx = 0;
			Refresh();

			handled = true;
			break;
		}

		return handled;
	}

	public void OnClick(GameObject uiObj)
	{
        if (IsActive() == false)
			return;

		// Any object tagged Click_Tooltip_Close just closes an open tooltip, and the click goes no
		// further.
		if (_itemTooltipTr.active && uiObj.tag.Equals("Click_Tooltip_Close"))
		{
			_itemTooltipTr.gameObject.SetActive(false);
			return;
		}

		switch (uiObj.name)
		{
		case "Bn_ItemPage_prev":
			// Stays in range because Refresh hides prev on page 0 and next on the last page.
			_curPageIdx--;
			Refresh();
			break;
		case "Bn_ItemPage_next":
			_curPageIdx++;
			Refresh();
			break;
		case "Bn_Tooltip_Item_1":
			// Goes ahead only while the stock holds fewer items than its slot count; a full stock
			// shows message 66 instead.
			if (GameData.GetStockItemCount() < GameData._itemData._eqItemStockSlotCount)
			{
				Util.Assert(_selectedLostItem != null, string.Empty);
				_selectedLostItem = null;
			}
			else
			{
				CommonUi._basicMsgBox.Activate(null, 66);
			}
			break;
		case "Sprite_Tooltip_Item_Bg":
			_itemTooltipTr.gameObject.SetActive(false);
			break;
		default:
			if (uiObj.name.StartsWith("Bn_item_"))
			{
				// The number after Bn_item_ is the slot on this page, so page 1, slot 4 gives item
				// 14. Empty slots past the end of the list are ignored.
				int itemSlotIdx = System.Convert.ToInt32(uiObj.name.Substring("Bn_item_".Length));
				int itemCodeIdx = _curPageIdx * kItemSlotCount + itemSlotIdx;
				if (itemCodeIdx < GameData._shopItemData._itemLostData._itemList.Count)
				{
					_selectedLostItem = GameData._shopItemData._itemLostData._itemList[itemCodeIdx];

					CommonUi.SetItemTooltipInfo(_itemTooltipTr, _selectedLostItem._code, 0, 0, "구매", "[ffffff]");
					Transform spriteItemTr = uiObj.transform.Find("item/Sprite_item");
					// Positions the tooltip from the slot sprite's position and width and from the
					// tooltip background's width.
					_itemTooltipTr.position = UiUtil.CalcTooltipPos(spriteItemTr.position, spriteItemTr.GetComponent<UISprite>().width, _itemTooltipTr.Find("Sprite_Tooltip_Item_Bg").GetComponent<UISprite>().width);
					_itemTooltipTr.gameObject.SetActive(true);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Makes the same selection as a Bn_item_ click, but as a slot callback: the slot index comes
	/// from the digits after Item_ in the item object's name, and the sprite is looked up as its
	/// Sprite_Item child.
	/// </summary>
	void SelectItem(CommonItem selectItem)
	{
		int itemSlotIdx = System.Convert.ToInt32(selectItem.GetItemObject().name.Substring("Item_".Length));
		int itemCodeIdx = _curPageIdx * kItemSlotCount + itemSlotIdx;
		if (itemCodeIdx < GameData._shopItemData._itemLostData._itemList.Count)
		{
			_selectedLostItem = GameData._shopItemData._itemLostData._itemList[itemCodeIdx];

			CommonUi.SetItemTooltipInfo(_itemTooltipTr, _selectedLostItem._code, 0, 0, "구매", "[ffffff]");
			Transform spriteItemTr = selectItem.GetItemObject().transform.Find("Sprite_Item");
			_itemTooltipTr.position = UiUtil.CalcTooltipPos(spriteItemTr.position, spriteItemTr.GetComponent<UISprite>().width, _itemTooltipTr.Find("Sprite_Tooltip_Item_Bg").GetComponent<UISprite>().width);

			_itemTooltipTr.gameObject.SetActive(true);
		}
	}
}
