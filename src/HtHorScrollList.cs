/*
 * Runs a horizontal, clipped list of items on a UIPanel. It lays items out left to right, keeps
 * the panel's clip center inside the list's extent, and animates selection scaling, delete gaps
 * and paging with tweens. Init must run before items are inserted, and Update is meant to run
 * every frame. Update applies the clip tween, rebinds a capped pool of created GameObjects
 * (_createPrefabList) to items as the view scrolls, and reflows while widths or gaps animate.
 * RefreshListPos rebuilds the cached center and edge lists that selection, clamping, page buttons
 * and OnClick all read.
 */
using UnityEngine;
using System.Collections.Generic;

public class HtHorScrollList {

	/// <summary>
	/// Cap on pool entries; Init replaces the default with cullingCount, and GetEmptyUsePrefabList
	/// stops handing out entries once it is reached.
	/// </summary>
	private int MaxCreateScrollCount = 8;
	/// <summary>
	/// Built per instance in Init; every item GameObject is named prefix plus itemId, and OnClick
	/// strips this prefix to find the clicked item.
	/// </summary>
	private string _itemGoNamePrefix;

	private UIPanel _panel;
	/// <summary>
	/// Clip width, read once in Init from clipRange.z; all edge math uses half of it.
	/// </summary>
	private float _clipRangePixelWidth;
	private GameObject _leftBtnGo;
	private GameObject _rightBtnGo;

	private float _itemIntervalPixel;
	/// <summary>
	/// Set lazily by RefreshListPos as the interval minus the first item's unselected width, and
	/// only while it is still 0.
	/// </summary>
	private float _itemGapPixel;
	private bool _isSelectionTweenScaleDoing;
	/// <summary>
	/// Count of first-item widths plus gaps that fit in the clip, computed once; for example, width
	/// 100, gap 20 and clip 350 fit 100, 220 and 340, giving 3.
	/// </summary>
	private int _perfectShowItemCnt;
	private ItemSelectionCb _itemSelectionCb;

	private float _mainSpritePixelWidth;
	/// <summary>
	/// Distance from the clip center beyond which a pooled object is rebound to the other end: half
	/// the interval times the pool count, so interval 120 with 8 entries gives 480.
	/// </summary>
	private float _clipFullSize;
	/// <summary>
	/// True only on frames where Update saw the clip range move by more than 10.
	/// </summary>
	private bool _moveScroll;

	public delegate void ActiveScrollAttribute( HtHorScrollListItem item);
	/// <summary>
	/// Called with an item each time a pooled GameObject is rebound to it.
	/// </summary>
	public ActiveScrollAttribute _activeScrollAttribute ;


	/// <summary>
	/// Pairs a created GameObject with the index in _uiHeroList it currently shows; -1 means not
	/// bound.
	/// </summary>
	public class CREATE_PREFAB_DATA{

		public GameObject _objData;
		public int _linkIndex = -1; 
	}

	/// <summary>
	/// UpdateScrollLinkChange treats entry 0 as the leftmost bound item and the last entry as the
	/// rightmost, so entries are kept in _linkIndex order.
	/// </summary>
	private List<CREATE_PREFAB_DATA> _createPrefabList = new List<CREATE_PREFAB_DATA>();

	/// <summary>
	/// Appends a new entry with no object and _linkIndex -1 and returns it while under the cap;
	/// returns null once the cap is reached.
	/// </summary>
	public CREATE_PREFAB_DATA GetEmptyUsePrefabList(){

		if( _createPrefabList.Count < MaxCreateScrollCount ){
			CREATE_PREFAB_DATA a = new CREATE_PREFAB_DATA();
			_createPrefabList.Add(a);
			return _createPrefabList[ _createPrefabList.Count-1 ];
		}
		return null;
	}
	public bool MoveScroll(){

		return _moveScroll;
	}




	public delegate void ItemSelectionCb (int selItemIdx);
	/// <summary>
	/// -1 means nothing is selected.
	/// </summary>
	private int _selectedItemIdx = -1;

	/// <summary>
	/// When true, clicking the selected item again clears the selection.
	/// </summary>
	public bool _reselectToDeselect = true;

	/// <summary>
	/// Stops the clip-center tween; the clip stays where the last Update left it.
	/// </summary>
	public void TweenCancle(){

		this._panelClippingCenterXTween.Clear ();
	}

	public string GetGoNamePrefix() {
		return _itemGoNamePrefix;
	}
		
	/// <summary>
	/// scrollViewGo must carry both UIPanel and UIScrollView. Selection scaling is used only when
	/// mainSpriteSelectionScalePixelWidth is positive.
	/// </summary>
	public void Init (GameObject scrollViewGo, GameObject leftBtnGo, GameObject rightBtnGo, ItemSelectionCb itemSelCb, float itemIntervalPixel, float mainSpritePixelWidth, float mainSpriteSelectionScalePixelWidth = -1f, float selectionScaleDurSec = -1f,int cullingCount = 8) {

		Util.Assert (scrollViewGo.GetComponent<UIPanel>() != null && scrollViewGo.GetComponent<UIScrollView>() != null);
		// The static counter gives each instance its own prefix, so OnClick only matches its own
		// items.
		_itemGoNamePrefix = string.Format ("HtScrollList{0}Item_", _scrollListInstanceId++);

		_panel = scrollViewGo.GetComponent<UIPanel>();

		_clipRangePixelWidth = _panel.clipRange.z;
		// With no items, ClipRangeXMinMax returns 0, so this centers both the clip and the panel
		// at x 0.
		SetClipRangeX(0f);
		// Baseline for Update's drag check, so the first frame does not count as movement.
		_prevClipRangeX = _panel.clipRange.x;

		_leftBtnGo = leftBtnGo;
		_rightBtnGo = rightBtnGo;
		_itemIntervalPixel = itemIntervalPixel;
		_mainSpritePixelWidth = mainSpritePixelWidth;

		_mainSpriteSelectionScalePixelWidth = mainSpriteSelectionScalePixelWidth;
		_selectionScaleDurSec = selectionScaleDurSec;

		SetPageButtonActivity();

		_selectedItemIdx = -1;
		_itemSelectionCb = itemSelCb;

		MaxCreateScrollCount = cullingCount;

		Util.RegisterUIButtonMessage(_panel.gameObject);
		// Uninit removes this handler again.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);

	}

	private static int _scrollListInstanceId = 1;

	// 아이템 추가.
	public HtHorScrollListItem InsertItem(string itemId, GameObject prefab, string mainSpriteGoFindPath, HtHorScrollListItem.ItemSelectionCb itemSelectionCb = null, bool gotoTail = false, float itemWidth = 0, bool canSelect = true ,Transform parent=null) {

		// OnClick parses the suffix with Convert.ToInt32, so itemId must be an integer string for
		// clicks to map back to this item.
		string itemName = string.Format("{0}{1}", _itemGoNamePrefix, itemId);
		HtHorScrollListItem heroItem = new HtHorScrollListItem();
		heroItem.CanSelect = canSelect;

		// 여기서 scale 조정.
		Vector3 tempScale = prefab.transform.parent.parent.localScale;
		// The prefab's local scale multiplied per axis by its grandparent's scale; the prefab must
		// have both a parent and a grandparent.
		heroItem._scale = new Vector3 (
			prefab.transform.localScale.x * tempScale.x,
			prefab.transform.localScale.y * tempScale.y,
			prefab.transform.localScale.z * tempScale.z
		);
		// A width of 0 keeps the width the item sets for itself.
		if (itemWidth != 0)
		{
			heroItem._unselectionPixelWidth = itemWidth;
		}

		// The default parent is the panel's child "scroll_view_item_parent" when it exists,
		// otherwise the panel itself.
		if (parent == null) {
			if(_panel.transform.Find ("scroll_view_item_parent")!=null)
			{
				parent = _panel.transform.Find ("scroll_view_item_parent");
			}
			else
			{
				parent = _panel.transform;
			}
		}

		var isAddCreateList = false;



		// Selection scaling needs a duration as well, which is asserted.
		if(_mainSpriteSelectionScalePixelWidth > 0) {


			Util.Assert(_selectionScaleDurSec >= 0);
			isAddCreateList = heroItem.Init(this, parent as Transform, itemName, itemId, prefab, mainSpriteGoFindPath, itemSelectionCb, _mainSpritePixelWidth, _itemIntervalPixel, _mainSpriteSelectionScalePixelWidth, _selectionScaleDurSec);
		} else {

			isAddCreateList = heroItem.Init(this, parent as Transform, itemName, itemId, prefab, mainSpriteGoFindPath, itemSelectionCb, _mainSpritePixelWidth, _itemIntervalPixel);
		}
		// Items are appended, so an item's list index is its position from the left.
		_uiHeroList.Add(heroItem);



		// Only when the item's Init returns true is the recycle threshold recomputed from the
		// current pool size.
		if(isAddCreateList) {
			this._clipFullSize = this._itemIntervalPixel * _createPrefabList.Count * 0.5f;
		}


		// Reflow first, so GotoTailItem reads edge lists that include the new item.
		RefreshListPos();

		if(gotoTail) {
			GotoTailItem();
		}

		return heroItem;
	}

	/// <summary>
	/// Cancels pending time callbacks, including the selection-scale end, then unregisters the
	/// click handler and destroys all items. Init must run again before Update, which reads _panel.
	/// </summary>
	public void Uninit() {

		TimeCbMgr.Clear(this);
		_isSelectionTweenScaleDoing = false;

		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		
		_panel = null;
		_leftBtnGo = null;
		_rightBtnGo = null;

		ClearItem();
	}


	// 아이템 전부 clear
	public void ClearItem() {

		// Items are uninitialized before the pooled GameObjects are destroyed.
		foreach(var item in _uiHeroList) {
			item.Uninit();
		}
		_uiHeroList.Clear();
		_selectedItemIdx = -1;

		// Destroys every pooled GameObject and empties the pool, so later inserts start with a
		// fresh pool.
		for(int i = 0; i < _createPrefabList.Count ; i++){
			UnityEngine.Object.Destroy(_createPrefabList [i]._objData);
			_createPrefabList[i]._objData = null;
		}
		_createPrefabList.Clear ();
	}

    // 원 위치
    public void ResetPosition() {

        // Moves the clip and the panel to x 0 directly, without clamping.
        var clipRange = _panel.clipRange;
        clipRange.x = 0;
        _panel.clipRange = clipRange;

        var panelPos = _panel.transform.localPosition;
        panelPos.x = 0;
        _panel.transform.localPosition = panelPos;

        // Update sees the jump against its cached _clipRange, so it rebinds pooled objects and
        // refreshes the buttons.
        Update();
    }
    /// <summary>
    /// Items in display order; selection and delete indices refer to this list.
    /// </summary>
    public List<HtHorScrollListItem> _uiHeroList = new List<HtHorScrollListItem>();

	/// <summary>
	/// Animates the clip center x; Update applies its value each frame.
	/// </summary>
	private HtTween _panelClippingCenterXTween = new HtTween();

	/// <summary>
	/// Clip range seen by the previous Update, used to detect movement and its direction.
	/// </summary>
	private Vector4 _clipRange = Vector4.zero;
	/// <summary>
	/// Last index bound by a rightward rebind, or -1 after a leftward one; the
	/// SetScrollPosToSelectItem overload also sets it.
	/// </summary>
	public int _maxUpdateIndex = -1;
	/// <summary>
	/// Mirror of _maxUpdateIndex for leftward rebinds.
	/// </summary>
	public int _minUpdateIndex = -1;

	/// <summary>
	/// Time callback scheduled by SetSelection; it ends the window in which item clicks are ignored
	/// and RefreshListPos runs every frame.
	/// </summary>
	void OnSelectionTweenScaleEnd(object param) {
		_isSelectionTweenScaleDoing = false;
	}

	/// <summary>
	/// Per-item centers from the last RefreshListPos, in list-local x.
	/// </summary>
	private List<float> _itemLocalPosXList = new List<float>();
	/// <summary>
	/// Per-item left edges, filled alongside the centers.
	/// </summary>
	private List<float> _itemLeftEdgeXList = new List<float>();
	/// <summary>
	/// Per-item right edges; the last entry bounds the content for clamping and paging.
	/// </summary>
	private List<float> _itemRightEdgeXList = new List<float>();
	/// <summary>
	/// Shrinks the slot of a deleted item from its width plus gap to 0; _customData holds the index
	/// where the shrinking gap sits.
	/// </summary>
	private HtTween _itemDeleteGapTween = new HtTween();

	public void Update() {

		Vector4 clipRange = _panel.clipRange;

		if(this._clipRange != clipRange){
		

			// A change of 10 or less counts as not moving.
			if(Vector4.Distance(clipRange,this._clipRange) <= 10 ){
				_moveScroll = false;		
			}else{
				_moveScroll = true;
			}
			// A falling x means the view moved left, so rebinding goes from the right end to the
			// left (true); a rising x goes the other way.
			if(this._clipRange.x - clipRange.x > 0 ){
				
				// _clipRange is updated before the call because UpdateScrollLinkChange reads
				// _clipRange.x.
				this._clipRange =  _panel.clipRange;
				UpdateScrollLinkChange(true);

			}else	if(this._clipRange.x - clipRange.x < 0 ){
				
				this._clipRange =  _panel.clipRange;
				UpdateScrollLinkChange(false);

			}

		}else {
			_moveScroll = false;
		}
		this._clipRange =  _panel.clipRange;

		// list 스크롤 이벤트 
		if(!IsApplyingDynamicMovement()) {
			
			// Only movement with no tween running counts as a user drag that refreshes the page
			// buttons.
			if(_panel.clipRange.x != _prevClipRangeX) {
				OnScrollListTouchMovement();
			}
		}
		_prevClipRangeX = _panel.clipRange.x;



		// selection or 트윈 이벤트 적용
		if(_panelClippingCenterXTween.IsEnabled()) {

			// SetClipRangeX clamps the tweened value and moves the panel opposite to it.
			float newValue = _panelClippingCenterXTween.GetValue();
			SetClipRangeX(newValue);

			// When the tween ends it is cleared and the page buttons are refreshed.
			if(_panelClippingCenterXTween.IsEnd()) {
				_panelClippingCenterXTween.Clear();
				SetPageButtonActivity();
			}
		}

		// Item widths or the delete gap are still changing, so positions are recomputed every
		// frame.
		if(_isSelectionTweenScaleDoing || _itemDeleteGapTween.IsEnabled()) {
			RefreshListPos();
		}


	}


	/// <summary>
	/// Rebinds pooled objects as the view scrolls. Moving right, when the leftmost object lies more
	/// than _clipFullSize left of the clip center, it moves to the item after the rightmost bound
	/// item; moving left mirrors this. For example, clip x 600, threshold 480 and leftmost object
	/// at 100: 600 - 480 = 120 &gt; 100, so it is rebound. It recurses until no object is past the
	/// threshold or no item is left.
	/// </summary>
	void UpdateScrollLinkChange(bool checkLeft){

	
		if (_createPrefabList.Count == 0) {
			return;
		}
		if (!checkLeft) {
			
			if (this._clipRange.x - this._clipFullSize > _createPrefabList [0]._objData.transform.localPosition.x) {
				
				CREATE_PREFAB_DATA temp = _createPrefabList [_createPrefabList.Count - 1];

				GameObject prefab = _createPrefabList [0]._objData;
				// Needs an item after the rightmost bound one.
				if (_uiHeroList.Count > temp._linkIndex + 1 && _uiHeroList.Count > _createPrefabList [0]._linkIndex) {

					// The old owner loses its object before it is reused.
					_uiHeroList [_createPrefabList [0]._linkIndex]._go =  null;
					int pushIdx = temp._linkIndex + 1;

					_createPrefabList.RemoveAt (0);
					if (_uiHeroList.Count > pushIdx) {
						
						HtHorScrollListItem heroItem = _uiHeroList [pushIdx];

						temp = new CREATE_PREFAB_DATA ();
						heroItem._go = prefab;
						// Renaming gives the object the new owner's button name, which OnClick
						// reads.
						heroItem._go.name = heroItem._buttonName;
						temp._objData = prefab;
						temp._linkIndex = pushIdx;
						// The object is placed at the new owner's stored _positionX.
						heroItem.SetLocalPosX (heroItem._positionX);
						heroItem.ChangeProcess ();

						_createPrefabList.Add (temp);

						if(_activeScrollAttribute != null) {
							_activeScrollAttribute (heroItem);
						}




						// Recursion handles jumps that pass several items in one frame.
						UpdateScrollLinkChange (  checkLeft );	  

						_maxUpdateIndex = pushIdx;
						_minUpdateIndex = -1;
					
					}
				}
		 		
			}

		} else {
			
			if (this._clipRange.x + this._clipFullSize < _createPrefabList [_createPrefabList.Count - 1]._objData.transform.localPosition.x) {
				
				CREATE_PREFAB_DATA temp = _createPrefabList [0];

				GameObject prefab = _createPrefabList [_createPrefabList.Count - 1]._objData;
				// Needs an item before the leftmost bound one.
				if (temp._linkIndex - 1 >= 0 && _uiHeroList.Count > _createPrefabList [_createPrefabList.Count - 1]._linkIndex) {

					_uiHeroList [_createPrefabList [_createPrefabList.Count - 1]._linkIndex]._go =  null;
					int pushIdx = temp._linkIndex - 1;

					_createPrefabList.RemoveAt (_createPrefabList.Count - 1);
					if (_uiHeroList.Count > pushIdx) {
						
						HtHorScrollListItem heroItem = _uiHeroList [pushIdx];

						temp = new CREATE_PREFAB_DATA ();

						heroItem._go = prefab;
						heroItem._go.name = heroItem._buttonName;
						temp._objData = prefab;
						temp._linkIndex = pushIdx;
						heroItem.SetLocalPosX (heroItem._positionX);
						heroItem.ChangeProcess ();

						// Inserting at the front keeps the pool in _linkIndex order.
						_createPrefabList.Insert ( 0 , temp);

						if(_activeScrollAttribute != null) {
							_activeScrollAttribute (heroItem);
						}



						UpdateScrollLinkChange (  checkLeft );	  
				
						_minUpdateIndex = pushIdx;
						_maxUpdateIndex = -1;

					}
				}

			}

		}


	}



	/// <summary>
	/// Lays items out from -clip/2, the clip's left edge when centered at 0. Each center is left +
	/// width/2, and the next left is right + gap. With clip 400, widths 100 and gap 20, the first
	/// item spans -200 to -100 with center -150, and the second starts at -80.
	/// </summary>
	public void RefreshListPos() {

		if(_uiHeroList.Count == 0) {
			return;
		}

		_itemLocalPosXList.Clear();
		_itemLeftEdgeXList.Clear();
		_itemRightEdgeXList.Clear();



		// Gap is derived once from the first item's unselected width.
		if(_itemGapPixel == 0f) {
			_itemGapPixel = _itemIntervalPixel - _uiHeroList[0]._unselectionPixelWidth;
		}


		float currXInListLocal = -(_clipRangePixelWidth / 2f);

		for(int i = 0; i < _uiHeroList.Count; i++) {
			// Adds the shrinking gap before the item now at the deleted index, so the following
			// items slide in as it goes to 0.
			if(_itemDeleteGapTween.IsEnabled() && ((int)(_itemDeleteGapTween._customData) == i)) {
				currXInListLocal += _itemDeleteGapTween.GetValue();
			}

			HtHorScrollListItem item = _uiHeroList[i];
			float itemPixelWidth = item.GetPixelWidth();
			float itemLocalX = currXInListLocal + itemPixelWidth / 2;
			item.SetLocalPosX(itemLocalX);








			_itemLocalPosXList.Add(itemLocalX);
			_itemLeftEdgeXList.Add(currXInListLocal);
			_itemRightEdgeXList.Add(currXInListLocal + itemPixelWidth);

			currXInListLocal += itemPixelWidth + _itemGapPixel;
		}

		// A gap at the end, after the last item was deleted, caps the clip center at the content
		// end plus the remaining gap.
		if(_itemDeleteGapTween.IsEnabled() && ((int)(_itemDeleteGapTween._customData) == _uiHeroList.Count)) {
			if(GetTotalWidth() > _clipRangePixelWidth) {
				float value = _itemRightEdgeXList[_itemRightEdgeXList.Count - 1] - _clipRangePixelWidth / 2f;
				value += _itemDeleteGapTween.GetValue();

				if(_panel.clipRange.x > value) {
					SetClipRangeX(value);
				}
			}
		}

		// Clamps the current clip again against the new extents.
		SetClipRangeX(_panel.clipRange.x);
		// Cleared only after a final reflow at the tween's end value.
		if(_itemDeleteGapTween.IsEnabled() && _itemDeleteGapTween.IsEnd()) {
			_itemDeleteGapTween.Clear();
		}


		// Computed once, from the first item's width and the gap.
		if(_perfectShowItemCnt == 0 && _uiHeroList.Count > 0) {

			var baselineItemWidth = _uiHeroList[0].GetPixelWidth();

			var tempWidth = baselineItemWidth;
			while(tempWidth <= _clipRangePixelWidth) {
				_perfectShowItemCnt++;
				tempWidth += _itemGapPixel + baselineItemWidth;
			}
		}

		SetPageButtonActivity();
	}


	/// <summary>
	/// Clamps x, writes it to the clip center and moves the panel to -x, so the clip and the panel
	/// shift together.
	/// </summary>
	private void SetClipRangeX(float newX) {

		newX = ClipRangeXMinMax(newX);

		Vector4 vec4 = _panel.clipRange;
		vec4.x = newX;
		_panel.clipRange = vec4;

		Vector3 vec3 = this._panel.transform.localPosition;
		vec3.x = -newX;
		this._panel.transform.localPosition = vec3;
	}



	/// <summary>
	/// True while the selection scale, clip tween or delete gap is animating.
	/// </summary>
	public bool IsApplyingDynamicMovement() {
		if(_isSelectionTweenScaleDoing || _panelClippingCenterXTween.IsEnabled() || _itemDeleteGapTween.IsEnabled()) {
			return true;
		}
		return false;
	}

	public void ClearSelection() {
		SetSelection(-1);
	}



	/// <summary>
	/// Ignores the current index, indices past the end and unselectable items. It unselects the old
	/// item, fires the callback, and, when items grow on selection and the content is wider than
	/// the clip, tweens the clip by half the growth plus xJump.
	/// </summary>
	public void SetSelection(int newSelectionItemIdx) {

		if(newSelectionItemIdx == _selectedItemIdx) { return; }
		if(_uiHeroList.Count <= newSelectionItemIdx) { return; }

		if(newSelectionItemIdx != -1 && _uiHeroList[newSelectionItemIdx].CanSelect == false)
		{
			return;
		}

		int apiPrevSelectedItemIdx = _selectedItemIdx;

		if(apiPrevSelectedItemIdx != -1) {
			var iPrevSelectedItemIdx = apiPrevSelectedItemIdx;
			if(iPrevSelectedItemIdx >= _uiHeroList.Count) { // recent-item 숨기기 예외처리.
				iPrevSelectedItemIdx = _uiHeroList.Count - 1;
			}
			_uiHeroList[iPrevSelectedItemIdx].SetSelection(false);
		}

		float xJump = 0f;

		if(newSelectionItemIdx != -1) {

			var newSelectedItem = _uiHeroList[newSelectionItemIdx];
			newSelectedItem.SetSelection(true);

			// Uses the unscaled center from the last layout.
			float newSelectedItemLocalX = _itemLocalPosXList[newSelectionItemIdx];
			float scaledItemPixelWidth = newSelectedItem._unselectionPixelWidth * newSelectedItem._selectionScale;

			float scaledItemLeftEdgeX = newSelectedItemLocalX - scaledItemPixelWidth / 2f;
			float scaledItemRightEdgeX = newSelectedItemLocalX + scaledItemPixelWidth / 2f;

			float clipRangeLeftEdgeX = _panel.clipRange.x - _clipRangePixelWidth / 2f;
			float clipRangeRightEdgeX = _panel.clipRange.x + _clipRangePixelWidth / 2f;

			// xJump is how far the clip must move so the scaled item fits; for example, clip x 0
			// and width 400 give edges -200 to 200, and center 170 with scaled width 120 gives
			// right edge 230, so xJump is 30.
			if(scaledItemLeftEdgeX < clipRangeLeftEdgeX) {
				xJump = scaledItemLeftEdgeX - clipRangeLeftEdgeX;
			} else if(scaledItemRightEdgeX > clipRangeRightEdgeX) {
				xJump = scaledItemRightEdgeX - clipRangeRightEdgeX;
			}
		}

		_selectedItemIdx = newSelectionItemIdx;


		// The duration comes from the first item, and the end callback fires at 1.5 times it.
		float scaleDurSec = _uiHeroList[0]._tweenScaleDurSec;
		if(scaleDurSec > 0f) {
			TimeCbMgr.Clear(this);
			TimeCbMgr.Add(new TimeCbData(OnSelectionTweenScaleEnd, null, Time.time + scaleDurSec * 1.5f, this));
			_isSelectionTweenScaleDoing = true;
		}


		// The callback gets -1 on deselect and runs before any clip tween starts.
		if(_itemSelectionCb != null) {
			_itemSelectionCb(newSelectionItemIdx);
		}

		if(GetTotalWidth() > _clipRangePixelWidth) {

			// The shift assumes every item has the same width as the first.
			HtHorScrollListItem firstScrollItem = _uiHeroList[0]; // 모든 아이템의 width가 같음을 전제로 한다.
			float scaledItemPixelWidth = firstScrollItem._unselectionPixelWidth * firstScrollItem._selectionScale;
			// Shift is half the growth: unselected 100 at scale 1.2 gives 120, so the clip moves
			// by 10.
			if(scaledItemPixelWidth > firstScrollItem._unselectionPixelWidth) {

				// None to some moves right; some to none moves left; moving to a later item moves
				// left, otherwise right.
				if(apiPrevSelectedItemIdx == -1 && newSelectionItemIdx != -1) {
					float newClipCenterX = _panel.clipRange.x + (scaledItemPixelWidth - firstScrollItem._unselectionPixelWidth) / 2;
					newClipCenterX += xJump;
					newClipCenterX = ClipRangeXMinMax(newClipCenterX);

					_panelClippingCenterXTween.Start(_panel.clipRange.x, newClipCenterX, firstScrollItem._tweenScaleDurSec, HtTween.TweenGraph.Linear);


				} else if(apiPrevSelectedItemIdx != -1 && newSelectionItemIdx == -1) {

					float newClipCenterX = _panel.clipRange.x - (scaledItemPixelWidth - firstScrollItem._unselectionPixelWidth) / 2;
					newClipCenterX += xJump;
					newClipCenterX = ClipRangeXMinMax(newClipCenterX);

					_panelClippingCenterXTween.Start(_panel.clipRange.x, newClipCenterX, firstScrollItem._tweenScaleDurSec, HtTween.TweenGraph.Linear);
				} else if(apiPrevSelectedItemIdx != -1 && newSelectionItemIdx != -1) {

					if(apiPrevSelectedItemIdx < newSelectionItemIdx) {
						float newClipCenterX = _panel.clipRange.x - (scaledItemPixelWidth - firstScrollItem._unselectionPixelWidth) / 2;
						newClipCenterX += xJump;
						newClipCenterX = ClipRangeXMinMax(newClipCenterX);

						_panelClippingCenterXTween.Start(_panel.clipRange.x, newClipCenterX, firstScrollItem._tweenScaleDurSec, HtTween.TweenGraph.Linear);
					} else {
						float newClipCenterX = _panel.clipRange.x + (scaledItemPixelWidth - firstScrollItem._unselectionPixelWidth) / 2;
						newClipCenterX += xJump;
						newClipCenterX = ClipRangeXMinMax(newClipCenterX);

						_panelClippingCenterXTween.Start(_panel.clipRange.x, newClipCenterX, firstScrollItem._tweenScaleDurSec, HtTween.TweenGraph.Linear);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clamps x between a lower bound (first left edge + half clip) and an upper bound (last right
	/// edge - half clip), held in maxX and minX respectively. For example, first left -200, clip
	/// 400 and last right 500 give 0..300, so 350 becomes 300. Content narrower than the clip
	/// raises the upper bound to the lower bound, and a delete gap at either end widens that side.
	/// </summary>
	private float ClipRangeXMinMax(float x) {

		if(_uiHeroList.Count > 0) {

			float maxX = _itemLeftEdgeXList[0] + _clipRangePixelWidth / 2f;
			if(_itemDeleteGapTween.IsEnabled() && ((int)(_itemDeleteGapTween._customData) == 0)) {
				maxX -= _itemDeleteGapTween.GetValue();
			}

			float minX = _itemRightEdgeXList[_itemRightEdgeXList.Count - 1] - _clipRangePixelWidth / 2f;
			if(_itemDeleteGapTween.IsEnabled() && ((int)(_itemDeleteGapTween._customData) == _uiHeroList.Count)) {
				minX += _itemDeleteGapTween.GetValue();
			}
			minX = Mathf.Max(maxX, minX);

			return Mathf.Min(Mathf.Max(maxX, x), minX);
		}
		return 0f;
	}



	private void OnScrollListTouchMovement() {
		SetPageButtonActivity();
	}

	/// <summary>
	/// The left button is disabled once the first item is mostly in view, and the right button once
	/// the last is; for example, clip left -200 and a first item at -200 with width 90 gives -170
	/// &gt; -200, so it is disabled.
	/// </summary>
	public void SetPageButtonActivity() {
		
		if(_leftBtnGo == null && _rightBtnGo == null) {
			return;
		}

		if(_uiHeroList.Count > 0) { 
			// 노트. (timeSeq begin<=t<=end)이 아니라 (timeSeq begin<=t<last)인 부분을 비교함. 이렇게 해야 버튼 비활성화-활성화 떨림 방지 됨
			// 이놈의 float 비교 정밀도 때문에 1/3 했다. '/2'에선 버튼 어둡게 된 이후에도 한두번 밝게 나타남.
			float clipRangeX = _panel.clipRange.x - _clipRangePixelWidth / 2f;
			if(_itemLeftEdgeXList[0] + _uiHeroList[0].GetPixelWidth() / 3f > clipRangeX) {
				_leftBtnGo.GetComponent<UIButton>().isEnabled = false;
			} else {
				_leftBtnGo.GetComponent<UIButton>().isEnabled = true;
			}

			clipRangeX = _panel.clipRange.x + _clipRangePixelWidth / 2f;
			int rightLastItemIdx = _uiHeroList.Count - 1;
			if(_itemRightEdgeXList[rightLastItemIdx] - _uiHeroList[rightLastItemIdx].GetPixelWidth() / 3f < clipRangeX) {
				// GetPixelWith() : 1/2는 최대 1 프레임 차이남. 1/3은 2프레임. 즉 이쪽: 1/2와 1/3 중 어떤 것도 문제없음. 좌측: 1/3을 사용하는 것이 안전.
				_rightBtnGo.GetComponent<UIButton>().isEnabled = false;
			} else {
				_rightBtnGo.GetComponent<UIButton>().isEnabled = true;
			}

		} else {
			// An empty list disables both buttons.
			_leftBtnGo.GetComponent<UIButton>().isEnabled = false;
			_rightBtnGo.GetComponent<UIButton>().isEnabled = false;
		}

	}

	public int GetSelectionIdx() {
		return _selectedItemIdx;
	}

	public HtHorScrollListItem GetSelectionObj() {
		// A selection must exist.
		Util.Assert(_selectedItemIdx != -1);
		return _uiHeroList[_selectedItemIdx];
	}

	public HtHorScrollListItem GetObj(int idx) {
		Util.Assert(idx != -1);
		// Past the end returns null.
		if(idx >= _uiHeroList.Count) {
			return null;
		}

		return _uiHeroList[idx];
	}


	/// <summary>
	/// Fixes the selection, starts a 0.5 s gap collapse, shifts pool links and removes the item.
	/// Its pooled object, if any, is destroyed when the pool outnumbers the items; otherwise it is
	/// rebound to the item after the rightmost bound one, or before the leftmost when none follows.
	/// </summary>
	public void DeleteItem(int itemIdx) {

		if(itemIdx == _selectedItemIdx) {
			// Cleared while the item still exists, so SetSelection can unselect it.
			ClearSelection();
		} else if(itemIdx < _selectedItemIdx) {
			_selectedItemIdx--;
		}
		_itemDeleteGapTween.Start(_uiHeroList[itemIdx].GetPixelWidth() + _itemGapPixel, 0f, 0.5f, HtTween.TweenGraph.Cos);
		_itemDeleteGapTween._customData = itemIdx;



		GameObject usedGo = null;
		int usePrefabIndex = -1;

		for (int i = 0; i < _createPrefabList.Count; i++) {
			
			if (_createPrefabList [i]._linkIndex == itemIdx) {
				usedGo = _createPrefabList [i]._objData;

				usePrefabIndex = i;

			} else if (_createPrefabList [i]._linkIndex > itemIdx) {
				// Links after the removed index move down by one to match the shortened list.
				_createPrefabList [i]._linkIndex--;

			}
		}
		_uiHeroList[itemIdx].Uninit();
		_uiHeroList.RemoveAt(itemIdx);

		RefreshListPos();






		// An item with no pooled object leaves the pool unchanged.
		if (usePrefabIndex == -1) {
			return;
		}

		// 제거할 아이템을 _createPrefabList 에서 제거


		// 전체 UI 아이템보다 프리팹리스트 아이템 수가 많아서 프리팹딜리트
		if (_uiHeroList.Count < _createPrefabList.Count) {

			UnityEngine.Object.Destroy (_createPrefabList [usePrefabIndex]._objData);
			_createPrefabList [usePrefabIndex]._objData = null;
			_createPrefabList.RemoveAt (usePrefabIndex);

		} else {

			_createPrefabList.RemoveAt (usePrefabIndex);


			// Rightmost bound index after the removal.
			int createIdx = _createPrefabList [_createPrefabList.Count - 1]._linkIndex;	

			if (createIdx + 1 < _uiHeroList.Count  ) {


				CREATE_PREFAB_DATA temp = new CREATE_PREFAB_DATA ();


				_createPrefabList.Add (temp);

				HtHorScrollListItem heroItem = _uiHeroList [createIdx + 1];
				heroItem._go = usedGo;
				heroItem._go.name = heroItem._buttonName;
				_createPrefabList [_createPrefabList.Count - 1]._objData = usedGo;
				_createPrefabList [_createPrefabList.Count - 1]._linkIndex = createIdx + 1;
				heroItem.SetLocalPosX (heroItem._positionX);
				heroItem.ChangeProcess ();

				if(_activeScrollAttribute != null) {
					_activeScrollAttribute (heroItem);
				}
			
			} else {
				// With no item after the right end, the object goes before the leftmost bound
				// item.
				createIdx = _createPrefabList [0]._linkIndex;

				CREATE_PREFAB_DATA temp = new CREATE_PREFAB_DATA ();
				_createPrefabList.Insert (0 , temp);

				HtHorScrollListItem heroItem = _uiHeroList [createIdx -1];
				heroItem._go = usedGo;
				heroItem._go.name = heroItem._buttonName;
				_createPrefabList [0]._objData = usedGo;
				_createPrefabList [0]._linkIndex = createIdx -1;
				heroItem.SetLocalPosX (heroItem._positionX);
				heroItem.ChangeProcess ();

				if(_activeScrollAttribute != null) {
					_activeScrollAttribute (heroItem);
				}
			}


		}


	}
		
	// 선택된 아이템을 스크롤의 오른쪽 끝에 위치시킴.
	public Vector3 SetScrollPosToSelectItem() {
		// Jumps at once, with no tween. It returns the panel position with x at minus the new
		// center, and with no selection it returns zero without moving.
		if(_selectedItemIdx == -1) {
			return Vector3.zero;
		}

		// Center placed so the clip's right edge meets the item's right edge.
		float newClipCenterX = _itemRightEdgeXList[_selectedItemIdx] - _clipRangePixelWidth / 2f;
		newClipCenterX = ClipRangeXMinMax(newClipCenterX);
		SetClipRangeX(newClipCenterX);

		var position = _panel.transform.localPosition;
		position.x = -newClipCenterX;
		Update();
		return position;
	}

	/// <summary>
	/// Same jump for an explicit index; the min and max update indices passed in overwrite the
	/// values set during Update's rebinding.
	/// </summary>
	public Vector3 SetScrollPosToSelectItem(int index, int maxIndex, int minIndex) {

		float newClipCenterX = _itemRightEdgeXList[index] - _clipRangePixelWidth / 2f;
		newClipCenterX = ClipRangeXMinMax(newClipCenterX);
		SetClipRangeX(newClipCenterX);

		var position = _panel.transform.localPosition;
		position.x = -newClipCenterX;
		Update();

		this._maxUpdateIndex = maxIndex;
		this._minUpdateIndex = minIndex;

		return position;
	}

	// 선택된 아이템을 스크롤의 오른쪽 끝에 위치시키는 애니메이션.
	public void GotoSelectItem() {
		if(_selectedItemIdx == -1) {
			return;
		}

		// Used only while enough items follow the selection to fill the clip; otherwise it scrolls
		// to the tail.
		if(_selectedItemIdx < _uiHeroList.Count - _perfectShowItemCnt) {

			float newClipCenterX = _itemRightEdgeXList[_selectedItemIdx] - _clipRangePixelWidth / 2f;
			newClipCenterX = ClipRangeXMinMax(newClipCenterX);

			// 0.5 s per ten indices: indices 0-9 take 0.5 s and 10-19 take 1.0 s.
			var dur = ((_selectedItemIdx/10)+1) *0.5f;

			_panelClippingCenterXTween.Start(_panel.clipRange.x, newClipCenterX, dur, HtTween.TweenGraph.Cos);



			// Adds a SpringPanel that targets the same position, alongside the tween.
			SpringPanel _springPanel = this._panel.gameObject.AddComponent<SpringPanel>();
			_springPanel.target = new Vector3(
				-newClipCenterX,
				this._panel.transform.localPosition.y, 
				this._panel.transform.localPosition.z
			);





		} else {
			GotoTailItem();
		}

	}

	// 마지막 아이템의 오른쪽 edge가 _clipRect의 오른쪽 edge와 일치 시킴.
	public void GotoTailItem() {
		if( _uiHeroList.Count == 0){
			return;
		}
		// Does nothing when the content fits in the clip.
		if(GetTotalWidth() > _clipRangePixelWidth) {

			var lastItemIdx = _uiHeroList.Count - 1;
			float newClipCenterX = _itemRightEdgeXList[lastItemIdx] - _clipRangePixelWidth / 2f;
			newClipCenterX = ClipRangeXMinMax(newClipCenterX);

			// With no selection, -1/10 is 0 in integer division, so the duration is 0.5 s.
			var dur = ((_selectedItemIdx/10)+1) *0.5f;

			_panelClippingCenterXTween.Start(_panel.clipRange.x, newClipCenterX, dur, HtTween.TweenGraph.Cos);




			SpringPanel _springPanel = this._panel.gameObject.AddComponent<SpringPanel>();
			_springPanel.target = new Vector3(
				-newClipCenterX,
				this._panel.transform.localPosition.y, 
				this._panel.transform.localPosition.z
			);






		}
	}

	private float GetTotalWidth() {
		// Span from the first left edge to the last right edge, gaps included, taken from the last
		// RefreshListPos.
		if(_uiHeroList.Count > 0) {
			var lastItemIdx = _uiHeroList.Count - 1;
			float totalWidth = _itemRightEdgeXList[lastItemIdx] - _itemLeftEdgeXList[0];
			return totalWidth;
		}
		return 0f;
	}

	/// <summary>
	/// Previous frame's clip x, used to detect drags.
	/// </summary>
	private float _prevClipRangeX;
	/// <summary>
	/// -1 disables selection scaling in InsertItem.
	/// </summary>
	private float _mainSpriteSelectionScalePixelWidth = -1f;
	private float _selectionScaleDurSec = -1f;

	public void OnClick(GameObject uiObj) {
		// Ignored after Uninit or while the panel is inactive.
		if(_panel == null || _panel.gameObject.activeInHierarchy == false) {
			return;
		}

		// Item clicks are ignored while the selection scale animates.
		if(uiObj.name.StartsWith(_itemGoNamePrefix) && !_isSelectionTweenScaleDoing) { // -item button click

			int clickedItemId = System.Convert.ToInt32(uiObj.name.Substring(_itemGoNamePrefix.Length));
			int clickedItemIdx = -1;
			for(int i = 0; i < _uiHeroList.Count; i++) {
				if(_uiHeroList[i]._id == clickedItemId.ToString()) {
					clickedItemIdx = i;
					break;
				}
			}
			Util.Assert(clickedItemIdx != -1);

			// Clicking the selected item again clears it only when _reselectToDeselect is set.
			if(clickedItemIdx != _selectedItemIdx) {
				SetSelection(clickedItemIdx);
			} else {
				//select toggle
				if(_reselectToDeselect) {
					SetSelection(-1);
				}
			}

		} else if(_leftBtnGo != null && uiObj.name == _leftBtnGo.name && _uiHeroList.Count > 0 && GetTotalWidth() > _clipRangePixelWidth && IsApplyingDynamicMovement() == false) {

			// Clears the selection, finds the first item whose left edge is inside the clip, and
			// puts the item _perfectShowItemCnt before it at the clip's left edge; for example,
			// index 7 with 3 per page brings index 4 to the left edge.
			ClearSelection();

			var firstValidLeftItemIdx = -1;
			var rangeLeftEdgeX = _panel.clipRange.x - _clipRangePixelWidth / 2f;
			// The scan runs from the right and stops at the first item whose left edge lies left
			// of the clip.
			for(int i = _itemLeftEdgeXList.Count - 1; i >= 0; i--) {
				if(_itemLeftEdgeXList[i] >= rangeLeftEdgeX) {
					firstValidLeftItemIdx = i;
				} else {
					break;
				}
			}
			Util.Assert(firstValidLeftItemIdx != -1);

			var clipHeadItemIdx = Mathf.Max(firstValidLeftItemIdx - _perfectShowItemCnt, 0);

			float newClipCenterX = _itemLeftEdgeXList[clipHeadItemIdx] + _clipRangePixelWidth / 2f;
			newClipCenterX = ClipRangeXMinMax(newClipCenterX);
			_panelClippingCenterXTween.Start(_panel.clipRange.x, newClipCenterX, 0.1f, HtTween.TweenGraph.Cos);


		} else if(_rightBtnGo != null && uiObj.name == _rightBtnGo.name && _uiHeroList.Count > 0 && GetTotalWidth() > _clipRangePixelWidth && IsApplyingDynamicMovement() == false) {

			// Finds the last item fully inside the clip's right edge and brings the item
			// _perfectShowItemCnt after it to the right edge, capped at the last item; the
			// selection is kept.
			var lastValidRightItemIdx = -1;
			var rangeRightEdgeX = _panel.clipRange.x + _clipRangePixelWidth / 2f;
			for(int i = 0; i < _itemRightEdgeXList.Count; i++) {
				if(_itemRightEdgeXList[i] <= rangeRightEdgeX) {
					lastValidRightItemIdx = i;
				} else {
					break;
				}
			}
			Util.Assert(lastValidRightItemIdx != -1);

			var clipTailItemIdx = Mathf.Min(lastValidRightItemIdx + _perfectShowItemCnt, _itemRightEdgeXList.Count - 1);

			float newClipCenterX = _itemRightEdgeXList[clipTailItemIdx] - _clipRangePixelWidth / 2f;
			newClipCenterX = ClipRangeXMinMax(newClipCenterX);
			_panelClippingCenterXTween.Start(_panel.clipRange.x, newClipCenterX, 0.1f, HtTween.TweenGraph.Cos);

		}
	}
}
