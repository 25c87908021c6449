/*
 * Four NGUI popup helpers for the camp screen. PopupMarkerScroll and PopupPictureScroll both drive
 * the same CommonUi._popupHorScroll page through an HtHorScrollList. The marker popup lists owned
 * markers other than the current one. The picture popup lists hero pictures and grade picks not
 * yet chosen and keeps their counts current after each pick. Both report the clicked entry through
 * their OnClickHandler delegate. PopupTimeEvent shows one timed event's reward icon, texts and
 * remaining time, and locks camp dragging while it is open. ResultPrizeIcon wraps a prize icon
 * object that reports its index on click. Each class expects Init first, then any number of
 * Active/Deactive pairs, then Uninit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
// using Data;
using static Pj1;
using static EventData;

public class PopupMarkerScroll
{
    /// <summary>
    /// Receives the int form of the selected item's id, which is the marker's _code string.
    /// </summary>
    public delegate void OnClickHandler(int markerCode);
    
    OnClickHandler _onClickHandler;
	bool	   		_isActive			= false;
	GameObject		_pageGo   			= null;
	GameObject 		_scrollGo 			= null;
	/// <summary>
	/// Rebuilt by every Active. It holds the codes in dictionary enumeration order, and UpdateList
	/// inserts the items in this same order.
	/// </summary>
	List<int> 	 	_markerCodeList 	= new List<int>();	
	HtHorScrollList _markerScroll 		= null;
	/// <summary>
	/// The last item passed to the handler, kept so that reselecting the same item does not fire
	/// the handler again.
	/// </summary>
	HtHorScrollListItem _select;	
	/// <summary>
	/// Item spacing (the marker template's BoxCollider width) and background sprite width. Init
	/// reads both, and Active passes them to HtHorScrollList.Init.
	/// </summary>
	float 			 _interval			= 0;
	float			 _spriteWidth		= 0;	
	
	/// <summary>
	/// Must run before Active, which uses _pageGo and _scrollGo. The page stays hidden until
	/// Active.
	/// </summary>
	public void Init(OnClickHandler onClickHandler)
	{
        _pageGo = CommonUi._popupHorScroll;
        _pageGo.SetActive(false);
        _onClickHandler = onClickHandler;
		_scrollGo	   = _pageGo.transform.Find("Scroll/ScrollView").gameObject;
		_interval      = CommonUi._marker.GetComponent<BoxCollider>().size.x;
		_spriteWidth   = CommonUi._marker.transform.Find("Sprite_Bg").GetComponent<UISprite>().width;
	}
	
	/// <summary>
	/// Sets _markerCodeList to null; Active creates a new list before using it.
	/// </summary>
	public void Uninit()
	{
		_markerCodeList.Clear();
		_markerCodeList = null;

        if (_markerScroll != null)
        {
            _markerScroll.Uninit();
            _markerScroll = null;
        }
		
		_scrollGo = null;
        _pageGo = null;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	/// <summary>
	/// markerCode names the marker to leave out. Example: markers with codes "3", "7" and "9" and
	/// markerCode 7 give the list [3, 9].
	/// </summary>
	public void Active(int markerCode)
	{
		_pageGo.SetActive(true);	
		
	    _isActive = true;
		
        _markerCodeList = new List<int>();
        // The dictionary is walked by hand with an explicit enumerator. The first MoveNext here
        // and the one at the end of each pass keep Current on a valid entry for exactly Count
        // iterations.
        Dictionary<string, UserData.Marker>.Enumerator markerList = GameData._userData._markerDic.GetEnumerator();
        markerList.MoveNext();
        for (int i = 0; i < GameData._userData._markerDic.Count; ++i)
        {
            int markercode = System.Convert.ToInt32(markerList.Current.Value._code);
            if (markerCode != markercode)
            {
                _markerCodeList.Add(markercode);
            }

            markerList.MoveNext();
        }

        _markerScroll = new HtHorScrollList();
        // The last argument is the marker count plus one; UpdateList can append one shop item
        // after the markers.
        _markerScroll.Init(_scrollGo, null, null
                                    , new HtHorScrollList.ItemSelectionCb (SelectCallBack)
                                    , _interval, _spriteWidth, -1f, 0.2f
                                    , _markerCodeList.Count + 1);

        UpdateList();
	}
	
	
	/// <summary>
	/// Saves nothing, so the next Active rebuilds the list from the start.
	/// </summary>
	public void Deactive()
	{
	    _isActive	= false;
		
		if(_markerScroll != null)
		{
			_markerScroll.Uninit();
			_markerScroll = null;
		}
		
		// Removes any SpringPanel that NGUI left on the scroll view, so a pending spring scroll
		// does not carry on after the page is hidden.
		SpringPanel spring = _scrollGo.GetComponent< SpringPanel >();
	    if(spring != null)
	        UnityEngine.Object.Destroy(spring);	
			
		_pageGo.SetActive(false);	
	}
	
	public void Clear()
	{

	}
	
	/// <summary>
	/// Returns true only for UnixTimeSecPass while the popup is active. Every other event, and any
	/// event while inactive, gives false. No state changes here.
	/// </summary>
	public bool OnGameEvent(GameEvent gameEvent, object eventData)
	{
		if(IsActive() == false)
			return false;
					
	    switch (gameEvent)
	    {
		case GameEvent.UnixTimeSecPass:
			return true;
	    }
	    return false;
	}
	
	public void OnClick(GameObject uiObj)
	{
	    if (IsActive() == false)
	        return;
		
	    // Only a click on the object named "Sprite" closes the popup. Other clicks are ignored
	    // here.
	    if (uiObj.name == "Sprite")
	        Deactive();
			
	}

	/// <summary>
	/// Clears items and selection first, so calling it again does not duplicate entries. The
	/// dictionary is looked up by the code's string form, which matches its string keys.
	/// </summary>
	void UpdateList()
	{
        _markerScroll.ClearItem();
        _markerScroll.ClearSelection();
        
		for(int i = 0; i < _markerCodeList.Count; ++i)
		{
			InsertMarker(GameData._userData._markerDic[_markerCodeList[i].ToString()]);
		}

		// The shop entry is added last and only while TutorialGlobalData._activeShopPage is set.
		if(TutorialGlobalData._activeShopPage)
			InsertGoToShop();
			
		_markerScroll.TweenCancle();
	}

	void InsertMarker(UserData.Marker marker)
	{
		// The item id is the marker's _code string. SelectCallBack converts it back to int for the
		// handler.
		HtHorScrollListItem item = _markerScroll.InsertItem(marker._code , CommonUi._marker , "Sprite_Bg" , null, false, 0, true);
	
		item._go.SetActive(true);
		
		string name = TableData.GetStr("db_marker", marker._code, "name");
		// The code is zero-padded to three digits, for example code "7" gives "marker007".
		string spriteName = string.Format("marker{0:000}",System.Convert.ToInt32(marker._code) );
		string func1 = TableData.GetStr("db_marker", marker._code, "func1");
		string func2 = TableData.GetStr("db_marker", marker._code, "func2");

		// When func2 is present both texts share the label on two lines, and Sprite_Arrow_1 is
		// shown only in that case.
		if(func2 != string.Empty)
			func1 = string.Format("{0}\n{1}", func1, func2);
		
		item._go.transform.Find("Sprite_Arrow_1").gameObject.SetActive(func2 != string.Empty);

		
        UISprite markerSprite = item._go.transform.Find("Sprite_Marker").GetComponent<UISprite>();
		markerSprite.spriteName = spriteName;
		
		UILabel nameLabel = item._go.transform.Find("Label_Name").GetComponent<UILabel>();
        nameLabel.text = name;
		
		UILabel func1Label = item._go.transform.Find("Label_Time").GetComponent<UILabel>();
		func1Label.text = func1;
	}
	
	void InsertGoToShop()
	{
		// The shop item uses id "0". MarkerRemainingTimeView skips that id.
		HtHorScrollListItem item = _markerScroll.InsertItem("0" , CommonUi._goToShopCash , "Sprite_Bg" , null, false, 0, true);
		item._go.SetActive(true);
	}
	
	/// <summary>
	/// The index is read before Remove, so it is still the item's position; the scroll positions
	/// follow _markerCodeList order. Needs _select to be set, because its id is removed from
	/// picture data.
	/// </summary>
	void RemoveHero(int markerCode)
	{
		GameData._pictureData.Remove(_select._id);

        int index = _markerCodeList.IndexOf(markerCode);
        _markerCodeList.Remove(markerCode);
        _markerScroll.DeleteItem(index);
        _select = null;
	}
	
	/// <summary>
	/// Does nothing when there is no selection or the same item is picked again. Otherwise it
	/// stores the item and passes its id as an int.
	/// </summary>
	void SelectCallBack(int index)
	{
		if(_markerScroll.GetSelectionIdx() == -1)
			return;

		if(_select != null && _select == _markerScroll.GetSelectionObj())
            return;

		_select = _markerScroll.GetSelectionObj();
		
		if(_onClickHandler != null)
			_onClickHandler(System.Convert.ToInt32(_select._id));
	}
	
	/// <summary>
	/// For each marker item with a nonzero _expiredData, writes the remaining time plus a fixed
	/// suffix and shows Sprite_CountBg. Other items get an empty time label and a hidden
	/// background.
	/// </summary>
	void MarkerRemainingTimeView()
	{
		for(int i=0; i<_markerScroll._uiHeroList.Count; ++i)
		{
			string markerCode = _markerScroll._uiHeroList[i]._id;

			if(markerCode == "0")
				continue;
			
			if(GameData._userData._markerDic.ContainsKey(markerCode) && GameData._userData._markerDic[markerCode]._expiredData != 0)
			{
				string remainingTime = Util.GetRemainingTime(GameData._userData._markerDic[markerCode]._expiredData.ToString());
				UILabel time = _markerScroll._uiHeroList[i]._go.transform.Find("Label_Time").GetComponent< UILabel >();
				time.text = string.Format("{0} 남음", remainingTime);
				_markerScroll._uiHeroList[i]._go.transform.Find("Sprite_CountBg").gameObject.SetActive(true);
			}
			else
			{
				_markerScroll._uiHeroList[i]._go.transform.Find("Label_Time").GetComponent< UILabel >().text = string.Empty;
				_markerScroll._uiHeroList[i]._go.transform.Find("Sprite_CountBg").gameObject.SetActive(false);
			}
		}
	}
}


public class PopupPictureScroll
{
    /// <summary>
    /// Receives the HeroPic that was picked. For a grade pick this is the key object from
    /// _gradePicList.
    /// </summary>
    public delegate void OnClickHandler(PictureData.HeroPic pic);
    
    OnClickHandler  _onClickHandler;
	bool	   		_isActive			= false;
	uint			_heroCode			= 0;
	GameObject		_pageGo   			= null;
	GameObject 		_scrollGo 			= null;	
	UIScrollView	_scrollView		= null;
	/// <summary>
	/// Picture codes already placed in the scroll. UpdateList checks it so that each code gets one
	/// item, however many copies are owned.
	/// </summary>
	List<int> 	 	_picCodeList 	= new List<int>();
	/// <summary>
	/// Pictures the caller has already chosen. Active stores the caller's list object itself, so
	/// entries the handler adds there are seen by later counts. These are left out of _picDataList
	/// and subtracted from grade-pick counts.
	/// </summary>
	List<PictureData.HeroPic> _selectedPicList  = new List<PictureData.HeroPic>();
	/// <summary>
	/// Copies of owned pictures minus the selected ones, sorted by ListSort in Active.
	/// </summary>
	List<PictureData.HeroPic> _picDataList 	= new List<PictureData.HeroPic>();
	HtHorScrollList _picScroll 		= null;
	HtHorScrollListItem _select;	
	/// <summary>
	/// Maps an item's picture id to its picture code so ActiveScrollAttribute can draw non-grade
	/// items.
	/// </summary>
	Dictionary<int, int> _addDrawDic = new Dictionary<int, int>();
	/// <summary>
	/// Maps a scroll index to the grade id of the grade-pick item there. SelectCallBack shifts the
	/// keys when an item is deleted.
	/// </summary>
	Dictionary<int, int> _gradePicScrollDic = new Dictionary<int, int>();
	float 			 _interval		= 0;
	float			 _spriteWidth	= 0;	
	/// <summary>
	/// Scroll update range saved by Deactive and used by the next Active to restore the position. A
	/// value of -1 means nothing was saved.
	/// </summary>
	int _maxIndex = -1;
	int _minIndex = -1;
	
	public void Init(OnClickHandler onClickHandler)
	{
        _pageGo = CommonUi._popupHorScroll;
        _pageGo.SetActive(false);
		_onClickHandler = onClickHandler;
		_scrollGo	   = _pageGo.transform.Find("Scroll/ScrollView").gameObject;
		_scrollView		= _scrollGo.GetComponent<UIScrollView>();
		_interval      = CommonUi._picture.GetComponent<BoxCollider>().size.x;
		_spriteWidth   = CommonUi._picture.transform.Find("Sprite_Bg").GetComponent<UISprite>().width;
	}
	
	public void Uninit()
	{
		_picDataList.Clear();
		_picDataList = null;
        _picCodeList.Clear();
        _picCodeList = null;
        _addDrawDic.Clear();
        _gradePicScrollDic.Clear();
        
        if (_picScroll != null)
        {
            _picScroll.Uninit();
            _picScroll = null;
        }
		
        _scrollView		= null;
		_scrollGo		= null;
        _pageGo			= null;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	/// <summary>
	/// selectedPicList may be null and then counts as empty. The scroll is created here with
	/// ActiveScrollAttribute as its per-item attribute callback.
	/// </summary>
	public void Active(uint heroCode, List<PictureData.HeroPic> selectedPicList = null)
	{
		_pageGo.SetActive(true);	

        _picScroll = new HtHorScrollList();
        _picScroll.Init(_scrollGo, null, null
                                    , new HtHorScrollList.ItemSelectionCb (SelectCallBack)
                                    , _interval, _spriteWidth, -1f, 0.2f, 5);
        _picScroll._activeScrollAttribute = ActiveScrollAttribute;
		
	    _isActive            = true;
        _heroCode = heroCode;
		_selectedPicList = selectedPicList ?? new List<PictureData.HeroPic>();
		_picDataList.Clear();
		
		// 튜토리얼 샤일라 이미지 임시 추가
		if (Pj1._tutorialMgr != null)
		{
			// The two entries share code 101 and are added only if ids -1 and -2 are not already
			// in the global list, so repeated Active calls do not duplicate them. Copy gives the
			// second entry its own object.
			if (TutorialGlobalData._outGame_Tutorial_Server_Step == 4 )
			{
				PictureData.HeroPic pic = new PictureData.HeroPic();
				pic.id = "-1";
				pic.code = "101";
				
				if (GameData._pictureData.GetHeroPic(-1) == null)
					GameData._pictureData._heroPicList.Insert(0, pic);

				pic = pic.Copy();
				pic.id = "-2";
				
				if (GameData._pictureData.GetHeroPic(-2) == null)
					GameData._pictureData._heroPicList.Insert(0, pic);

			}		
		}
		
		// The order matters: filter first, then sort, then build items. UpdateList depends on the
		// grade-descending order.
		PicDataListUpdate();
		
		_picDataList.Sort(new ListSort());
		
        UpdateList();
		
		// Restores the saved range. A saved max is clamped to the last item, for example max 12
		// with 8 items becomes 7.
		if(_maxIndex != -1)
		{
			if(_picScroll._uiHeroList.Count > 0)
			{
				if(_maxIndex >= _picScroll._uiHeroList.Count)
					_maxIndex = _picScroll._uiHeroList.Count - 1;

				_picScroll.SetScrollPosToSelectItem(_maxIndex, _maxIndex, _minIndex);
			}
		}
		else if(_minIndex != -1)
		{
			// With only a min saved, the target is min plus 3 when that lies inside the list.
			// Example: min 2 with 10 items gives 5, while min 8 with 10 items stays 8.
			int index = _minIndex;

			if(_minIndex + 3 < _picScroll._uiHeroList.Count)
				index += 3;
			
			if(index < _picScroll._uiHeroList.Count)
				_picScroll.SetScrollPosToSelectItem(index, _maxIndex, _minIndex);
		}
	}
	
	/// <summary>
	/// Copies every global picture whose id matches no selected picture's id. Matching is by id, so
	/// other copies with the same code stay.
	/// </summary>
	void PicDataListUpdate()
	{
		_picDataList.Clear();
		
		for(int i=0; i<GameData._pictureData._heroPicList.Count; ++i)
		{
			 PictureData.HeroPic pic = GameData._pictureData._heroPicList[i].Copy();
			
			bool IsSelected = false;
			if(_selectedPicList != null && _selectedPicList.Count > 0)
			{
				for( int j=0; j < _selectedPicList.Count; j++)
				{
					if(pic.id == _selectedPicList[j].id)
					{
						IsSelected = true;
						break;
					}
				}								
			}
			
			if(!IsSelected)
				_picDataList.Add(pic);
		}	
	}
		
	/// <summary>
	/// Fills in one item. If its id matches a grade pick, it draws grade UI and the count is owned
	/// minus selected, for example 3 owned and 1 selected shows "x2". Otherwise the id must already
	/// be in _addDrawDic from InsertPicture, and the count is the number of remaining pictures with
	/// that code.
	/// </summary>
	void ActiveScrollAttribute(HtHorScrollListItem item)
	{		
		GameObject mark = item._go;
		
		if(mark == null)
			return;
		
		mark.SetActive(true);	
		
		int id = System.Convert.ToInt32(item._id);
		int count = 0;
		bool bGrade = false;
		
		Dictionary<PictureData.HeroPic, int>.Enumerator gradePicList = GameData._pictureData._gradePicList.GetEnumerator();
		while( gradePicList.MoveNext() )
		{	
			if(gradePicList.Current.Key.id == item._id )
			{			 				
				UiUtil.SetGradePictureUI(mark, id);
				
				// 선택된 그레이드픽 개수
				int gradeSelPicCount = 0;
				for(int j = 0; j < _selectedPicList.Count; j++)
				{
					if(_selectedPicList[j].id == gradePicList.Current.Key.id )
					{
						gradeSelPicCount++;
					}
				}
				
				// 남은 개수 = 등급픽 보유개수 - 선택된 그레이드픽 개수
				count = gradePicList.Current.Value - gradeSelPicCount;
				
				bGrade = true;
				break;
			}
		}
		
		if( bGrade == false )
		{
			int picCode = _addDrawDic[id];
            count = GetCount(picCode);
			UiUtil.SetPictureUI(mark, picCode);
		}
		
		mark.transform.Find("Sprite_Select").gameObject.SetActive(false);      				
        Transform label = mark.transform.Find("Label_Name");
        label.gameObject.SetActive(true);
        Transform numLabel = mark.transform.FindChild("Count/Label_Count");
        numLabel.GetComponent< UILabel >().text = string.Format("x{0}", count);
        numLabel.gameObject.SetActive(true);
	}

    /// <summary>
    /// Forwards the per-frame update to the scroll only while the popup is active.
    /// </summary>
    public void Update()
    {
	    if (IsActive() == false)
	        return;

        if (_picScroll != null)
        {
            _picScroll.Update();
        }
    }

	/// <summary>
	/// The update range is read before Uninit destroys the scroll. The id maps are cleared because
	/// the next UpdateList refills them.
	/// </summary>
	public void Deactive()
	{
	    _isActive	= false;
		
		if(_picScroll != null)
		{
			_maxIndex = _picScroll._maxUpdateIndex;	
			_minIndex = _picScroll._minUpdateIndex;			
			
			_picScroll.Uninit();
			_picScroll = null;
		}
				
		SpringPanel spring = _scrollGo.GetComponent< SpringPanel >();
	    if(spring != null)
	        UnityEngine.Object.Destroy(spring);	
			
		_pageGo.SetActive(false);
	   	
		_addDrawDic.Clear();
        _gradePicScrollDic.Clear();
	}
	
	/// <summary>
	/// Clears only the picture data. The items stay in the scroll.
	/// </summary>
	public void Clear()
	{
		_picDataList.Clear();		
	}
	
	public void OnClick(GameObject uiObj)
	{
	    if (IsActive() == false)
	        return;
		
	    if (uiObj.name == "Sprite" || uiObj.name == "Bn_Scroll_Close")
	        Deactive();
			
	}
	
	/// <summary>
	/// With no pictures left, only grade picks with copies to spare are listed. Otherwise grade
	/// picks are placed between the pictures by grade.
	/// </summary>
	void UpdateList()
	{       
        _picScroll.ClearItem();       
        _picCodeList = new List<int>();
        
        if(_picDataList.Count == 0)
        {
            Dictionary<PictureData.HeroPic, int>.Enumerator gradeList 
                = GameData._pictureData._gradePicList.GetEnumerator();
            while(gradeList.MoveNext())
            {
                int gradePictureIndex = System.Convert.ToInt32(gradeList.Current.Key.id);
                if(gradeList.Current.Value > 0)
                {
                    int gradeSelPicCount = 0;
                    for(int j = 0; j < _selectedPicList.Count; j++)
                    {
                        if(_selectedPicList[j].id == gradeList.Current.Key.id)
                        {
                            gradeSelPicCount++;
                        }
                    }

                    if(gradeList.Current.Value > gradeSelPicCount)
                    {
                        InsertGradePic(gradePictureIndex);                       
                    }
                }
            }
        }
        else
        {
            int grade = -1;
			// A working copy, so placed grade picks can be dropped without touching the global
			// _gradePicList.
			Dictionary<PictureData.HeroPic, int> gradeTempList = new Dictionary<PictureData.HeroPic, int>();
            Dictionary<PictureData.HeroPic, int>.Enumerator gradeList 
                = GameData._pictureData._gradePicList.GetEnumerator();
            while(gradeList.MoveNext())
			{
				gradeTempList.Add(gradeList.Current.Key, gradeList.Current.Value);
			}
			
			for(int i = 0; i < _picDataList.Count; ++i)
		    {		
				int picCode = System.Convert.ToInt32(_picDataList[i].code);
			    int heroGrade = Util.GetHeroGrade(picCode);
                // Runs at each change of hero grade, including the first picture. Since pictures
                // are sorted by grade descending, each grade pick whose id is at least the current
                // grade is placed before that group. Example: picks 5 and 3 with picture grades 5,
                // 4, 3 put pick 5 before the grade-5 group and pick 3 before the grade-3 group.
                if(grade == -1 || heroGrade != grade)
                {
                    grade = heroGrade;
                    gradeList = gradeTempList.GetEnumerator();
					List<PictureData.HeroPic> removeList = new List<PictureData.HeroPic>();	
                    while(gradeList.MoveNext())
                    {
                        int gradePictureIndex = System.Convert.ToInt32(gradeList.Current.Key.id);
                        if(gradeList.Current.Value > 0
                            && gradePictureIndex >= grade)
                        {
                            int gradeSelPicCount = 0;
                            for(int j = 0; j < _selectedPicList.Count; j++)
                            {
                                if(_selectedPicList[j].id == gradeList.Current.Key.id)
                                {
                                    gradeSelPicCount++;
                                }
                            }

                            if(gradeList.Current.Value > gradeSelPicCount)
                            {
								removeList.Add(gradeList.Current.Key);
                                InsertGradePic(gradePictureIndex);
                            }                           
                        }
                    }
					
					// Removal happens after enumeration because changing a Dictionary while
					// enumerating it throws InvalidOperationException. Removing placed picks stops
					// them from being inserted again for a lower grade.
					for(int j = 0; j < removeList.Count; ++j)
					{
						gradeTempList.Remove(removeList[j]);
					}
					removeList.Clear();
                }
				
                if(!_picCodeList.Contains(picCode))
                {
                    InsertPicture(_picDataList[i]);
                }					
		    }
			// Grade picks whose id is below every hero grade in the list are placed at the end.
			gradeList = gradeTempList.GetEnumerator();
			while(gradeList.MoveNext())
			{
				int leftSelCount = 0;
				for(int j = 0; j < _selectedPicList.Count; j++)
				{
					if(_selectedPicList[j].id == gradeList.Current.Key.id)
						leftSelCount++;
				}
				if(gradeList.Current.Value > 0 && gradeList.Current.Value > leftSelCount)
					InsertGradePic(System.Convert.ToInt32(gradeList.Current.Key.id));
			}
			gradeTempList.Clear();
        }
		
		_picScroll.TweenCancle();
	}

    /// <summary>
    /// Records id to code only for the first id seen, and always appends one item and its code.
    /// </summary>
    void InsertPicture(PictureData.HeroPic pic)
    {
		int id = System.Convert.ToInt32(pic.id);
		int picCode = System.Convert.ToInt32(pic.code);
		if(!_addDrawDic.ContainsKey(id))
		{
			_addDrawDic.Add(id, picCode);
		}

        HtHorScrollListItem item = _picScroll.InsertItem(pic.id, CommonUi._picture, "Sprite_Bg", null, false, 0, true);
        _picCodeList.Add(System.Convert.ToInt32(pic.code));
    }

    void InsertGradePic(int grade)
    {
        // The item id is the grade number as a string. The map key is the new item's index, which
        // is the last position right after InsertItem.
        HtHorScrollListItem item = _picScroll.InsertItem(grade.ToString(), CommonUi._picture, "Sprite_Bg", null, false, 0, true);
        _gradePicScrollDic.Add(_picScroll._uiHeroList.Count - 1,  grade);
    }

    /// <summary>
    /// The handler may deactivate the popup, so _isActive is checked again before the list is
    /// adjusted.
    /// </summary>
    void SelectCallBack(int index)
    {
	    if(_picScroll == null)
	        return;

		if(_picScroll.GetSelectionIdx() == -1)
			return;

		if(_select != null && _select == _picScroll.GetSelectionObj())
            return;
	
		if(_gradePicScrollDic.ContainsKey(index))
		{
			_select = _picScroll.GetSelectionObj();
			Dictionary<PictureData.HeroPic, int>.Enumerator gradePicList = GameData._pictureData._gradePicList.GetEnumerator();
			while( gradePicList.MoveNext() )
			{
			    if (gradePicList.Current.Value <= 0)
                    continue;
			    
			    if(gradePicList.Current.Key.id != _select._id)
			        continue;
			        
				if(_onClickHandler != null)
					_onClickHandler(gradePicList.Current.Key);
			}
			
			// Recounts the copies left as owned minus selected. At zero the item is deleted and
			// every later grade index moves down one, for example keys 2 and 6 with 2 deleted
			// leave key 5. Otherwise the item is redrawn with its new count.
			if (_isActive == true)
			{
				int gradeCount = 0;
				if(_gradePicScrollDic.ContainsKey(index))
				{							
					for(int i = 0; i < _selectedPicList.Count; i++)
					{
						if(_selectedPicList[i].id == _gradePicScrollDic[index].ToString() )
						{
							gradeCount++;
						}
					}
					
					gradePicList = GameData._pictureData._gradePicList.GetEnumerator();
					while( gradePicList.MoveNext() )
					{
						if( gradePicList.Current.Key.id == _gradePicScrollDic[index].ToString() )
						{
							gradeCount = gradePicList.Current.Value - gradeCount;
							break;
						}
					}
				}
				
				if(gradeCount == 0)
				{
					_picScroll.DeleteItem(index);
					_gradePicScrollDic.Remove(index);
					
					Dictionary<int, int> temp = new Dictionary<int, int>();
					Dictionary<int, int>.Enumerator itr = _gradePicScrollDic.GetEnumerator();
					while(itr.MoveNext())
					{
						if(itr.Current.Key > index)
						{
							temp.Add(itr.Current.Key - 1, itr.Current.Value);
						}
						else
						{
							temp.Add(itr.Current.Key, itr.Current.Value);
						}
					}
					
					_gradePicScrollDic.Clear();
					itr = temp.GetEnumerator();
					while(itr.MoveNext())
					{
						_gradePicScrollDic.Add(itr.Current.Key, itr.Current.Value);
					}
					temp.Clear();
				
					_select = null;
				}
				else
				{
					_picScroll.ClearSelection();				
					_select = null;
					HtHorScrollListItem item = _picScroll._uiHeroList[index];
					ActiveScrollAttribute(item);
				}
			}
		}
		else
		{
		    // The item id is looked up in the global picture list, so the handler gets the
		    // original HeroPic and not a copy.
		    _select = _picScroll.GetSelectionObj();        
		    int id = System.Convert.ToInt32(_select._id);	    
		    PictureData.HeroPic pic = GameData._pictureData.GetHeroPic(id);

		    if(_onClickHandler != null)
			    _onClickHandler(pic);
			 
			if(_isActive == true)
			{
				// Rebuilds the data list so that a picture the handler added to the selected list
				// is no longer counted.
				PicDataListUpdate();

				int picCode = System.Convert.ToInt32(pic.code);
				int count = GetCount(picCode);
				if(count == 0)
				{
					_picCodeList.Remove(picCode);
					_picScroll.DeleteItem(index);
					
					Dictionary<int, int> temp = new Dictionary<int, int>();
					Dictionary<int, int>.Enumerator itr = _gradePicScrollDic.GetEnumerator();
					while(itr.MoveNext())
					{
						if(itr.Current.Key > index)
						{
							temp.Add(itr.Current.Key - 1, itr.Current.Value);
						}
						else
						{
							temp.Add(itr.Current.Key, itr.Current.Value);
						}
					}
					
					_gradePicScrollDic.Clear();
					itr = temp.GetEnumerator();
					while(itr.MoveNext())
					{
						_gradePicScrollDic.Add(itr.Current.Key, itr.Current.Value);
					}
					temp.Clear();
				
					_select = null;
				}
				else
				{
					_picScroll.ClearSelection();
					
					_select = null;
					HtHorScrollListItem item = _picScroll._uiHeroList[index];
					
					string insertId = string.Empty;
					// Points the item at the last remaining picture with the same code. Example:
					// ids 11 and 12 with one code; after 11 is picked, the item becomes id 12 and
					// its button and object names are rebuilt with the scroll's prefix.
					for(int i = 0; i < _picDataList.Count; ++i)
					{
					    if(_picDataList[i].code  == pic.code)
					    {
							insertId = _picDataList[i].id;
						}
					}
					
					_addDrawDic.Remove(id);
					_addDrawDic.Add(System.Convert.ToInt32(insertId), System.Convert.ToInt32(pic.code));
					
					item._id = insertId;
					item._buttonName = string.Format("{0}{1}", _picScroll.GetGoNamePrefix(), insertId);
					item._go.name = item._buttonName;
					ActiveScrollAttribute(item);
				}
			}
		}
    }
	
	/// <summary>
	/// Counts entries in the current _picDataList whose code string equals code's decimal string.
	/// </summary>
	public int GetCount(int code)
	{
		int count = 0;
		for(int i = 0; i < _picDataList.Count; ++i)
		{
			if(_picDataList[i].code == code.ToString())
			{
				++count;
			}
		}
		return count;
	}
	
	/// <summary>
	/// After the tutorial rule, the order is hero grade descending, then name through
	/// string.CompareTo, then numeric id ascending. Example: grades 5 and 3 give -(5.CompareTo(3))
	/// = -1, so grade 5 comes first.
	/// </summary>
	class ListSort : IComparer<PictureData.HeroPic>
	{
		int IComparer<PictureData.HeroPic>.Compare (PictureData.HeroPic pic1, PictureData.HeroPic pic2)
		{
			// The tutorial ids "-1" and "-2" come before every other picture. Between themselves
			// they fall through to the normal comparison.
			bool tut1 = pic1.id == "-1" || pic1.id == "-2";
			bool tut2 = pic2.id == "-1" || pic2.id == "-2";
			if(tut1 != tut2)
			{
				return tut1 ? -1 : 1;
			}
			
			int code1 = System.Convert.ToInt32(pic1.code);
			int code2 = System.Convert.ToInt32(pic2.code);
			int grade1 = Util.GetHeroGrade(code1);
			int grade2 = Util.GetHeroGrade(code2);
			string name1 = TableData.GetStr("db_hero",  code1.ToString() ,"name");
			string name2 = TableData.GetStr("db_hero",  code2.ToString() ,"name");
			
			int result = -grade1.CompareTo(grade2);
			if( result == 0 )
			{
				result = name1.CompareTo(name2);
				if( result == 0)
				{
					int id1 = System.Convert.ToInt32(pic1.id);
					int id2 = System.Convert.ToInt32(pic2.id);
					result = id1.CompareTo(id2);
				}
			}
		
			return result;
		}
	}
}

public class PopupTimeEvent
{
    private bool _isActive = false;
    /// <summary>
    /// Holds the event's end_time, which UpdateTime passes as a string to
    /// Util.GetRemainingTimeSimple.
    /// </summary>
    private long _remain_time;

    private GameObject _go = null;
	private GameObject silverGo = null;
	private GameObject expGo = null;
	private GameObject foodGo = null;
	private GameObject arenaPointGo = null;
	private GameObject wantedGo = null;
	
	private UILabel lbl_title = null;
    private UILabel lbl_desc_1 = null;
    private UILabel lbl_desc_2 = null;
    private UILabel lbl_remain_time = null;

    /// <summary>
    /// All five reward icons start hidden, and Active shows the one that matches. shop_effect is
    /// moved to the layer one above the popup's own layer.
    /// </summary>
    public void Init(GameObject go)
    {
        _go = go;
        _go.SetActive(false);

        silverGo = _go.transform.Find("Icon/Icon_Silver").gameObject;
        expGo = _go.transform.Find("Icon/Icon_EXP").gameObject;
        foodGo = _go.transform.Find("Icon/Icon_Energy").gameObject;
        arenaPointGo = _go.transform.Find("Icon/Icon_ArenaPoint").gameObject;
        wantedGo = _go.transform.Find("Icon/Icon_Wanted").gameObject;
		
        silverGo.SetActive(false);
        expGo.SetActive(false);
        foodGo.SetActive(false);
        arenaPointGo.SetActive(false);
        wantedGo.SetActive(false);
        
        lbl_title = _go.transform.Find("title/Label").GetComponent<UILabel>();
        lbl_desc_1 = _go.transform.Find("Description/description_001").GetComponent<UILabel>();
        lbl_desc_2 = _go.transform.Find("Description/description_002").GetComponent<UILabel>();
        lbl_remain_time = _go.transform.Find("Time/Label_Time").GetComponent<UILabel>();
		
		NGUITools.SetLayer(_go.transform.Find("Icon/shop_effect").gameObject, _go.layer + 1);
    }

    public void Uninit()
    {
        lbl_title = null;
        lbl_desc_1 = null;
        lbl_desc_2 = null;
        lbl_remain_time = null;

        silverGo = null;
        expGo = null;
        foodGo = null;
        arenaPointGo = null;
        wantedGo = null;

        _go = null;
    }
	
	public void SetLayer(int layer)
	{
		NGUITools.SetLayer(_go,  layer);
	}
	
    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// Sets CampMainPage.dragLock, which Deactive clears again. The text comes from the first
    /// matching flag in the order silver, exp, food, arena point, wanted. Each icon is switched by
    /// its own flag. desc2 is filled only for silver and exp and is empty otherwise.
    /// </summary>
    public void Active(EventData.Event _event)
    {
        _isActive = true;

        _remain_time = _event.end_time;

        CampMainPage.dragLock = true;

        string title = string.Empty;
        string desc1 = string.Empty;
        string desc2 = string.Empty;

		if(_event.IsSilver)
		{
            title = TableData.GetStr("db_text_ui", "event_time_silver_title", "text");
            desc1 = string.Format(TableData.GetStr("db_text_ui", "event_time_silver_desc", "text"), _event.silver_rate);
            desc2 = string.Format("{0}, {1}, {2}, {3}"
                , TextMacro.TextUI.Text_모험
                , TextMacro.TextUI.Text_원정
                , TextMacro.TextUI.Text_파견
                , TextMacro.TextUI.Text_투기장);
			
			string count = string.Format("+{0}", _event.silver_rate);	
			
			Transform countLabel = silverGo.transform.Find("Label_num");
		    UILabel label = countLabel.GetComponent<UILabel>();
			label.text = count;
		}
		else if(_event.IsExp)
		{
		    title = TableData.GetStr("db_text_ui", "event_time_exp_title", "text");
		    desc1 = string.Format(TableData.GetStr("db_text_ui", "event_time_exp_desc", "text"), _event.exp_rate);
		    desc2 = string.Format("{0}, {1}, {2}, {3}, {4}"
		        , TextMacro.TextUI.Text_모험
		        , TextMacro.TextUI.Text_원정
		        , TextMacro.TextUI.Text_파견
		        , TextMacro.TextUI.Text_투기장
				, TextMacro.TextUI.Text_현상수배);
			
			string count = string.Format("+{0}", _event.exp_rate);	
			Transform countLabel = expGo.transform.Find("Label_num");
		    UILabel label = countLabel.GetComponent<UILabel>();
			label.text = count;
		}
		else if(_event.IsFood)
		{
		    title = TableData.GetStr("db_text_ui", "event_time_food_title", "text");
		    // The fixed values 5 here and 2 for arena points are written both into the description
		    // and into Label_num2.
		    desc1 = string.Format(TableData.GetStr("db_text_ui", "event_time_food_desc", "text"), 5, _event.food_count);
			Transform countLabel = foodGo.transform.Find("Label_num");
		    UILabel label = countLabel.GetComponent<UILabel>();
			label.text = _event.food_count.ToString();
			label = foodGo.transform.Find("Label_num2").GetComponent<UILabel>();
			label.text = "5";
		}
        else if (_event.IsArenaPoint)
        {
            title = TableData.GetStr("db_text_ui", "event_time_pvp_title", "text");
            desc1 = string.Format(TableData.GetStr("db_text_ui", "event_time_pvp_desc", "text"), 2, _event.arenaPoint_count);
            Transform countLabel = arenaPointGo.transform.Find("Label_num");
            UILabel label = countLabel.GetComponent<UILabel>();
            label.text = _event.arenaPoint_count.ToString();
            label = arenaPointGo.transform.Find("Label_num2").GetComponent<UILabel>();
            label.text = "2";
        }
		else if(_event.IsWanted)
		{
			title = TableData.GetStr("db_text_ui", "event_time_wanted_title", "text");
			desc1 = string.Format(TableData.GetStr("db_text_ui", "event_time_wanted_desc", "text"), _event.wanted_rate);
			
			string count = string.Format("+{0}", _event.wanted_rate);	
			
			Transform countLabel = wantedGo.transform.Find("Label_num");
		    UILabel label = countLabel.GetComponent<UILabel>();
			label.text = count;
		}

        silverGo.SetActive(_event.IsSilver);
        expGo.SetActive(_event.IsExp);
        foodGo.SetActive(_event.IsFood);
        arenaPointGo.SetActive(_event.IsArenaPoint);
        wantedGo.SetActive(_event.IsWanted);

        lbl_title.text = title;
        lbl_desc_1.text = desc1;
        lbl_desc_2.text = desc2;

        // Runs before the page is shown. If the time has already run out, UpdateTime calls
        // Deactive, and the SetActive below keeps the page hidden.
        UpdateTime();

        _go.SetActive(_isActive);
    }

    public void Deactive()
    {
        _isActive = false;
        
        _remain_time = 0;

        CampMainPage.dragLock = false;

        _go.SetActive(_isActive);
    }
	
	/// <summary>
	/// Meant to be called repeatedly while the popup is open. A null string from
	/// Util.GetRemainingTimeSimple closes the popup; any other result replaces the time label.
	/// </summary>
	public void UpdateTime()
    {		
        if (IsActive() == false)
            return;

        string remain_time_lbl = Util.GetRemainingTimeSimple(_remain_time.ToString());
        if (remain_time_lbl == null)
            Deactive();
        else
            lbl_remain_time.text = remain_time_lbl;
    }
}

/// <summary>
/// Base icon with an index and a click callback. Draw does nothing here and is virtual for
/// subclasses.
/// </summary>
public class ResultPrizeIcon
{
	public delegate void	   OnClickEvent(int index);

	protected GameObject _go = null;

    private bool         _isActive              = false;
    private OnClickEvent _onClickEvent          = null;
	private int			 _index					= -1;

    /// <summary>
    /// Shows the object at once. Get_Item_E, when present, is moved to the layer one above the
    /// icon's own layer.
    /// </summary>
    public void Init(int index, GameObject go, OnClickEvent onClickEvent)
    {
        _go = go;
        _go.SetActive(true);
		_index = index;
        _onClickEvent = onClickEvent;
		
		if(_go.transform.Find("Get_Item_E") != null)
			NGUITools.SetLayer(_go.transform.Find("Get_Item_E").gameObject, _go.layer + 1);
    }

    /// <summary>
    /// Destroys the GameObject, so this icon owns it. Active, Deactive and SetLocalPos must not be
    /// called afterwards.
    /// </summary>
    public void Uninit()
    {
        _onClickEvent       = null;

        GameObject.Destroy(_go);
        _go                 = null;
    }

    public void Active()
    {
        _go.SetActive(true);
    }

    public void Deactive()
    {
        _go.SetActive(false);
    }

    /// <summary>
    /// Fires only when the clicked object is this icon's root object itself, not one of its
    /// children.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        if (_go != null && uiObj == _go && _onClickEvent != null)
			_onClickEvent(_index);
    }
	
	public void SetLocalPos(Vector3 pos)
	{
		_go.transform.localPosition = pos;
	}
	
	public virtual void Draw(CommonPrize prize)
	{
		
	}

}
