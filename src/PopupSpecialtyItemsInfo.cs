/*
 * Manages a popup that lays out a grid of specialty items inside a clipped scroll panel and shows
 * a tooltip for the item clicked. Init loads the page hidden and saves the panel's starting clip
 * range and position. OpenItemInfoPopup resets the scroll, rebuilds the slot objects from the
 * ItemSlot_0 template and asks CommonItem to create the items. PostCreateItemData then fills those
 * items and selects the one that matches the default code. CloseItemInfoPopup releases the items
 * and hides the page.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PopupSpecialtyItemsInfo
{
	// Use on ~.cs
	private GameObject			_popupGetItemList			= null;
	
	//Panel
	private UIPanel				_panel						= null;
	//Item List
	private	List<CommonItem>	_getItemList				= new List<CommonItem>();

	//초기 Position, ClipRange Value 저장.
	private Vector3		_defaultPos = Vector3.zero;
	private Vector4		_defaultClipRange = Vector4.zero;
	
	//========================================
	//		Popup 기본 출력부
	//========================================
	public void Init(int layerIdx)
	{
		_popupGetItemList = Util.AddUiPage(layerIdx, "UiPage/UI_Popup_SpecialtyItemsInfo");
		_popupGetItemList.SetActive(false);

		_panel = _popupGetItemList.transform.Find("Anchor/Specialties").GetComponent<UIPanel>();
		_defaultClipRange = _panel.clipRange;
		_defaultPos = _panel.gameObject.transform.localPosition;
	}

	public void Uninit()
	{
		_panel = null;

		GameObject.Destroy(_popupGetItemList);
		_popupGetItemList = null;
	}

	//========================================
	//		ScrollView 기본 설정
	//========================================

	/// <summary>
	/// 초기 ScrollView 설정 
	/// </summary>
	public void SetDefaultScroll()
	{
		// Stops any SpringPanel motion first, so that it cannot move the panel again after the
		// saved clip range and position are restored.
		if(_panel.gameObject.GetComponent<SpringPanel>() != null)
		{
			_panel.gameObject.GetComponent<SpringPanel>().enabled = false;
		}
		_panel.clipRange = _defaultClipRange;
		_panel.gameObject.transform.localPosition = _defaultPos;
	}

	//========================================
	//		특성 리스트 팝업 관련
	//========================================
	public void OpenItemInfoPopup(List<int> specialtyItemCodeList, uint defaultCode)
	{
		SetDefaultScroll();

		_popupGetItemList.SetActive(true);
		int lastIndex = 1;

		// Destroys ItemSlot_1, ItemSlot_2 and onward left from an earlier opening, stopping at the
		// first missing index, and keeps ItemSlot_0 as the template. DestroyImmediate removes them
		// at once, so the lookups below find nothing and new slots are cloned.
		while(true)
		{
			Transform tr = _popupGetItemList.transform.Find(string.Format("Anchor/Specialties/scroll_view_item_parent/ItemSlot_{0}", lastIndex));
			if(tr != null)
			{
				Object.DestroyImmediate(tr.gameObject, true);
			}
			else
			{
				break;
			}

			lastIndex++;
		}

		GameObject copyPrefab = _popupGetItemList.transform.FindChild("Anchor/Specialties/scroll_view_item_parent/ItemSlot_0").gameObject;
		float defaultYPos = copyPrefab.transform.localPosition.y;

		//Set specialty UiItem
		Vector2 distance 	= new Vector2(10f, 10f);				
		Vector2 itemSlot 	= new Vector2(100f, 100f);
		// The grid step is 110 units, a 100-unit slot plus 10 of spacing, and ii % 5 - 2 gives
		// columns from -2 to 2. For example, ii = 1 gives row -1 and col 0, so x = -110 at the
		// template's y, while ii = 7 gives row 0 and col 1, so x = 0 and the slot sits 110 below.
		// New slots are left inactive.
		for(int ii = 1; ii < specialtyItemCodeList.Count; ii++)
		{	
			int row = ii % 5 - 2;	
			int col = ii / 5;
			
			float xpos = (itemSlot.x + distance.x) * row;				
			float ypos = (itemSlot.y + distance.y) * col;				
			
			Transform tr = _popupGetItemList.transform.Find(string.Format("Anchor/Specialties/scroll_view_item_parent/ItemSlot_{0}", ii));
			GameObject itemSlotGo = null;
			if(tr == null)
			{
				itemSlotGo = Util.CreateGameObject(copyPrefab);
				itemSlotGo.name = string.Format("ItemSlot_{0}", ii);
			}
			else
			{
				itemSlotGo = tr.gameObject;
			}

			itemSlotGo.transform.parent = copyPrefab.transform.parent;
			itemSlotGo.transform.localScale		= new Vector3(1f, 1f, 1f);
			itemSlotGo.transform.localPosition	= new Vector3(xpos, defaultYPos - ypos, 0f);
			itemSlotGo.SetActive(false);
		}

		//List of specialty items created. (Parent obj return)
		System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
		// Index 0 holds the code list and index 1 the default code, and PostCreateItemData reads
		// them back by these positions.
		arrayList.Add(specialtyItemCodeList);
		arrayList.Add(defaultCode);
        CommonItem.CreatedBufferItem(_popupGetItemList.transform.Find("Anchor/Specialties/scroll_view_item_parent").gameObject, _getItemList, null, OnGetItemClickHandler, PostCreateItemData, arrayList);
	}
	
	/// <summary>
	/// List에 들어있는 아이템들을 생성후 리턴 받은 후 작업 콜백 메소드.
	/// </summary>
	private void PostCreateItemData(System.Collections.ArrayList arrayList)
	{
		// Items are paired with codes by index. Each item also gets a UIDragScrollView bound to
		// the panel's scroll view, so that dragging it scrolls the grid.
		List<int> specialtyItemCodeList = arrayList[0] as List<int>;

		for (int ii = 0; ii < _getItemList.Count; ii++)
		{ 
			//Drag and Drop
			_getItemList[ii].GetItemObject().AddComponent<UIDragScrollView>().scrollView = _popupGetItemList.transform.Find("Anchor/Specialties").GetComponent<UIScrollView>();
			
			//Set Item info.
			_getItemList[ii].SetItem((uint)specialtyItemCodeList[ii]);

            // The default code was stored in the list as a boxed uint, so unboxing it as uint
            // matches its type.
            if (_getItemList[ii].GetItemData()._code == (uint)arrayList[1])
            {
                _getItemList[ii].SelectedItem(true);
            }
		}
	}

	/// <summary>
	/// 특성 리스트 팝업 닫기
	/// </summary>
	public void CloseItemInfoPopup()
	{
		// Returns at once when the popup is already hidden, so a second close does not uninit the
		// items again.
		if(_popupGetItemList.activeInHierarchy == false)
			return;
		
		foreach(CommonItem item in _getItemList)
			item.Uninit();
		
		_getItemList.Clear();
		_popupGetItemList.SetActive(false);
	}
	
	/// <summary>
	/// List 선택 Callback Method
	/// </summary>
	/// <param name="selectItem">Selected item.</param>
	private void OnGetItemClickHandler(CommonItem selectItem)
	{
		// Removes the item shown earlier in the info area before CommonUi.SetTooltip draws the
		// selection with its code and polish value.
		if(_popupGetItemList.transform.Find("Anchor/ItemInfo/ItemSlot_0/Item_0") != null)
			GameObject.Destroy(_popupGetItemList.transform.Find("Anchor/ItemInfo/ItemSlot_0/Item_0").gameObject);
		
		CommonUi.SetTooltip(_popupGetItemList.transform.Find("Anchor/ItemInfo"), selectItem.GetItemData()._code, 0, 0, null, null, null, false, selectItem.GetItemData().GetPolish());
	} 
}
