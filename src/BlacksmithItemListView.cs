/*
 * Shows an item list with two tabs, stock items and hero equipment, and the list scrolls through a
 * fixed pool of cells instead of one cell per item. Init must run first; it caches the tab roots
 * and buttons, builds the VerticalScroll, and attaches a feedback component that calls
 * FeedBackFunc as the scroll view moves. SetData or ItemView then builds one CellData per item,
 * creates at most 25 cells, and marks which data indices the cells cover with a top and a bottom
 * index. FeedBackFunc shifts that window by one index, moving a cell from one end to the other and
 * refilling it.
 */
using UnityEngine;

using System.Collections.Generic;



public class BlacksmithItemListView
{
	/// <summary>
	/// Stock enables the recycling scroll in ViewChange; HeroEquip disables it.
	/// </summary>
	public enum View {Stock, HeroEquip}
	public View ViewType {get; set;}
	
	// item getData
	public class CellData
	{
		public ItemData.Item item;
		public BlacksmithItemListCell itemCell;
	}
	
	GameObject go;
	GameObject stockGo;
	GameObject heroGo;
	
	GameObject btn_stock_on;
	GameObject btn_stock_off;
	
	GameObject btn_hero_on;
	GameObject btn_hero_off;

	
	VerticalScroll _itemListScroll;	// 아이템 리스트
	
	List<ItemData.Item> _itemDataList;
	
	CommonItem.OnSelectEventHandler _itemHandler;

	
	ScrollViewFeedBackReMakeComponent _scrollFeedBack;

	
	/// <summary>
	/// Inclusive window of data indices that currently own a cell; -1 until SetData runs, and the
	/// bottom index stays -1 for an empty list.
	/// </summary>
	int _scrollViewTopItemDataIdx = -1;
	int _scrollViewBottomItemDataIdx = -1;
	
	List<CellData> _cellDataList = new List<CellData>();

		
	// local position
	Vector3 gapSize = new Vector3(10.0f, 10.0f, 0.0f);
	/// <summary>
	/// One grid step is item size plus gap: 110 units on both axes.
	/// </summary>
	Vector3 itemSize = new Vector3(100.0f, 100.0f, 1.0f);

	Vector3 startPos = new Vector3(-242.0f, 126.0f, 0.0f);

	/// <summary>
	/// Shared by the scroll, the feedback component and the index-to-grid math, so rows always hold
	/// 5 cells.
	/// </summary>
	int maxPerLine = 5;
	
	
	public void Init(GameObject _go)
	{
		go = _go;
		go.SetActive(true);
		
		// 재료아이템, 영웅장비 구분 뷰
		stockGo = go.transform.Find("StockItemView").gameObject;
		heroGo = go.transform.Find("HeroEquipView").gameObject;
		
		btn_stock_on = go.transform.Find("ListView_Bn/Bn_Stock_Enable").gameObject;
		btn_stock_off = go.transform.Find("ListView_Bn/Bn_Stock_Disable").gameObject;
		
		btn_hero_on = go.transform.Find("ListView_Bn/Bn_Hero_Enable").gameObject;
		btn_hero_off = go.transform.Find("ListView_Bn/Bn_Hero_Disable").gameObject;
		
		// stock item 스크롤뷰 생성
		var stockScrollView = go.transform.Find("ScrollView").gameObject;
		// FindChild is an older Unity name for Transform.Find.
		var stockParentRoot = stockScrollView.transform.FindChild("scroll_view_item_parent").gameObject;
		
		_itemListScroll = new VerticalScroll();
		_itemListScroll.maxPerLine = maxPerLine;
		
		_itemListScroll.Init(go.transform.Find("ScrollView").gameObject);
		
		
		// 부모가 되는 스크롤 뷰에 스크롤뷰 공통 재활용 컴포넌트 설정(위아래로 무한스크롤 지원),
		_scrollFeedBack = stockScrollView.AddComponent<ScrollViewFeedBackReMakeComponent>();
		if(_scrollFeedBack != null)
		{
			// Passes the pool size to the feedback component along with the shared column count.
			// The values 110 and 90 are given as they stand.
			_scrollFeedBack.Init(stockScrollView.GetComponent<UIScrollView>(), stockParentRoot,
					FeedBackFunc,
					110f,
					90f,
					maxPerLine,
					1);
		}
	}
	
	void FeedBackFunc(Transform moveObjectTr, ScrollViewFeedBackReMakeComponent.MOVESIDE moveSide)
	{
		// DOWN walks back toward index 0 by recycling the bottom cell as the new top. UP does the
		// reverse toward the last item. Each call moves exactly one cell.
		if(moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.DOWN)
		{
			// Already at the first item, so nothing is left to show above; stop asking for
			// downward additions.
			if(_scrollViewTopItemDataIdx <= 0)
			{
				_scrollFeedBack.StopAddDownside();
				
				return;
			}
			else
			{
				// add
				BlacksmithItemListCell itemCell = _cellDataList[_scrollViewBottomItemDataIdx].itemCell;
				
				// Detach the cell from its old item first, so that no two CellData entries ever
				// share one cell.
				_cellDataList[_scrollViewBottomItemDataIdx].itemCell = null;
				
				
				_scrollViewTopItemDataIdx--;
				_scrollViewBottomItemDataIdx--;
				
				
				CellData cellData = _cellDataList[_scrollViewTopItemDataIdx];
				cellData.itemCell = itemCell;
				cellData.itemCell.SetItem(cellData.item);

				Vector3 pos = Vector3.zero;
				// Worked example: top index 7 gives column 7 % 5 = 2 and row 7 / 5 = 1. That is
				// (220, -110), and after adding startPos it becomes (-22, 16).
				pos.x = (itemSize.x + gapSize.x) * (_scrollViewTopItemDataIdx % maxPerLine);
				pos.y = (itemSize.y + gapSize.y) * -(_scrollViewTopItemDataIdx / maxPerLine);

				pos += startPos;
				
				cellData.itemCell.GetGameObject().transform.localPosition = pos;
				
				// 첫번째 idx가 0일때, StopMove 호출
				if(_scrollViewTopItemDataIdx == 0)
				{
					_scrollFeedBack.StopAddDownside();
				}
			}
		}
		else if(moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.UP)
		{
			int listDataListCount = _cellDataList.Count;
			// The window already ends at the last item, so there is nothing more to add below.
			if(_scrollViewBottomItemDataIdx >= (listDataListCount - 1))
			{
				_scrollFeedBack.StopAddUpside();
				
				return;
			}
			else
			{
				// add
				BlacksmithItemListCell itemCell = _cellDataList[_scrollViewTopItemDataIdx].itemCell;
				
				_cellDataList[_scrollViewTopItemDataIdx].itemCell = null;
				
				
				_scrollViewTopItemDataIdx++;
				_scrollViewBottomItemDataIdx++;

				
				var cellData = _cellDataList[_scrollViewBottomItemDataIdx];
				cellData.itemCell = itemCell;
				cellData.itemCell.SetItem(cellData.item);

				Vector3 pos = Vector3.zero;
				pos.x = (itemSize.x + gapSize.x) * (_scrollViewBottomItemDataIdx % maxPerLine);
				pos.y = (itemSize.y + gapSize.y) * -(_scrollViewBottomItemDataIdx / maxPerLine);

				pos += startPos;
				
				cellData.itemCell.GetGameObject().transform.localPosition = pos;
				
				// 마지막 아이템의 index 값이 리스트의 카운터와 같을 때, 그만 이동업 슈킨다.
				if(_scrollViewBottomItemDataIdx == (listDataListCount - 1))
				{
					_scrollFeedBack.StopAddUpside();
				}
			}
		}
	}

	public void Uninit()
	{
		_itemHandler = null;
		if(_cellDataList != null) _cellDataList.Clear();
		
		// Must run before the reference is dropped so the pooled cells are released through the
		// scroll.
		_itemListScroll.ClearItem(true);
		_itemListScroll = null;
		
		if(_itemDataList != null)
			_itemDataList.Clear();
		
		go = null;
		
		stockGo = null;
		heroGo = null;
		
		btn_stock_on = null;
		btn_stock_off = null;
		
		btn_hero_on = null;
		btn_hero_off = null;
	}

	public bool IsActive {get;set;}

	public void Active()
	{
		IsActive = true;
		go.SetActive(true);
	}
	public void Deactive()
	{
		IsActive = false;
		go.SetActive(false);
	}

	public void OnClick(GameObject uiObj)
	{
	}

	/// <summary>
	/// Each on/off button pair shows the active tab as lit and the other tab as unlit.
	/// </summary>
	public void ViewChange(View _view)
	{
		ViewType = _view;

		btn_stock_on.SetActive(ViewType == View.Stock);
		btn_stock_off.SetActive(ViewType != View.Stock);

		btn_hero_on.SetActive(ViewType == View.HeroEquip);
		btn_hero_off.SetActive(ViewType != View.HeroEquip);

		stockGo.SetActive(ViewType == View.Stock);
		heroGo.SetActive(ViewType == View.HeroEquip);

		
		// Snap back to the top and kill any leftover motion. SpringPanel is the NGUI component
		// that animates a panel toward a target, so destroying it stops a half-finished spring
		// from moving the list after the reset.
		_itemListScroll.SetScrollDefault();
		_scrollFeedBack.RefreshPos();
		
		go.transform.Find("ScrollView").GetComponent<UIScrollView>().currentMomentum = Vector3.zero;
		
		var springPanel = go.transform.Find("ScrollView").GetComponent<SpringPanel>();
		if(springPanel != null)
		{
			GameObject.Destroy(springPanel);
		}
		
		// Only the stock tab recycles cells.
		if(ViewType == View.Stock)
		{
			_scrollFeedBack.enabled = true;
		}
		else
		{
			_scrollFeedBack.enabled = false;
		}
	}

	/// <summary>
	/// Extract mode is a stock-only view, so all four tab buttons are hidden and recycling stays
	/// on.
	/// </summary>
	public void ViewExtract()
	{
		ViewType = View.Stock;

		btn_stock_on.SetActive(false);
		btn_stock_off.SetActive(false);

		btn_hero_on.SetActive(false);
		btn_hero_off.SetActive(false);
		
		stockGo.SetActive(true);
		heroGo.SetActive(false);

		
		_itemListScroll.SetScrollDefault();
		_scrollFeedBack.RefreshPos();
		
		go.transform.Find("ScrollView").GetComponent<UIScrollView>().currentMomentum = Vector3.zero;
		
		var springPanel = go.transform.Find("ScrollView").GetComponent<SpringPanel>();
		if(springPanel != null)
		{
			GameObject.Destroy(springPanel);
		}
		
		
		_scrollFeedBack.enabled = true;
	}

	/// <summary>
	/// Without an explicit list, it collects equipment for the given hero (default 0) whose grade
	/// is strictly above item_grade. The equip label is always turned off for this path.
	/// </summary>
	public void ItemView(uint heroId = 0, List<ItemData.Item> itemList = null, int item_grade = 0)
	{
		if(itemList == null)
		{
			itemList = new List<ItemData.Item>();
			foreach(ItemData.Item itemData in GameData._itemData._eqItemDataList)
			{
				if (itemData != null && itemData._heroId == heroId && itemData._grade > item_grade)
					itemList.Add(itemData);
			}
		}
		
		SetData(itemList, false);
	}
	
	/// <summary>
	/// Rebuilds everything from scratch: cell data, the cell pool, the window indices and the
	/// handlers. With scrollSet, the panel clip range and scroll view position are saved before the
	/// rebuild and put back afterward, so the visible scroll offset is kept.
	/// </summary>
	public void SetData(List<ItemData.Item> itemDataList = null, bool active_equipLabel = true, int heroLevel = 0, bool scrollSet = false)
	{
		// scrollSet일 때 활성화 되있던 스크롤 위치값에서 다시 시작 되서 저장해 뒀다가 셋팅
		var beforeVector4 = Vector4.zero;
		var beforeCenter = Vector3.zero;
		
		var beforeScrollViewGo = go.transform.Find("ScrollView").gameObject;
		UIScrollView beforeScrollView = null;
		if(scrollSet && beforeScrollViewGo != null)
		{
			beforeCenter = beforeScrollViewGo.transform.localPosition;
			
			beforeScrollView = beforeScrollViewGo.GetComponent<UIScrollView>();
			if(beforeScrollView != null && beforeScrollView.panel != null)
			{
				beforeVector4 = beforeScrollView.panel.clipRange;
			}
		}
		
		
		_itemDataList = itemDataList;
		
		// Every item gets a CellData, but only the first 25 get a cell. The rest are filled in
		// later by FeedBackFunc.
		_cellDataList.Clear();
		for(int i = 0; i < _itemDataList.Count; i++)
		{
			CellData cellData = new CellData();
			cellData.item = _itemDataList[i];
			
			_cellDataList.Add(cellData);
		}
		
		// The window starts at index 0, so adding above is impossible and adding below is allowed.
		_scrollFeedBack.StopAddDownside();
		_scrollFeedBack.EnableAddUpside();

		_itemListScroll.ClearItem(true);
		
		int listDataCount = itemDataList.Count;
		{
			
			// Example: 40 items creates 25 cells and sets the window to 0..24. 3 items creates 3
			// cells and sets the window to 0..2.
			if(listDataCount > 25)
			{
				listDataCount = 25;
			}
			_scrollViewTopItemDataIdx = 0;
			_scrollViewBottomItemDataIdx = listDataCount - 1;
			_scrollFeedBack.RefreshPos();

			var sampleGo = go.transform.Find("ScrollView/ItemSlotSample").gameObject;
			var parentGo = go.transform.Find("ScrollView/scroll_view_item_parent").gameObject;

			for(int i = 0; i < listDataCount; i++)
			{
				BlacksmithItemListCell itemListCell = new BlacksmithItemListCell();
				itemListCell.Index = i;
				itemListCell.Init(sampleGo, parentGo);

				
				_itemListScroll.AddItem(itemListCell as VerticalScrollCell);
				_cellDataList[i].itemCell = itemListCell;
			}
		}
		
		_itemListScroll.DirectRepositioning();
		
		// Any scroll cell past the item count is hidden rather than filled.
		for(int i = 0; i < _itemListScroll.GetScrollDataCount(); i++)
		{
			// itemIdx보단 데이터수 체크를 먼저 하여 아이템수보다 클리스트 데이터수가 클 때 아이템없는 일반 리스트 타입 처럼 만든다. 
			
			if(i < itemDataList.Count)
			{
				_itemListScroll.GetScrollData(i).Active();
				
				SetItem(i, itemDataList[i], active_equipLabel, heroLevel);
			}
			else
			{
				_itemListScroll.GetScrollData(i).Deactive();
			}
		}
		
		
		// The cells were just recreated, so the stored handler must be attached again.
		SetItemSelectHandler();
		
		if(scrollSet)
		{
			// before drag된 ui정보 되돌리기
			if(beforeVector4 != Vector4.zero && beforeScrollView != null && beforeScrollView.panel != null)
			{
				beforeScrollView.panel.clipRange = beforeVector4;
			}
			if(beforeCenter != Vector3.zero)
			{
				beforeScrollView.transform.localPosition = beforeCenter;
			}
		}
	}

	/// <summary>
	/// The index refers to the scroll's cell list, so it is only meaningful for cells that exist,
	/// that is, below 25.
	/// </summary>
	public void SetItem(int index, ItemData.Item itemData = null, bool active_equipLabel = true, int heroLevel = 0)
	{
		var itemListCell = _itemListScroll.GetScrollData(index) as BlacksmithItemListCell;
		
		itemListCell.SetItem(itemData, active_equipLabel, heroLevel);
	}
	
	/// <summary>
	/// The handler is kept so that SetData can reattach it to the cells it recreates.
	/// </summary>
	public void SetSelectHandler(CommonItem.OnSelectEventHandler OnItemSelect)
	{
		_itemHandler = OnItemSelect;
		
		for(int i = 0; i < _itemListScroll.GetScrollDataCount(); i++)
		{
			var itemListCell = _itemListScroll.GetScrollData(i) as BlacksmithItemListCell;
			
			itemListCell.SetSelectHandler(OnItemSelect);
		}
	}
	
	void SetItemSelectHandler()
	{
		if(_itemHandler != null)
		{
			for(int i = 0; i < _itemListScroll.GetScrollDataCount(); i++)
			{
				var itemListCell = _itemListScroll.GetScrollData(i) as BlacksmithItemListCell;
				
				itemListCell.SetSelectHandler(_itemHandler);
			}
		}
	}
	
	public List<ItemData.Item> GetItemDataList()
	{
		return _itemDataList;
	}
	
	/// <summary>
	/// Range is only asserted; the indexer itself throws on a bad index.
	/// </summary>
	public ItemData.Item GetItemData(int index)
	{
		Util.Assert(index < _itemDataList.Count);
		Util.Assert(index >= 0);
		
		return _itemDataList[index];
	}
}
