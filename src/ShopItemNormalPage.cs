/*
 * Shows the regular item shop: up to ten items from the current store list, each with its price,
 * plus a shared tooltip for buying and the time left before a free list refresh. Activate asks the
 * server for the store list, and Refresh draws it once ItemStoreOutput arrives. Buying sends
 * item_buy, and ItemBuyOutput redraws the list. A refresh click during the cooldown first asks for
 * confirmation before requesting a reset. Each AnimationTimeSecPass event updates the countdown
 * label.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopItemNormalPage
{
	bool _isActive = false;

	UILabel _dlgLabel;
	Transform _shopTr;
	Transform _itemTooltipTr;

	List<CommonItem> _shopItemList = new List<CommonItem>();

	ShopItemData.NormalItem _selectedNormalItem;

	public void Init(GameObject pageGo)
	{
		_dlgLabel = pageGo.transform.Find("Anchor/frame/Label").GetComponent<UILabel>();

		_shopTr = pageGo.transform.Find("Anchor/Shop");
		_shopTr.gameObject.SetActive(false);

		// Tooltip_Item은 GameObject 객체는 1개만 생성해서 Activate/Deactivate로 재사용한다.
		if (pageGo.transform.Find("Anchor/Tooltip_Item(Clone)") == null)	// Orphan GameObject이므로
			_itemTooltipTr = Util.AddUiObj(pageGo.transform.Find("Anchor").gameObject, CommonUi._commonGo.transform.Find("Anchor/Tooltip_Item").gameObject, true).transform;
		else
			_itemTooltipTr = pageGo.transform.Find("Anchor/Tooltip_Item(Clone)");
		UiUtil.SetUiLayer(_itemTooltipTr, _shopTr.gameObject.layer + 1);
		_itemTooltipTr.gameObject.SetActive(false);

		CommonItem.CreatedBufferItem(_shopTr.Find("item_list").gameObject, _shopItemList, Refresh, SelectItem, null);

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler( this);

		_dlgLabel = null;
		_shopTr = null;
		_itemTooltipTr = null;

		for (int i = 0; i < _shopItemList.Count; ++i)
			_shopItemList[i].Uninit();
		_shopItemList.Clear();
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Activate()
	{
		_isActive = true;
		_selectedNormalItem = null;
		_dlgLabel.text = "이번엔 이런 물품들을 준비해 봤어요. 한번 골라 보세요.";

		// Uses the same false argument as the free refresh; only the confirmed reset passes true.
		Pj1.RequestWww("item_store", Protocol.ItemStore.MakeInput(false));
	}

	public void Deactivate()
	{
		_isActive = false;
		_selectedNormalItem = null;
		_shopTr.gameObject.SetActive(false);
		_itemTooltipTr.gameObject.SetActive(false);
	}

	void Refresh()
	{
		_shopTr.gameObject.SetActive(true);

		// Always walks ten slots, so the buffer must hold at least ten; slots beyond the end of
		// the store list are hidden.
		for (int i = 0; i < 10; ++i)
		{
			if (i < GameData._shopItemData._itemNormalData._itemList.Count)
			{
				ShopItemData.NormalItem normalItem = GameData._shopItemData._itemNormalData._itemList[i];
				_shopItemList[i].SetItem(normalItem._code, false, 0, 0);
				_shopItemList[i].GetItemObject().transform.parent.Find("cost/Label_silver").GetComponent<UILabel>().text = normalItem._price.ToString();
				_shopItemList[i].Active();
			}
			else
			{
				_shopItemList[i].Deactive();
			}
		}

		// Seconds left until the free refresh, clamped at 0: a target of 130.5 at time 100 gives
		// 30.5, shown as 30 after the int cast.
		float currTime = Mathf.Max(GameData._shopItemData._itemNormalData._itemStoreUpdateCooltimeTargetTime - Time.time, 0.0f);
		_shopTr.Find("refresh_ItemList/Label_cooltime").GetComponent<UILabel>().text = Util.GetSuitableTimeStr((int)currTime);
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (IsActive() == false)
			return false;

		bool handled = false;

		switch (gameEvent)
		{
		// Updates only the countdown and returns false for this event.
		case Pj1.GameEvent.AnimationTimeSecPass:
			{
				float currTime = Mathf.Max(GameData._shopItemData._itemNormalData._itemStoreUpdateCooltimeTargetTime - Time.time, 0.0f);
				_shopTr.Find("refresh_ItemList/Label_cooltime").GetComponent<UILabel>().text = Util.GetSuitableTimeStr((int)currTime);
			}
			break;
		case Pj1.GameEvent.ItemStoreOutput:
			Refresh();

			handled = true;
			break;
		// Hides the tooltip of the item just bought and redraws the list, but returns false, so
		// the event is not reported as handled.
		case Pj1.GameEvent.ItemBuyOutput:
			{
				_itemTooltipTr.gameObject.SetActive(false);
				Refresh();
			}
			break;
		}

		return handled;
	}

	public void OnClick(GameObject uiObj)
	{
        if (IsActive() == false)
			return;

		if (_itemTooltipTr.active && uiObj.tag.Equals("Click_Tooltip_Close"))
		{
			_itemTooltipTr.gameObject.SetActive(false);
			return;
		}

		switch (uiObj.name)
		{
		case "Bn_RefreshItemList":
			{
				float currTime = Mathf.Max(GameData._shopItemData._itemNormalData._itemStoreUpdateCooltimeTargetTime - Time.time, 0.0f);
				// During the cooldown, message 67 asks for confirmation with the reset gold value
				// as its argument, and the tag string is passed along for OnResultMsgBox.
				// Otherwise the list is requested right away.
				if (currTime > 0.0f)
				{
					string[] statementArr = new string[1];
					statementArr[0] = GameData._shopItemData._itemNormalData._resetGold.ToString();
					CommonUi._basicMsgBox.Activate(OnResultMsgBox, 67, statementArr, "ShopNormalItemListReset");
				}
				else
				{
					Pj1.RequestWww("item_store", Protocol.ItemStore.MakeInput(false));
				}
			}
			break;
		case "Bn_Tooltip_Item_1":
			// Buys only when a stock slot is free: the selected item's code goes out in item_buy
			// and the selection is cleared. A full stock shows message 66 instead.
			if (GameData.GetStockItemCount() < GameData._itemData._eqItemStockSlotCount)
			{
				Util.Assert(_selectedNormalItem != null, string.Empty);
				Pj1.RequestWww("item_buy", Protocol.ItemBuy.MakeInput(_selectedNormalItem._code));
				_selectedNormalItem = null;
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
				// This page has no paging, so the digits after Bn_item_ index the store list
				// directly.
				int itemIdx = System.Convert.ToInt32(uiObj.name.Substring("Bn_item_".Length));
				if (itemIdx < GameData._shopItemData._itemNormalData._itemList.Count)
				{
					_selectedNormalItem = GameData._shopItemData._itemNormalData._itemList[itemIdx];

					CommonUi.SetItemTooltipInfo(_itemTooltipTr, _selectedNormalItem._code, 0, 0, "구매", "[ffffff]");
					Transform spriteItemTr = uiObj.transform.Find("item/Sprite_item");
					_itemTooltipTr.position = UiUtil.CalcTooltipPos(spriteItemTr.position, spriteItemTr.GetComponent<UISprite>().width, _itemTooltipTr.Find("Sprite_Tooltip_Item_Bg").GetComponent<UISprite>().width);
					_itemTooltipTr.gameObject.SetActive(true);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Confirmation callback for the refresh dialog: only Yes, with the ShopNormalItemListReset tag
	/// in customData01, sends the store request with true.
	/// </summary>
	public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		if (button == BasicMsgBox.Button.Yes)
		{
			string customDataStr = customData01 as string;
			if (customDataStr == "ShopNormalItemListReset")
			{
				Pj1.RequestWww("item_store", Protocol.ItemStore.MakeInput(true));			
			}
		}
	}

	/// <summary>
	/// Slot callback: the digits after Item_ in the object's name give the store index, and the
	/// tooltip is placed by its Sprite_Item child, as in the Bn_item_ case.
	/// </summary>
	void SelectItem(CommonItem selectItem)
	{
		int itemIdx = System.Convert.ToInt32(selectItem.GetItemObject().name.Substring("Item_".Length));
		if (itemIdx < GameData._shopItemData._itemNormalData._itemList.Count)
		{
			_selectedNormalItem = GameData._shopItemData._itemNormalData._itemList[itemIdx];

			CommonUi.SetItemTooltipInfo(_itemTooltipTr, _selectedNormalItem._code, 0, 0, "구매", "[ffffff]");
			Transform spriteItemTr = selectItem.GetItemObject().transform.Find("Sprite_Item");
			_itemTooltipTr.position = UiUtil.CalcTooltipPos(spriteItemTr.position, spriteItemTr.GetComponent<UISprite>().width, _itemTooltipTr.Find("Sprite_Tooltip_Item_Bg").GetComponent<UISprite>().width);

			_itemTooltipTr.gameObject.SetActive(true);
		}
	}
}
