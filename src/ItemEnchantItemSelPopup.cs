/*
 * Shows a paged popup of equipment items, ten per page, where the user picks one for an enchant or
 * extract page and the choice goes back through an EndHandler. Init finds the popup and creates or
 * reuses the item tooltip. It fills _commonItemList with item slots wired to RefreshItems and
 * SelectItem, and registers OnClick. Activate stores the handler, caption and minimum level, then
 * calls RefreshItems, which rebuilds the all, equipped and unequipped lists and fills the slots
 * for the current page and filter. OnClick drives paging, filter changes, tooltips and
 * confirmation; Deactivate resets the page, the selection and the slot visuals.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ItemEnchantItemSelPopup
{
	private enum Filter
	{
		All = 0,
		Equip = 1,
		NoEquip = 2
	}
	
	public delegate void EndHandler(ItemData.Item itemData);
	private static Dictionary<string,int> arr;
	private static Dictionary<string,int> ars;
	private Transform _popupParentTr;
	private Transform _itemlistPopupTr;
	private Transform _itemTooltipTr;
	
	public ArrayList _itemList = new ArrayList();
	public ArrayList _equipItemList = new ArrayList();
	public ArrayList _noEquipItemList = new ArrayList();
	List<CommonItem> _commonItemList = new List<CommonItem>();
	
	private EndHandler _endHandler;
	bool _isActive;
	
	int _pageIndex = 1;
	int _filterItemLevel;
	Filter _filter; 
	GameObject _selectItemGo;
	ItemData.Item _selectItemData;
	
	public void Init(GameObject pageGo)
	{
		// Any page object not named ItemEnchantPage is treated as the extract page.
		if(pageGo.name.Equals("ItemEnchantPage"))
		{
			_popupParentTr = pageGo.transform.FindChild("Anchor/ItemEnchantPage");
		}
		else
		{
			_popupParentTr = pageGo.transform.FindChild("Anchor/ItemExtractPage");
		}
		
		_itemlistPopupTr = pageGo.transform.FindChild("Anchor/Popup_ItemSelect");
		_itemlistPopupTr.gameObject.SetActive(false);
		
		// 아이템 툴팁 생성
		if(_itemlistPopupTr.Find("Tooltip_Item_HeroThumb(Clone)") == null)
		{
			_itemTooltipTr = Util.AddUiObj(_itemlistPopupTr.gameObject, CommonUi._commonGo.transform.Find("Anchor/Tooltip_Item_HeroThumb").gameObject, true).transform;
		}
		else
		{
			_itemTooltipTr = _itemlistPopupTr.Find("Tooltip_Item_HeroThumb(Clone)");
		}
		// One layer above the popup so the tooltip draws on top of the item slots.
		Util.SetLayer(_itemTooltipTr, _itemlistPopupTr.gameObject.layer + 1);
		_itemTooltipTr.gameObject.SetActive(false);
			
		CommonItem.CreatedBufferItem(_itemlistPopupTr.gameObject, _commonItemList, RefreshItems, SelectItem);
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}

	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		
		for(int i=0; i< _commonItemList.Count; i++)
			_commonItemList[i].Uninit();
		
		_itemList.Clear();
		_equipItemList.Clear();
		_noEquipItemList.Clear();
		_commonItemList.Clear();

		_selectItemGo = null;
		_selectItemData = null;
		
		_itemTooltipTr = null;
		
		_popupParentTr = null;
		_itemlistPopupTr = null;
	}
	
	public void Activate(EndHandler endHandler, string caption, int filterItemLevel = 0)
	{
		_isActive = true;
		_endHandler = endHandler;
		_itemlistPopupTr.Find("Label_Caption").GetComponent<UILabel>().text = caption;
		_filterItemLevel = filterItemLevel;
		
		
		RefreshItems();
		
		_itemlistPopupTr.gameObject.SetActive(true);
	}
	
	public void Deactivate()
	{
		_isActive = false;
		_pageIndex = 1;
		_selectItemData = null;
		
		for(int i = 0; i < _itemlistPopupTr.childCount; i++)
		{
			var childGo = _itemlistPopupTr.GetChild(i).gameObject;
			if(childGo.name.Contains("Bn_Item"))
			{
				// Slot buttons carry a suffix after their 8-character base name. Cutting back to 8
				// characters gives the base name ("Bn_Item0" style), which is then used to find
				// the slot's sprites.
				childGo.name = childGo.name.Substring(0, 8);
				_itemlistPopupTr.FindChild(string.Format("{0}/SpriteItem", childGo.name)).GetComponent<UISprite>().spriteName = string.Empty;
				_itemlistPopupTr.FindChild(string.Format("{0}/SpriteGrade", childGo.name)).GetComponent<UISprite>().spriteName = string.Empty;
			}
		}
		
		ClearItemTooltip();
		_itemlistPopupTr.gameObject.SetActive(false);
	}

	public bool IsActive()
	{
		return _isActive;
	}
	
	public void UpdateView()
	{
	}
	
	private void RefreshItems()
	{
		for(int i = 0; i < _itemlistPopupTr.childCount; i++)
		{
			var childGo = _itemlistPopupTr.GetChild(i).gameObject;
			if(childGo.name.Contains("Bn_Item"))
			{
				childGo.name = childGo.name.Substring(0, 8);
			}
		}
		
		_itemList.Clear();
		_equipItemList.Clear();
		_noEquipItemList.Clear();
		
		// Sorts the shared global list itself in place, not a copy.
		GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());
		foreach(ItemData.Item itemData in GameData._itemData._eqItemDataList)
		{
			// Items below the minimum level are left out of all three lists.
			if(itemData._level < _filterItemLevel)
				continue;	// 착용중 아이템 중에 filter보다 낮은 레벨 아이템(=등급별 제한 적용)은 리스팅 x
			
			_itemList.Add(itemData);
			
			// A hero id of 0 means the item is unequipped.
			if(itemData._heroId == 0)
			{
				_noEquipItemList.Add(itemData);
			}
			else
			{
				_equipItemList.Add(itemData);
			}
		}
		
		/// 현재 filter type에 따른 총 페이지 갯수를 구함
		int maxPageCount = 1;
		if(_filter == Filter.All)
		{
			if(_itemList.Count > 0)
			{
				maxPageCount = _itemList.Count / 10;
				if((_itemList.Count % 10) > 0)
					maxPageCount++;
			}
		}
		else if(_filter == Filter.Equip)
		{
			if(_equipItemList.Count > 0)
			{
				maxPageCount = _equipItemList.Count / 10;
				if((_equipItemList.Count % 10) > 0)
					maxPageCount++;
			}
		}
		else
		{
			if(_noEquipItemList.Count > 0)
			{
				maxPageCount = _noEquipItemList.Count / 10;
				if((_noEquipItemList.Count % 10) > 0)
					maxPageCount++;
			}
		}
		
		// pageIndex가 변경됐을 경우(내부로직적으로만 변경될 때) 유효하지 않은 값인 pageIndex값
		// for msg때문에 다음페이지 갔다가 MaxPageCount가 변경됐을 때
		if(_pageIndex >= maxPageCount)
		{
			// Clamps a page index that overshot, for example after Bn_Next or after the list
			// shrank.
			_pageIndex = maxPageCount;
		}
		
		// 다음, 이전 페이지 버튼 output
		bool btn_Next = _pageIndex < maxPageCount;
		bool btn_Previous = _pageIndex > 1;
		
		_itemlistPopupTr.FindChild("Bn_Next").gameObject.SetActive(btn_Next);
		_itemlistPopupTr.FindChild("Bn_Previous").gameObject.SetActive(btn_Previous);
		
		
		// item 정보 update
		for(int i = (10 * (_pageIndex - 1)); i < (10 * _pageIndex); i++)
		{
			ItemData.Item itemData = null;
			switch(_filter)
			{
			case Filter.All:
				if(i < _itemList.Count && _itemList.Count > 0)
				{
					itemData = _itemList[i] as ItemData.Item;
				}
				else
				{
					itemData = null;
				}
				break;
			case Filter.Equip:
				if(i < _equipItemList.Count && _equipItemList.Count > 0)
				{
					itemData = _equipItemList[i] as ItemData.Item;
				} 
				else
				{
					itemData = null;
				}
				break;
			case Filter.NoEquip:
				if(i < _noEquipItemList.Count && _noEquipItemList.Count > 0)
				{
					itemData = _noEquipItemList[i] as ItemData.Item;
				}
				else
				{
					itemData = null;
				}
				break;
			}
			_commonItemList[i % 10].SetItem(itemData, true);
		}
	}

	public void OnClick(GameObject uiObj)
	{
		if(!IsActive())
			return;
		
		// A click on a tooltip-close object is only consumed while the tooltip is showing.
		if(uiObj.tag.Equals("Click_Tooltip_Close") && _itemTooltipTr.active)
		{
			ClearItemTooltip();
			return;
		}	
		
		switch(uiObj.name)
		{
		case "Bn_OK":
			// An item at level 13 or higher is refused. A message box is shown, the selection is
			// cleared and the popup stays open. Otherwise the handler is called even when nothing
			// is selected, receiving null.
			if(_selectItemData != null && _selectItemData._level >= 13)
			{
				CommonUi._basicMsgBox.Activate(null, 5);
				_selectItemData = null;
			}
			else
			{
				_endHandler(_selectItemData);
				Deactivate();
			}
			break;
		case "Bn_CloseSelectPopup":
			Deactivate();
			break;
		case "Sprite_Tooltip_Item_HeroThumb_Bg":
			ClearItemTooltip();
			break;
		case "Bn_spread_filter_list":	// 리스트 정보 확장 버튼
			_itemlistPopupTr.FindChild("filter_list/fold").gameObject.SetActive(false);
			_itemlistPopupTr.FindChild("filter_list/spread").gameObject.SetActive(true);
			break;
		case "Bn_Previous":
			if(_pageIndex > 1)
			{
				_pageIndex--;
				ClearItemTooltip();
				RefreshItems();
			}
			break;
		case "Bn_Next":
			// No upper bound here; RefreshItems clamps the page to the last one.
			_pageIndex++;
			ClearItemTooltip();
			RefreshItems();
			break;
		case "Bn_fold_filter_list":		// 리스트 정보 축소 버튼
		case "Bn_filter_list1":			// 전체
		case "Bn_filter_list2":			// 착용중
			// A filter change always goes back to page 1, and the filter list folds again.
			_pageIndex = 1;
			UpdateFilterList(uiObj);
			_itemlistPopupTr.FindChild("filter_list/spread").gameObject.SetActive(false);
			_itemlistPopupTr.FindChild("filter_list/fold").gameObject.SetActive(true);
			break;
		default:
			if(uiObj.name.StartsWith("Bn_Item"))
			{
				// Only slot buttons whose names are longer than the 8-character base show a
				// tooltip. Clearing first is required because ShowItemTooltip asserts that no slot
				// is selected.
				if(uiObj.name.Length > "Bn_Item0".Length) 
				{
					ClearItemTooltip();
					ShowItemTooltip(uiObj);
				}
			}
			else
			{
				ClearItemTooltip();
			}
			break;
		}
		return;
	}
	
	private void SelectItem(CommonItem selectItem)
	{
		// Click selection from a slot; it is sent back on Bn_OK.
		_selectItemData = selectItem.GetItemData();
	}
	
	private void ShowEnchantInfo()
	{
		// 선택한 item에 대한 상세정보 구성
		EnchantInfoWidget.UpdateEnchantInfo(_selectItemData, _selectItemData._level, null, _popupParentTr.FindChild("Tooltip/before"), _popupParentTr.FindChild("Cost"));
		// Shows the current level as "before" and the next level as "after". Only the before panel
		// updates the cost.
		EnchantInfoWidget.UpdateEnchantInfo(_selectItemData, _selectItemData._level + 1, null, _popupParentTr.FindChild("Tooltip/after"), null);
		
		_popupParentTr.FindChild("Bn_select/SpriteItem").GetComponent<UISprite>().spriteName = ItemUtil.GetItemSpriteName(_popupParentTr.FindChild("Bn_select/SpriteItem").GetComponent<UISprite>(), _selectItemData._code);
		_popupParentTr.FindChild("Bn_select/SpriteGrade").GetComponent<UISprite>().spriteName = ItemUtil.GetItemGradeSpriteName(_selectItemData._code, _selectItemData._level);
		
		// The upgrade config is indexed by the current level, and the success rate is capped at
		// 100%.
		ItemUpgradeConfig.UpgradeConfig upgradeConfig = GameData._itemData._itemUpgradeConfig._upgradeConfigList[_selectItemData._level] as ItemUpgradeConfig.UpgradeConfig;
		int prob = upgradeConfig._prob;
		prob = Mathf.Min(prob, 100);
		_popupParentTr.transform.FindChild("Label_probability_value").GetComponent<UILabel>().text = string.Format("{0}%", prob);
	}
	
	private void ShowItemTooltip(GameObject itemGo)
	{
		Util.Assert(itemGo.name.StartsWith("Bn_Item"));
		
		// _selectItemGo 널이 아니면 다른 투명 버튼을 눌렀다는거와 마찬가지이므로
		Util.Assert(_selectItemGo == null);
		
		
		_selectItemGo = itemGo;
		
		
		// get itemid
		uint itemId = Convert.ToUInt32(itemGo.name.Substring("Bn_Item0".Length + 1));
		_selectItemData = GameData.GetEqItemData(itemId);
		
		
		CommonUi.SetItemTooltipInfo(_itemTooltipTr, _selectItemData._code, _selectItemData._level, _selectItemData._heroId);
		_itemTooltipTr.position = UiUtil.CalcTooltipPos(itemGo.transform.position, itemGo.transform.Find("Background").GetComponent<UISprite>().width, _itemTooltipTr.Find("Sprite_Tooltip_Item_HeroThumb_Bg").GetComponent<UISprite>().width);
		_itemTooltipTr.gameObject.SetActive(true);
	}
	
	private void ClearItemTooltip()
	{
		if(_selectItemGo != null)
		{
			// Puts the selected slot's background back to white before dropping the reference.
			_selectItemGo.transform.Find("Background").GetComponent<UISprite>().color = Color.white;
		
			// clear 대상
			_selectItemGo = null;
		}
		
		// 툴팁 Off
		_itemTooltipTr.gameObject.SetActive(false);
	}
	
	private void UpdateFilterList(GameObject filterGo)
	{
		// The clicked button's label text decides the filter. The fold and spread labels are
		// swapped, so the spread header always names the active filter.
		string filterName = filterGo.transform.FindChild("Label").GetComponent<UILabel>().text;
		
		// 축소 상태(Fold)에서 filter를 변경했을 경우 바뀐 name이 Fold에서 보여야 하므로
		_itemlistPopupTr.FindChild("filter_list/fold/Bn_spread_filter_list/Label").GetComponent<UILabel>().text = filterName;
		
		// 확장 상태(Spread)에서 누른 필터와 확장 상태에서 보여지는 클릭된 필터의 이름이 다를(아직 변경 전) 경우
		if(filterName != _itemlistPopupTr.FindChild("filter_list/spread/Bn_fold_filter_list/Label").GetComponent<UILabel>().text)
		{
			// 기존 축소, 확장 상태의 정보를 변경된 필터 정보로 바꿔 준다.
			filterGo.transform.FindChild("Label").GetComponent<UILabel>().text = _itemlistPopupTr.FindChild("filter_list/spread/Bn_fold_filter_list/Label").GetComponent<UILabel>().text;
			_itemlistPopupTr.FindChild("filter_list/spread/Bn_fold_filter_list/Label").GetComponent<UILabel>().text = filterName;
		}
		
		// The labels read All, Equipped and Unequipped. Any other text leaves the current filter
		// unchanged.
		switch(filterName)
		{
		case "전체":
			_filter = Filter.All;
			break;
		case "착용중":
			_filter = Filter.Equip;
			Util.Print(_filter);
			break;
		case "미착용":
			_filter = Filter.NoEquip;
			break;
		}
		
		RefreshItems();
	}
}
