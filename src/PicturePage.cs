/*
 * Shows the player's hero pictures as a horizontal scrolling list and drives selling, info display
 * and grade-up from it. Init builds the UI from the prefab, and Activate reruns it when the page
 * is not initialized. Activate collects distinct hero codes, creates the scroll list and sorts it;
 * Deactivate tears the list down and calls Uninit, which destroys the page object. OnSortChange
 * and Sort reorder the codes with ListSort and rebuild the list through UpdatePicList, which mixes
 * hero items with grade picture items. Selections made in SelectCallBack are stored in _select,
 * which the menu buttons in OnClick read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PicturePage : BasePage
{
	GameObject _pageGo;
	GameObject _menuGo;
	UIImageButton _menuCallUpgradeButton;
	UILabel _menuCallUpgreageLabel;
	BoxCollider _menuCallUpgradeBoxCollider;
	GameObject _menuPicInfoGo;
	GameObject _menuSellGo;
	GameObject _scrollViewGo;
	GameObject _gridGo;
	UIScrollView _scrollView;
	
	/// <summary>
	/// Recreated on every Activate and set to null by Deactivate and the grade-up paths, so Update
	/// and teardown check it for null.
	/// </summary>
	HtHorScrollList _picScroll;
	/// <summary>
	/// Currently selected scroll item; the menu handlers read its _id without a null check.
	/// </summary>
	HtHorScrollListItem _select;
	HeroNaviFilterList _sortPopupList;
	PopupHeroCall _popupCall;
	/// <summary>
	/// Both are set in Init and passed to the scroll list as item spacing and item width.
	/// </summary>
	float _itemIntervalPixel = 0;
	float _mainSpritePixelWidth = 0;
	
	/// <summary>
	/// Distinct hero codes, one per hero item; InsertHero refills it during UpdatePicList so that
	/// Sort can reorder it.
	/// </summary>
	List<int> _picCodeList = new List<int>();
	/// <summary>
	/// Maps a hero item's picture id to its hero code, which ActiveScrollAttribute needs to draw
	/// the item.
	/// </summary>
	Dictionary<int,int> _addDrawDic = new Dictionary<int,int>();
	/// <summary>
	/// Keys are the grade strings used as ids of grade picture items; only the keys are read, to
	/// tell those items apart from hero items.
	/// </summary>
	Dictionary<string,int> _gradePicScrollDic = new Dictionary<string, int>();
	
	public enum SortOption{
		Grade,
		Name,
		CanCall
	}
	public override string GetPageName()
	{
		return "PicturePage";
	}
	#region 圈 炬 溘
	public override void Init()
	{
		base.Init ();
		_pageGo = Util.AddUiPage(14, "UiPage/UI_Picture",true,true,true,true);
		_pageGo.SetActive(false);
		_menuGo = _pageGo.transform.FindChild("Anchor/PictureMenu").gameObject;
		_menuGo.SetActive(false);
		GameObject menuCallUpgradeObj = _menuGo.transform.FindChild("Bn_Call_Disable").gameObject;
		_menuCallUpgradeButton = menuCallUpgradeObj.GetComponent<UIImageButton>();
		_menuCallUpgradeButton.disabledSprite = "textSlot_002";
		_menuCallUpgradeBoxCollider = menuCallUpgradeObj.GetComponent<BoxCollider>();
		_menuCallUpgreageLabel = menuCallUpgradeObj.transform.FindChild("Label").GetComponent<UILabel>();
		_menuPicInfoGo = _menuGo.transform.Find("Bn_PicInfo").gameObject;
		_menuSellGo = _menuGo.transform.Find("Bn_Sell").gameObject;
		_scrollViewGo = _pageGo.transform.FindChild("Anchor/Scroll_View").gameObject;
		_scrollView = _scrollViewGo.GetComponent<UIScrollView>();
		// The Sample collider width gives the spacing between items, and its Sprite_Bg width gives
		// the item width.
		Vector2 size = _scrollViewGo.transform.FindChild("scroll_view_item_parent/Sample").GetComponent<BoxCollider>().size;
		_gridGo = _scrollViewGo.transform.FindChild("scroll_view_item_parent/UIGrid").gameObject;
		_itemIntervalPixel = size.x;
		_mainSpritePixelWidth = _scrollViewGo.transform.FindChild("scroll_view_item_parent/Sample/Sprite_Bg").GetComponent<UISprite>().width;
		
		_popupCall = new PopupHeroCall();
		_popupCall.Init(_pageGo.transform.FindChild("Anchor/Popup_HeroCall").gameObject,this);
		
		_sortPopupList= new HeroNaviFilterList();
		_sortPopupList.Init(_pageGo.transform.FindChild("Anchor/PopupList/Dropdown"));
		_sortPopupList.RegisterFilterChangeHandler(this, OnSortChange);
	}
	
	/// <summary>
	/// Callback the scroll list uses to fill an item's UI. An item whose id matches a grade picture
	/// id gets the grade picture UI; every other item needs an entry in _addDrawDic, since the
	/// indexer throws otherwise. A selected item is scaled back up to 1.2 to match the highlight
	/// applied by SelectCallBack.
	/// </summary>
	void ActiveScrollAttribute(HtHorScrollListItem item)
	{
		if(item._go == null)
			return;
		item._go.SetActive(true);
		int itemId = System.Convert.ToInt32(item._id);
		bool isGradePic = false;
		foreach(KeyValuePair<PictureData.HeroPic, int> gradePic in GameData._pictureData._gradePicList)
		{
			if(gradePic.Key.id == item._id)
			{
				UiUtil.SetGradePictureUI(item._go, itemId);
				isGradePic = true;
				break;
			}
		}
		if(!isGradePic)
		{
			int code = _addDrawDic[itemId];
			UiUtil.SetPictureUI(item._go, code);
		
			bool isNew = GameData._pictureData.IsNew(code);
			item._go.transform.FindChild("Sprite_New").gameObject.SetActive(isNew);
		}
		if(item.GetSelect())
			if(item._go != null)
			item.PlayTweenScaleToObject(Vector3.one * 1.2f, 0.2f);
	}

	public override void Uninit()
	{
		// Returns early when the page was never initialized, so the teardown below only runs on a
		// built page.
		if(!_isInit)
			return;
		base.Uninit ();
		_sortPopupList.Uninit();
		_sortPopupList = null;
		_scrollView = null;
		_picCodeList.Clear();
		_gradePicScrollDic.Clear();
		_addDrawDic.Clear();
		// Deactivate already disposes of the scroll list and nulls it, so this check matters when
		// Uninit runs on its own.
		if( _picScroll!=null )
			_picScroll.Uninit();
		_picScroll = null;
		_popupCall.Uninit();
		_popupCall = null;
		_scrollViewGo = null;
		_gridGo = null;
		// Destroying the page object also destroys the child objects that the cached fields
		// pointed to.
		UnityEngine.Object.Destroy(_pageGo);
		_pageGo = null;
	}

	public override void Activate()
	{
		if(!_isInit)
			Init();
		base.Activate();
		//hero list init.
		ViewMenu(false, false);
		// Only distinct codes are kept, so three pictures of the same hero give one entry.
		_picCodeList.Clear();
		for(int i = 0; i < GameData._pictureData._heroPicList.Count; i ++)
		{
			int code = Convert.ToInt32(GameData._pictureData._heroPicList[i].code);
			if(!_picCodeList.Contains(code))
			{
				_picCodeList.Add(code);
			}
		}
		// A new scroll list is created on each activation, with SelectCallBack as the selection
		// hook and ActiveScrollAttribute drawing each item.
		_picScroll = new HtHorScrollList();
		_picScroll.Init(_scrollViewGo, null, null, SelectCallBack, _itemIntervalPixel, _mainSpritePixelWidth, -1, 0.2f, 6);
		_picScroll._activeScrollAttribute = ActiveScrollAttribute;
		_picScroll._reselectToDeselect = false;
		// The dropdown starts on sort id "0", and OnSortChange("0") runs the matching grade sort,
		// which fills the list.
		_sortPopupList.Activate(HeroNaviPage.GetSortDataList(), "0");
		OnSortChange("0");
		_pageGo.SetActive(true);
		UICenterOnChild ch = _gridGo.GetComponent<UICenterOnChild>();
		ch.enabled = true;
		// With more than four codes, the panel is moved right by 187 while its clip range moves
		// left by the same amount, so the clip area stays in place while the content shifts.
		// SpringPanel is disabled so that it does not animate the panel afterward.
		if(_picCodeList.Count > 4){
			float diff = 187;
			Vector4 cr = _scrollView.panel.clipRange;
			cr.x = -diff;
			_scrollView.panel.clipRange = cr;
			_scrollView.transform.localPosition = new Vector3(diff,0,0);
			SpringPanel spingPanel = _scrollViewGo.GetComponent<SpringPanel>();
			if(spingPanel != null){
				spingPanel.enabled = false;
			}
		}
		// The grade-up button stays visible but is disabled, has its collider turned off and its
		// label greyed until TutorialGlobalData._activeGradePage is set.
		if(!TutorialGlobalData._activeGradePage)
		{
			_menuCallUpgradeButton.isEnabled = false;
			_menuCallUpgradeBoxCollider.enabled = false;
			_menuCallUpgreageLabel.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		}
		else
		{
			_menuCallUpgradeButton.isEnabled = true;
			_menuCallUpgradeBoxCollider.enabled = true;
			_menuCallUpgreageLabel.color = Color.white;
		}
		CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_그림);
	}
	public override void Deactivate()
	{
		base.Deactivate();
		_popupCall.Deactive();
		_sortPopupList.Deactivate();
		_select = null;
		// Called with false when leaving the page; IsNew drives both the Sprite_New badge and the
		// first sort key.
		GameData._pictureData.SetNew(false);
		_pageGo.SetActive(false);
		CommonUi._topUiOfCampPage.Deactive();
		CommonUi._basicMsgBox.Deactivate();
		CommonUi.TooltipClear();
		_gradePicScrollDic.Clear();
		_addDrawDic.Clear();
		if( _picScroll!=null )
		{
			_picScroll.Uninit();
			_picScroll = null;
		}
		if(_popupCall.IsActive())
			_popupCall.Deactive();
		
		Uninit();
	}

	/// <summary>
	/// The scroll list is updated only while it exists; it is null after Deactivate or a grade-up
	/// jump.
	/// </summary>
	public override void Update()
	{
		base.Update ();
		if(_picScroll != null)
			_picScroll.Update();
	}
	/// <summary>
	/// True when the two values differ by less than 5: 100 and 104 give true, while 100 and 105
	/// give false.
	/// </summary>
	bool CheckPosition(float x, float x2){
		if(Mathf.Abs(x - x2) < 5){
			return true;
		}
		return false;
	}
	#endregion
	
	#region 檬云
	/// <summary>
	/// A sell result is handled here and returns true without reaching the popup; every other event
	/// goes to the hero-call popup, whose answer becomes the result.
	/// </summary>
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		bool result = false;
		switch(gameEvent){
		case Pj1.GameEvent.HeropicSellOutput:
			{
				CompleteHandler();
				return true;
			}
		}
		result |= _popupCall.OnGameEvent(gameEvent, eventData);
		
		return result;
	}

	/// <summary>
	/// Buttons are matched by object name. Every click is also forwarded to the popup and the sort
	/// dropdown, even after a case below has handled it.
	/// </summary>
	public override void OnClick(GameObject uiObj)
	{
		if(!IsActive())
			return;
		switch(uiObj.name)
		{
		case "Bn_Call":
			_popupCall.Active(System.Convert.ToInt32(_select._id));
			break;
		case "Bn_Close":
			if(!_popupCall.IsActive())
				Close();
			break;
		case "Bn_Sell":
			HeropicSell();
			break;
			
		case "Bn_PicInfo":
			PictureInfo();
			break;

		// This button leads to grade-up; ViewMenu shows it instead of Bn_Call when the picture
		// cannot be called.
		case "Bn_Call_Disable":
			GoToGradeUp();
			break;
		}
		_popupCall.OnClick(uiObj);
		_sortPopupList.OnClick(uiObj);
	}

	public override void Close()
	{
		base.Close ();
		SetNextPage("CampMainPage");
	}
	/// <summary>
	/// Info and sell are shown again first because ViewGradePicMenu hides them; while the menu is
	/// visible, exactly one of Bn_Call and Bn_Call_Disable is active, chosen by canCall.
	/// </summary>
	void ViewMenu( bool isView, bool canCall ){
		_menuPicInfoGo.SetActive(true);
		_menuSellGo.SetActive(true);
		_menuGo.SetActive( isView );
		if( isView ){
			_menuGo.transform.Find("Bn_Call").gameObject.SetActive(canCall);
			_menuGo.transform.Find("Bn_Call_Disable").gameObject.SetActive(!canCall);
		}
	}
	/// <summary>
	/// For grade picture items, the menu offers only Bn_Call_Disable, which leads to GoToGradeUp.
	/// </summary>
	void ViewGradePicMenu()
	{
		_menuPicInfoGo.SetActive(false);
		_menuSellGo.SetActive(false);
		_menuGo.SetActive( true );
		_menuGo.transform.Find("Bn_Call").gameObject.SetActive(false);
		_menuGo.transform.Find("Bn_Call_Disable").gameObject.SetActive(true);
	}
	/// <summary>
	/// Applies a finished sale to the list. prevCount is read before anything is removed, so a
	/// prevCount of 1 means the sold picture was the last copy and its item is deleted; otherwise
	/// the item stays and is rebound to another picture of the same hero.
	/// </summary>
	public void CompleteHandler(){
		if(_select == null)
			return;
		PictureData.HeroPic pic = GameData._pictureData.GetHeroPic( System.Convert.ToInt32(_select._id) );
		int code = System.Convert.ToInt32( pic.code );
		int prevCount = GameData._pictureData.GetCount( System.Convert.ToInt32(pic.code), false );
		// PictureData data delete
		if( prevCount-1==0 ){
			RemoveSelectionHero();
		}else{
			// PictureData data edit
			GameData._pictureData.Remove( _select._id );
			_addDrawDic.Remove(System.Convert.ToInt32(_select._id));
			
			// The item takes the id of a remaining picture with the same code, and _addDrawDic is
			// rekeyed to match; the old key was removed first because the two ids differ.
			_select._id = GameData._pictureData.GetPicIdInPicList( pic.code );
			_addDrawDic.Add(System.Convert.ToInt32(_select._id), System.Convert.ToInt32(pic.code));
			if(_select._go != null)
			{
				// Renaming the object to the prefix plus the new id keeps it in line with
				// _buttonName. For example, three copies before the sale show x2 afterward.
				_select._buttonName = string.Format("{0}{1}", _picScroll.GetGoNamePrefix(), _select._id);
				_select._go.name = _select._buttonName;
				
				// UI activate.
				_select._go.transform.Find("Count/Label_Count").GetComponent<UILabel>().text = string.Format("x{0}", (prevCount-1) );
				_select._go.transform.Find("Sprite_Select").gameObject.SetActive( false );
				_select.PlayTweenScaleToObject(Vector3.one, 0.2f);
			}
			ViewMenu(false, false);
			ViewTotalCount();
		}
		// Selection is cleared in both branches, so the next tap starts a fresh selection.
		_select = null;
		_picScroll.ClearSelection();
	}
	/// <summary>
	/// Rebuilds the scroll list from scratch. Without picCodeArr it walks _heroPicList and keeps
	/// the first picture of each code; with picCodeArr it adds one picture per given code, in array
	/// order.
	/// </summary>
	public void UpdatePicList(int[] picCodeArr = null, SortOption op = SortOption.Grade)
	{
		_gradePicScrollDic.Clear();
		_addDrawDic.Clear();
		_picScroll.ClearItem();
		_picCodeList = new List<int>();
		// In name or callable order, or when there are no hero pictures, every grade picture with
		// a positive count goes ahead of all hero items.
		if(op != SortOption.Grade || GameData._pictureData._heroPicList.Count == 0)
		{
			foreach(KeyValuePair<PictureData.HeroPic, int> item in GameData._pictureData._gradePicList)
			{
				if(item.Value > 0)
				{
					InsertGradePic(System.Convert.ToInt32(item.Key.id));
				}
			}
		}
		if( picCodeArr == null ){
			int lastGrade = -1;
			// A copy of the grade pictures; each inserted one is removed from it, so it appears
			// only once.
			Dictionary<PictureData.HeroPic, int> gradeDic = new Dictionary<PictureData.HeroPic, int>();
			foreach(KeyValuePair<PictureData.HeroPic, int> item in GameData._pictureData._gradePicList)
			{
				gradeDic.Add(item.Key, item.Value);
			}
			for(int i = 0; i < GameData._pictureData._heroPicList.Count; i ++){
				int code = System.Convert.ToInt32(GameData._pictureData._heroPicList[i].code);
				if( !_picCodeList.Contains(code) ){
					if(op == SortOption.Grade)
					{
						int curGrade = Util.GetHeroGrade(code);
						// When the grade changes, every remaining grade picture whose grade is at
						// least the current one is inserted ahead of the hero, so the grouping
						// relies on heroes arriving in descending grade.
						if(lastGrade == -1 || curGrade != lastGrade)
						{
							lastGrade = curGrade;
							var etr = gradeDic.GetEnumerator();
							
							List<PictureData.HeroPic> tempList = new List<PictureData.HeroPic>();
							while(etr.MoveNext())
							{
								int tempGrade = System.Convert.ToInt32(etr.Current.Key.id);
								if(etr.Current.Value > 0 && tempGrade >= lastGrade)
								{
									tempList.Add(etr.Current.Key);
									InsertGradePic(tempGrade);
								}
							}
							// Removal happens after the enumeration because changing a Dictionary
							// while enumerating it throws.
							for(int t = 0; t < tempList.Count; t ++)
							{
								gradeDic.Remove(tempList[t]);
							}
							tempList.Clear();
						}
					}
					InsertHero(GameData._pictureData._heroPicList[i]);
				}
			}
			gradeDic.Clear();
		}else{
			int lastGrade = -1;
			
			Dictionary<PictureData.HeroPic, int> gradeDic = new Dictionary<PictureData.HeroPic, int>();
			foreach(KeyValuePair<PictureData.HeroPic, int> item in GameData._pictureData._gradePicList)
			{
				gradeDic.Add(item.Key, item.Value);
			}
			for(int i = 0; i < picCodeArr.Length; i ++){
				PictureData.HeroPic pic = GameData._pictureData.GetHeroPicFromCode( picCodeArr[i] );
				int code = System.Convert.ToInt32(GameData._pictureData._heroPicList[i].code);

				if(op == SortOption.Grade)
				{
					int curGrade = Util.GetHeroGrade(picCodeArr[i]);
					// Example: hero grades 5, 5 and 3 with grade pictures 6 and 4 give the order
					// 6, hero, hero, 4, hero; within a batch, grade pictures follow the
					// dictionary's enumeration order.
					if(lastGrade == -1 || curGrade != lastGrade)
					{
						lastGrade = curGrade;
						var etr1 = gradeDic.GetEnumerator();
						
						List<PictureData.HeroPic> tempList = new List<PictureData.HeroPic>();
						while(etr1.MoveNext())
						{
							int tempGrade = System.Convert.ToInt32(etr1.Current.Key.id);
							if(etr1.Current.Value > 0 && tempGrade >= lastGrade)
							{
								tempList.Add(etr1.Current.Key);
								InsertGradePic(tempGrade);
							}
						}
						for(int t = 0; t < tempList.Count; t ++)
						{
							gradeDic.Remove(tempList[t]);
						}
						tempList.Clear();
					}
				}
				InsertHero(pic);
			}
			// Grade pictures lower than every hero grade are still in gradeDic and go at the end.
			// The ContainsKey check skips those already inserted by the first block, which happens
			// when there are no hero pictures, because _gradePicScrollDic.Add would throw on a
			// duplicate key.
			if(op == SortOption.Grade)
			{
				foreach(KeyValuePair<PictureData.HeroPic, int> rest in gradeDic)
				{
					int restGrade = System.Convert.ToInt32(rest.Key.id);
					if(rest.Value > 0 && !_gradePicScrollDic.ContainsKey(restGrade.ToString()))
						InsertGradePic(restGrade);
				}
			}
			gradeDic.Clear();
		} 
		if(picCodeArr != null)
			_picScroll.TweenCancle();
		ViewTotalCount();
	}
	/// <summary>
	/// The count covers all hero pictures, copies included, not scroll items; the notice shows only
	/// when there are neither hero pictures nor grade pictures.
	/// </summary>
	void ViewTotalCount()
	{
		string strTotalCount = string.Format(TableData.GetStr("db_text_ui", "text_count_cards", "text"), GameData._pictureData._heroPicList.Count);
		_pageGo.transform.Find("Anchor/Count/Label_Value").GetComponent<UILabel>().text = strTotalCount;
		if(GameData._pictureData._heroPicList.Count == 0 && GameData._pictureData._gradePicList.Count == 0)
		{
			_pageGo.transform.Find("Anchor/Notice").gameObject.SetActive(true);
		}
		else
		{
			_pageGo.transform.Find("Anchor/Notice").gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Each hero item is a copy of the Sample object placed under UIGrid, with the picture id as
	/// its item id; the ContainsKey guard keeps a repeated id from throwing in Dictionary.Add.
	/// </summary>
	void InsertHero( PictureData.HeroPic pic ){
		int itemId = System.Convert.ToInt32(pic.id);
		int code = System.Convert.ToInt32(pic.code);
		if(!_addDrawDic.ContainsKey(itemId))
		{
			_addDrawDic.Add(itemId, code);
		}

		HtHorScrollListItem item = 
			_picScroll.InsertItem(pic.id, _scrollViewGo.transform.FindChild("scroll_view_item_parent/Sample").gameObject, "Sprite_Bg", null, false, 0f, true, _scrollViewGo.transform.FindChild("scroll_view_item_parent/UIGrid") );
		_picCodeList.Add(System.Convert.ToInt32(pic.code));
	}

	/// <summary>
	/// Grade items use the grade number as a string id, the same key stored in _gradePicScrollDic,
	/// so inserting the same grade twice throws there.
	/// </summary>
	void InsertGradePic( int grade ){
		HtHorScrollListItem item = 
			_picScroll.InsertItem(grade.ToString(), _scrollViewGo.transform.FindChild("scroll_view_item_parent/Sample").gameObject, "Sprite_Bg", null, false, 0f, true, _scrollViewGo.transform.FindChild("scroll_view_item_parent/UIGrid") );
		_gradePicScrollDic.Add(grade.ToString(), 0);
	}
	/// <summary>
	/// Deletes the item at the scroll list's current selection index, then drops its picture from
	/// the data and its code and _addDrawDic entry from the page.
	/// </summary>
	void RemoveSelectionHero()
	{
		int selectId = _picScroll.GetSelectionIdx();
		int itemId = System.Convert.ToInt32(_select._id);
		int code = System.Convert.ToInt32(GameData._pictureData.GetHeroPic(itemId).code);
		GameData._pictureData.Remove( _select._id );
		_picCodeList.Remove(code);
		_picScroll.DeleteItem( selectId );
		_addDrawDic.Remove(itemId);

		_select = null;
		ViewMenu(false, false);
		ViewTotalCount();
	}
	
	/// <summary>
	/// Maps the dropdown ids "0", "1" and "2" to grade, name and callable order; any other id only
	/// hides the menu and cancels tweens.
	/// </summary>
	void OnSortChange(string sortId){
		_picScroll.TweenCancle();
		ViewMenu(false, false);
		if(sortId == ("0"))
		{
			Sort(SortOption.Grade);
		}
		else if(sortId == ("1"))
		{
			Sort(SortOption.Name);
		}
		else if(sortId == ("2"))
		{
			Sort(SortOption.CanCall);
		}
	}
	/// <summary>
	/// UpdatePicList replaces _picCodeList with a new list and refills it while running, so it
	/// reads the sorted codes from this array copy.
	/// </summary>
	void Sort( SortOption op ){
		_picCodeList.Sort( new ListSort(op) );
		int[] arr = new int[_picCodeList.Count];
		_picCodeList.CopyTo(arr);
		UpdatePicList(arr, op);
		_select = null;
	}
	#endregion
	#region 郴何 疙芭惨 沥焊
	/// <summary>
	/// Comparer over hero codes. In every mode, pictures marked new come first, because CompareTo
	/// is negated and true sorts above false. Grade mode orders by higher grade, then name; Name
	/// mode by name, then higher grade; CanCall mode puts callable first, then higher grade, then
	/// name. Example: two codes that are not new, with grades 5 and 3, compare as -1, so grade 5
	/// comes first.
	/// </summary>
	private class ListSort : IComparer<int>
	{
		SortOption option;
		public ListSort(SortOption _option)
		{
			option = _option;
		}
		int System.Collections.Generic.IComparer<int>.Compare(int code1, int code2)
		{
			bool new1 = GameData._pictureData.IsNew(code1);
			bool new2 = GameData._pictureData.IsNew(code2);

			bool call1 = GameData._pictureData.CanCall(code1);
			bool call2 = GameData._pictureData.CanCall(code2);

			int grade1 = Util.GetHeroGrade( code1 );
			int grade2 = Util.GetHeroGrade( code2 );
			string name1 = TableData.GetStr("db_hero", code1.ToString(), "name");
			string name2 = TableData.GetStr("db_hero", code2.ToString(), "name");
			int flag = 0;

			flag = (-new1.CompareTo(new2));
			if(flag == 0)
			{
				if(option == SortOption.CanCall)
				{
					flag = (-call1.CompareTo(call2));
					if(flag == 0)
					{
						flag = (-grade1.CompareTo(grade2));
						if(flag == 0)
						{
							flag = name1.CompareTo(name2);
						}
					}
				}
				else if(option == SortOption.Name)
				{
					flag = name1.CompareTo(name2);
					if(flag == 0)
					{
						flag = (-grade1.CompareTo(grade2));
					}
				}
				else if(option == SortOption.Grade)
				{
					flag = (-grade1.CompareTo(grade2));
					if(flag == 0)
					{
						flag = name1.CompareTo(name2);
					}
				}
			}
			return flag;
		}
	}
	
	/// <summary>
	/// Does nothing when nothing is selected or the same item is picked again. Otherwise the old
	/// item shrinks back to scale 1 and the new one grows to 1.2, and the menu type depends on
	/// whether the id is a grade picture key.
	/// </summary>
	void SelectCallBack(int index)
	{
		if(_picScroll.GetSelectionIdx() == -1) return;
		if(_select != null && _select == _picScroll.GetSelectionObj())
			return;
		if(_select != null && _select != _picScroll.GetSelectionObj() && _select._go != null)
		{
			_select.PlayTweenScaleToObject(Vector3.one, 0.2f);
		}
		_select = _picScroll.GetSelectionObj();
		if(_select._go != null)
		{
			_select.PlayTweenScaleToObject(Vector3.one * 1.2f, 0.2f);
		}
		if(_gradePicScrollDic.ContainsKey(_select._id))
		{
			ViewGradePicMenu();
		}
		else
		{
			bool canCall = GameData._pictureData.CanCallFromId( System.Convert.ToInt32(_select._id) );
			ViewMenu(true, canCall);
		}
		Pj1._soundMgr.AddSound("sfx_ui_touch_ver1",false);
	}
	/// <summary>
	/// The price doubles per grade, from 200 at grade 1 to 6400 at grade 6; grade 4, for example,
	/// gives 1600. Any other grade asserts and leaves the price at 0.
	/// </summary>
	void HeropicSell()
	{
		int code = System.Convert.ToInt32(GameData._pictureData.GetHeroPic( System.Convert.ToInt32(_select._id) ).code);
		int grade = Util.GetHeroGrade( code );
		int sellGold = 0;
		if(grade == 1){
			sellGold = 200;
		}else if(grade == 2){
			sellGold = 400;
		}else if(grade == 3){
			sellGold = 800;
		}else if(grade == 4){
			sellGold = 1600;
		}else if(grade == 5){
			sellGold = 3200;
		}else if(grade == 6){
			sellGold = 6400;
		}else{
			Util.Assert(false, string.Empty);
		}
		
		string name = TableData.GetStr("db_hero", code.ToString(), "name");

		string param2 = sellGold.ToString();
		string[] parameters = {name, param2};
		

		// A display copy of the Sample item, with count, selection frame and collider turned off,
		// is given to the confirm box as its preview, together with the HeropicSell tag.
		GameObject sampleObject = _scrollViewGo.transform.FindChild("scroll_view_item_parent/Sample").gameObject;
		GameObject tempGo = Util.CreateGameObject((UnityEngine.Object)sampleObject, null, false);
		UiUtil.SetPictureUI(tempGo, code);
		tempGo.transform.Find("Count").gameObject.SetActive(false);
		tempGo.transform.Find("Sprite_Select").gameObject.SetActive(false);
		tempGo.GetComponent<BoxCollider>().enabled = false;
		CommonUi._basicMsgBox.ActiveConfirm(OnResultBasicBox, 27, parameters, tempGo, null, "HeropicSell", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Confirm, false);
	}
	/// <summary>
	/// Only Button02 with data2 carrying the HeropicSell tag sends the sale request for the
	/// selected picture; the list is updated later, when OnGameEvent receives HeropicSellOutput.
	/// </summary>
	void OnResultBasicBox(BasicMsgBox.Button btn, object data1, object data2){
		if( btn==BasicMsgBox.Button.Button01 ){
			string action = data1 as string;
		}else if( btn==BasicMsgBox.Button.Button02 ){
			string action = data2 as string;
			if( action=="HeropicSell" ){
				Pj1.RequestWww("heropic2_sell", Protocol.HeropicSell.MakeInput( _select._id ), true);
			}
		}
	}
	void RecieveHeropicSell(){
		
	}


	/// <summary>
	/// Sets the shared layer offset to 2 before building a tooltip under Anchor/Tooltips that shows
	/// the selected picture.
	/// </summary>
	void PictureInfo()
	{
		CommonUi._layerOffset = 2;
		PictureData.HeroPic pic = GameData._pictureData.GetHeroPic( System.Convert.ToInt32(_select._id) );
		CommonTooltip tooltip = new CommonTooltip();
		tooltip.Init(_pageGo.transform.Find("Anchor/Tooltips").gameObject, Vector3.zero, true, true);
		tooltip.SetFramePictureInfo(new CommonPictureInfo(), null, pic);
	}
	/// <summary>
	/// Picks the hero to upgrade with a grade picture. Among all regular and irregular heroes
	/// except SS, it finds the highest grade (D=1 up to S=5), keeps only heroes of that grade and
	/// takes the highest-level one, the first on ties. Example: heroes of grades A and B give
	/// maxGrade 4, and gradeStr[4] is "A", so only A heroes remain.
	/// </summary>
	void GoToGradeUpGradePic(PictureData.HeroPic key, int count)
	{
		List<HeroData.Hero> heroDatas = new List<HeroData.Hero>();
		int maxGrade = 0;
		for(int i = 0; i < GameData._heroData._regularHeroDataList.Count; i ++)
		{
			switch(GameData._heroData._regularHeroDataList[i].GetGrade())
			{
			case "SS":
				continue;
			case "S":
				if(maxGrade < 5)
					maxGrade = 5;
				break;
			case "A":
				if(maxGrade < 4)
					maxGrade = 4;
				break;
			case "B":
				if(maxGrade < 3)
					maxGrade = 3;
				break;
			case "C":
				if(maxGrade < 2)
					maxGrade = 2;
				break;
			case "D":
				if(maxGrade < 1)
					maxGrade = 1;
				break;
			}
			heroDatas.Add(GameData._heroData._regularHeroDataList[i]);
		}
		for(int i = 0; i < GameData._heroData._irregularHeroDataList.Count; i ++)
		{
			switch(GameData._heroData._irregularHeroDataList[i].GetGrade())
			{
			case "SS":
				continue;
			case "S":
				if(maxGrade < 5)
					maxGrade = 5;
				break;
			case "A":
				if(maxGrade < 4)
					maxGrade = 4;
				break;
			case "B":
				if(maxGrade < 3)
					maxGrade = 3;
				break;
			case "C":
				if(maxGrade < 2)
					maxGrade = 2;
				break;
			case "D":
				if(maxGrade < 1)
					maxGrade = 1;
				break;
			}
			heroDatas.Add(GameData._heroData._irregularHeroDataList[i]);
		}

		string[] gradeStr = {"E", "D", "C", "B", "A", "S"};
		List<HeroData.Hero> deleteList = new List<HeroData.Hero>();

		for(int i = 0; i < heroDatas.Count; i ++)
		{
			if(heroDatas[i].GetGrade() != gradeStr[maxGrade])
			{
				deleteList.Add(heroDatas[i]);
				continue;
			}
		}
		for(int i = 0; i < deleteList.Count; i ++)
		{
			heroDatas.Remove(deleteList[i]);
		}
		deleteList.Clear();
		
		// Message 107 is shown when no hero qualifies, the same message GoToGradeUp shows for an
		// SS hero.
		if(heroDatas.Count == 0)
		{
			CommonUi._basicMsgBox.Activate(null, 107);
			return;
		}
		int maxLevel = 0;
		int maxIdx = 0;
		for(int i = 0; i < heroDatas.Count; i ++)
		{
			if(heroDatas[i]._level > maxLevel)
			{
				maxLevel = heroDatas[i]._level;
				maxIdx = i;
			}
		}
		
		List<PictureData.HeroPic> picList = new List<PictureData.HeroPic>();
		// At most three copies of the grade picture are passed, so a count of 5 gives three
		// entries of the same key.
		if(count > 3)
			count = 3;
		for(int i = 0; i < count; i ++)
		{
			picList.Add(key);
		}

		// HeroPage opens on _paramPage 2 with the chosen hero and pictures and becomes the current
		// page; this page's scroll state is then torn down without running Deactivate.
		HeroPage heroPage = Pj1._gameMgr._stageMgr._curStage._pageTable["HeroPage"] as HeroPage;
		heroPage._paramHeroCode = heroDatas[maxIdx]._code;
		heroPage._paramPicList = picList;
		heroPage._paramPage = 2;
		heroPage.Activate();
		Pj1._gameMgr._stageMgr._curStage._curPage = heroPage;

		UiUtil.PreviousPage = _pageGo;

		_select = null;
		_gradePicScrollDic.Clear();
		_addDrawDic.Clear();
		if( _picScroll!=null )
		{
			_picScroll.Uninit();
			_picScroll = null;
		}
	}
	/// <summary>
	/// A grade picture item goes to GoToGradeUpGradePic with its stored count. For a hero picture,
	/// the hero is looked up by code and then by person code, and an SS hero gets message 107. The
	/// selected picture is sent with up to two more pictures of the same code, skipping its own id,
	/// so the list holds at most three.
	/// </summary>
	void GoToGradeUp()
	{
		int key = Convert.ToInt32(_select._id);
		foreach(KeyValuePair<PictureData.HeroPic, int> item in GameData._pictureData._gradePicList)
		{
			if(item.Key.id == _select._id)
			{
				GoToGradeUpGradePic(item.Key, item.Value);
				return;
			}
		}
		
		PictureData.HeroPic gradePic = GameData._pictureData.GetHeroPic(System.Convert.ToInt32(_select._id));
		uint code = System.Convert.ToUInt32(gradePic.code);
		HeroData.Hero data = GameData._heroData.GetHeroDataFromCode(code);
		if(data == null)
		{
			data = GameData._heroData.GetHeroDataFromPersonCode(code, false);
		}
		if(data.GetGrade() == "SS")
		{
			CommonUi._basicMsgBox.Activate(null, 107);
			return;
		}
		
		List<PictureData.HeroPic> picList = new List<PictureData.HeroPic>();
		picList.Add(gradePic);
		for(int i = 0; i < GameData._pictureData._heroPicList.Count; i ++)
		{
			if(picList.Count >= 3)
				break;
			PictureData.HeroPic pic = GameData._pictureData._heroPicList[i];
			if(pic.code == gradePic.code)
			{
				bool alreadyAdded = false;
				for(int ii = 0; ii < picList.Count; ii ++)
				{
					if(pic.id == picList[ii].id)
					{
						alreadyAdded = true;
						break;
					}
				}
				if(!alreadyAdded)
					picList.Add(pic);
			}
		}
		HeroPage heroPage = Pj1._gameMgr._stageMgr._curStage._pageTable["HeroPage"] as HeroPage;
		heroPage._paramHeroCode = code;
		heroPage._paramPicList = picList;
		heroPage._paramPage = 2;
		heroPage.Activate();
		Pj1._gameMgr._stageMgr._curStage._curPage = heroPage;
		
		UiUtil.PreviousPage = _pageGo;
		
		_select = null;
		_gradePicScrollDic.Clear();
		_addDrawDic.Clear();
		if( _picScroll!=null )
		{
			_picScroll.Uninit();
			_picScroll = null;
		}
	}
	#endregion
}
