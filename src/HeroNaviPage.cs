/*
 * Drives the hero navigation page. Static helpers build filter and sort options from text tables,
 * turn a numeric filter id into hero codes from GameData, and order those codes. The instance owns
 * the page object, a hero scroll list and two filter widgets, of which _filterType picks the one
 * in use. Init creates the widgets and registers handlers; Activate shows the page, hooks the
 * caller's filter-change handler and by default lists every regular hero; Deactivate and Uninit
 * undo these. Hero lists go through ResetHeroList, which sorts them with DefaultSort before
 * handing them to the scroll list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HeroNaviPage
{
	public enum FilterType {
		New,
		Old,
	}

	public enum SortType {
		Level_DescendingOrder,
	}

	/// <summary>
	/// Old routes filtering through _heroNaviFilterList and New through _heroNaviFilterPopup;
	/// Activate, GetCurFilterId, SetFilterId and OnClick all branch on it.
	/// </summary>
	public FilterType _filterType;

	bool		_isActive = false;
	public GameObject		_pageGo			= null;
	public HeroNaviFilterList	_heroNaviFilterList = null;
	public HeroNaviFilterPopup _heroNaviFilterPopup = null;
	public HeroNaviScrollList	_heroNaviScrollList = null;
	public uint			_lastSelectedHeroCode = 0;

	/// <summary>
	/// Ids are the array positions as strings, so "0" is the grade text, "1" name and "2" recall.
	/// </summary>
	public static List<HeroNaviFilterList.FilterData> GetSortDataList()
	{
		List<HeroNaviFilterList.FilterData> filterDataList = new List<HeroNaviFilterList.FilterData>();
		string[] textIdList = {"text_sort_grade", "text_sort_name", "text_sort_recall"};
		for (int i = 0; i < textIdList.Length; ++i) 
		{
			HeroNaviFilterList.FilterData data = new HeroNaviFilterList.FilterData ();

			data._id = i.ToString ();
			data._text = TableData.GetStr ("db_text_ui", textIdList [i], "text");

			filterDataList.Add (data);
		}

		return filterDataList;
	}
		
	/// <summary>
	/// Walks FilterList from Total through Support. Total gets the "all" label, Unit1..Unit5 get
	/// the team label formatted with the enum's integer value, and Knight..Support take their label
	/// from classFilterList and are flagged _class. Values outside these ranges produce no entry.
	/// Each id is the integer value as a string, which GetFilteringHeroCodeList parses back.
	/// </summary>
	public static List<HeroNaviFilterList.FilterData> GetFilterDataList()
	{

		// Only these four members are keyed, so the indexer below throws KeyNotFoundException for
		// any other value that falls within Knight..Support.
		Dictionary<HeroNaviFilterPopup.FilterList, string> classFilterList = new Dictionary<HeroNaviFilterPopup.FilterList, string>();
		classFilterList.Add (HeroNaviFilterPopup.FilterList.Knight, TextMacro.TextUI.Text_기사);
		classFilterList.Add (HeroNaviFilterPopup.FilterList.Archer, TextMacro.TextUI.Text_궁수);
		classFilterList.Add (HeroNaviFilterPopup.FilterList.Magic, TextMacro.TextUI.Text_법사);
		classFilterList.Add (HeroNaviFilterPopup.FilterList.Support, TextMacro.TextUI.Text_보조);



		List<HeroNaviFilterList.FilterData> filterDataList = new List<HeroNaviFilterList.FilterData>();
		for (HeroNaviFilterPopup.FilterList filter = HeroNaviFilterPopup.FilterList.Total;
		     filter <= HeroNaviFilterPopup.FilterList.Support; ++filter)
		{
			HeroNaviFilterList.FilterData data = new HeroNaviFilterList.FilterData();
			if (filter == HeroNaviFilterPopup.FilterList.Total)
			{
				data._id = ((int)filter).ToString();
				data._text = TableData.GetStr ("db_text_ui", "text_filter_all", "text");
				filterDataList.Add(data);
			}
			else if( filter >= HeroNaviFilterPopup.FilterList.Unit1
			        && filter <= HeroNaviFilterPopup.FilterList.Unit5 )
			{
				data._id = ((int)filter).ToString();
				data._text = string.Format(TableData.GetStr ("db_text_ui", "text_filter_team", "text"), data._id);
				filterDataList.Add(data);
			}
			else if( filter >= HeroNaviFilterPopup.FilterList.Knight
			        && filter <= HeroNaviFilterPopup.FilterList.Support )
			{
				data._id = ((int)filter).ToString();
				data._text = classFilterList[filter];
				data._class = true;
				filterDataList.Add (data);
			}
		}

		return filterDataList;
	}

	/// <summary>
	/// One entry per team with its team id, then an "all" entry with id "0" placed last, which
	/// GetTeamHeroCodeList reads as every regular hero.
	/// </summary>
	public static List<HeroNaviFilterList.FilterData> GetTeamFilterDataList()
	{
		List<HeroNaviFilterList.FilterData> filterDataList = new List<HeroNaviFilterList.FilterData>();
		foreach (TeamData.Team team in GameData._teamData._teamList)
		{
			HeroNaviFilterList.FilterData data = new HeroNaviFilterList.FilterData();

			data._id = team._id.ToString();
			data._text = string.Format (TableData.GetStr ("db_text_ui", "text_filter_team", "text"), team._id);

			filterDataList.Add(data);
		}

		{
			HeroNaviFilterList.FilterData data = new HeroNaviFilterList.FilterData();
	
			data._id = (0).ToString();
			data._text = TableData.GetStr ("db_text_ui", "text_filter_all", "text");
			
			filterDataList.Add(data);
		}

		return filterDataList;		
	}


	/// <summary>
	/// Ids are HeroData.ClassType integer values; the trailing "all" entry uses 0, which
	/// GetClassHeroCodeList reads as no class filter.
	/// </summary>
	public static List<HeroNaviFilterList.FilterData> GetClassFilterDataList()
	{
		List<HeroNaviFilterList.FilterData> filterDataList = new List<HeroNaviFilterList.FilterData>();

		Dictionary<int, string> dicText = new Dictionary<int, string>();

		dicText.Add((int)HeroData.ClassType.Knight, TextMacro.TextUI.Text_기사);
		dicText.Add((int)HeroData.ClassType.Archer, TextMacro.TextUI.Text_궁수);
		dicText.Add((int)HeroData.ClassType.Magic, TextMacro.TextUI.Text_법사);
		dicText.Add((int)HeroData.ClassType.Support, TextMacro.TextUI.Text_보조);



		foreach( KeyValuePair<int,string> pair in dicText) {

			HeroNaviFilterList.FilterData classData = new HeroNaviFilterList.FilterData ();
			classData._id = ((int)pair.Key).ToString ();
			classData._text = pair.Value;
			classData._class = true;
			filterDataList.Add (classData);
		}

		HeroNaviFilterList.FilterData data = new HeroNaviFilterList.FilterData();
		data._id = 0.ToString();
		data._text = TableData.GetStr ("db_text_ui", "text_filter_all", "text");

		filterDataList.Add(data);
		
		return filterDataList;
	}

	/// <summary>
	/// Convert.ToInt32 throws FormatException for a non-numeric id. Ids up to Unit5 are used as
	/// team ids, ids from Knight up are first mapped to the hero-table class, and ids in between
	/// return an empty list.
	/// </summary>
	public static List<uint> GetFilteringHeroCodeList(string filterDataId)
	{
		List<uint> heroCodeList = new List<uint>();
		int filterId = System.Convert.ToInt32(filterDataId);
		HeroNaviFilterPopup.FilterList filterType = (HeroNaviFilterPopup.FilterList)filterId;
		if (filterType <= HeroNaviFilterPopup.FilterList.Unit5) {
			heroCodeList = GetTeamHeroCodeList ((uint)filterId);
		} else if (filterType >= HeroNaviFilterPopup.FilterList.Knight) {
			int heroTableClass = (int)HeroNaviFilterPopup.GetFilterClassToHeroDataClass (filterType);
			heroCodeList = GetClassHeroCodeList (heroTableClass);
		}
		return heroCodeList;
	}


	/// <summary>
	/// Codes come back in team slot order for a team, or in _regularHeroDataList order for 0.
	/// </summary>
	public static List<uint> GetTeamHeroCodeList(uint teamId = 0)
	{
		List<HeroData.Hero> heroDataList = null;
		if (teamId != 0) //ALL은 teamdata 가 없으니까..
		{
			heroDataList = new List<HeroData.Hero>();
			List<TeamData.Team.DpHero> dpHeroList = GameData.GetTeam(teamId)._dpHeroList;
			foreach (TeamData.Team.DpHero dpHero in dpHeroList)
			{
				HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);
				heroDataList.Add(heroData);
			}
		}else
		{
			heroDataList = GameData._heroData._regularHeroDataList;
		}
		
		List<uint> heroCodeList = new List<uint>();
		foreach (HeroData.Hero heroData in heroDataList)
		{
			heroCodeList.Add(heroData._code);
		}

		return heroCodeList;
	}

    public static List<uint> GetClassHeroCodeList(int int_class)
	{
		List<HeroData.Hero> heroDataList = null;
		if( int_class != 0) 
		{
            heroDataList = new List<HeroData.Hero>();
            for (int i = 0; i < GameData._heroData._regularHeroDataList.Count; ++i)
            {
                HeroData.Hero heroData = GameData._heroData._regularHeroDataList[i];
                if (heroData._classType == int_class)
                    heroDataList.Add(heroData);
            }
		}
		else 
		{
			heroDataList = GameData._heroData._regularHeroDataList;
		}
		
		List<uint> heroCodeList = new List<uint>();
		foreach (HeroData.Hero heroData in heroDataList)
		{
			heroCodeList.Add(heroData._code);
		}

		return heroCodeList;
	}

	/// <summary>
	/// In-place exchange sort by descending level: for each i, any later j with a higher level is
	/// swapped in. Levels [3, 7, 5] become [7, 3, 5] on pass 0, then [7, 5, 3] on pass 1. Hero data
	/// is looked up again for every pair.
	/// </summary>
	public static void SortHeroCodeList(List<uint> heroCodeList, HeroNaviPage.SortType sortType)
	{
		for (int i = 0; i < heroCodeList.Count; ++i) {
			for (int j = i + 1; j < heroCodeList.Count; ++j) {
				HeroData.Hero heroData1 = GameData._heroData.GetHeroDataFromCode (heroCodeList [i]);
				HeroData.Hero heroData2 = GameData._heroData.GetHeroDataFromCode (heroCodeList [j]);

				bool swapFlag = false;
				switch (sortType) {
				case SortType.Level_DescendingOrder:
					if (heroData2._level > heroData1._level) {
						swapFlag = true;
					}
					break;
				default:
					// Only Level_DescendingOrder exists, so any other value trips the assertion
					// and leaves the pair unswapped.
					Util.Assert (false);
					break;
				}

				if (swapFlag == true) {
					uint temp = heroCodeList [i];
					heroCodeList [i] = heroCodeList [j];
					heroCodeList [j] = temp;
				}
			}
		}
	}

	/// <summary>
	/// Comparer for List.Sort over hero codes. The optional _funcSort decides first; ties fall
	/// through level descending, grade descending, class type descending, arm type ascending and
	/// finally id ascending.
	/// </summary>
	public class DefaultSort : IComparer<uint>
	{
		public delegate int FuncSort( HeroData.Hero h1, HeroData.Hero h2);
		public FuncSort _funcSort;
		public DefaultSort(FuncSort funcSort)
		{
			_funcSort = funcSort;
		}

		int IComparer<uint>.Compare(uint code1, uint code2)
		{
			HeroData.Hero hero1 = GameData._heroData.GetHeroDataFromCode(code1);
			HeroData.Hero hero2 = GameData._heroData.GetHeroDataFromCode(code2);
			int result = 0;

			if( _funcSort != null ) {
				result = _funcSort( hero1, hero2);
			}
			if ( result == 0 ) {
				// Negating reverses order: levels 12 and 10 give -(12.CompareTo(10)) = -1, so the
				// level-12 hero comes first.
				result = -hero1._level.CompareTo(hero2._level);
				if( result == 0 ) {
					int hero1_grade = Util.GetHeroGrade((int)code1);
					int hero2_grade = Util.GetHeroGrade((int)code2);
					result = -hero1_grade.CompareTo(hero2_grade);
					if ( result == 0 ) {
						result = -hero1._classType.CompareTo(hero2._classType);
						if( result == 0 ) {
							result = hero1._armType.CompareTo(hero2._armType);
							if( result == 0 ) {
								result = hero1._id.CompareTo(hero2._id);
							}
						}
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// The filter list and the popup are bound to the same "filter_list" node. The page starts
	/// hidden until Activate. Handlers are keyed by this instance and removed in Uninit.
	/// </summary>
	public void Init(HtHorScrollList.ItemSelectionCb heroSelectionCb, UiUtil.LayerName pageLayer = UiUtil.LayerName.UI_1_0 )
	{
		_pageGo = Util.AddUiPage ((int)pageLayer, "UiPage/UI_HeroNavi", true, true, true, true);
		_pageGo.SetActive (false);

		_heroNaviFilterList = new HeroNaviFilterList ();
		_heroNaviFilterList.Init (_pageGo.transform.Find ("Anchor/hero_navi/filter_list"));
		
		_heroNaviScrollList = new HeroNaviScrollList ();
		_heroNaviScrollList.Init (_pageGo.transform.Find ("Anchor/hero_navi/hero_list"), heroSelectionCb);

		_heroNaviFilterPopup = new HeroNaviFilterPopup ();
		_heroNaviFilterPopup.Init (_pageGo.transform.Find ("Anchor/hero_navi/filter_list").gameObject);

		Pj1._gameMgr.RegisterUiBtnOnClickHandler (this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler (this, OnGameEvent);

	}

	/// <summary>
	/// Fields are left null afterwards, so Init must run again before any other member is used.
	/// </summary>
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler (this);
		Pj1._gameMgr.UnregisterGameEventHandler (this);
		
		_heroNaviFilterList.Uninit ();
		_heroNaviFilterList = null;
		
		_heroNaviScrollList.Uninit ();
		_heroNaviScrollList = null;

		_heroNaviFilterPopup.Uninit ();
		_heroNaviFilterPopup = null;

		GameObject.Destroy (_pageGo);
		_pageGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	/// <summary>
	/// For Old, the handler is registered only if this page has no entry in the list's table yet,
	/// so repeated activations add nothing; the popup registration runs on every call. With reset
	/// true the list is rebuilt from all regular heroes (team id 0).
	/// </summary>
	public void Activate(List<HeroNaviFilterList.FilterData> filterDataList, 
	                     string defaultFilterId,
	                     HeroNaviFilterList.FilterChangeHandler filterChangeHandler,
	                     bool reset = true)
	{
		_isActive = true;
		_pageGo.SetActive (true);

		
		if (_filterType == FilterType.Old) {
			if (_heroNaviFilterList._filterChangeHandlerTabel.ContainsKey (this) == false) {
				_heroNaviFilterList.RegisterFilterChangeHandler (this, filterChangeHandler);
			}
			_heroNaviFilterList.Activate (filterDataList, defaultFilterId);
		} else if (_filterType == FilterType.New) {
			_heroNaviFilterPopup.RegisterFilterChangeHandler (this, filterChangeHandler);
			_heroNaviFilterPopup.Active (filterDataList, defaultFilterId);
		}

		_heroNaviScrollList.Activate ();

		//최초 생성
		if (reset == true) {

			List<uint> heroCodeList = GetTeamHeroCodeList (0);
			ResetHeroList (heroCodeList);
		}

	}

	public void Deactivate()
	{
		_isActive = false;
		_pageGo.SetActive (false);
		_heroNaviFilterList.UnregisterFilterChangeHandler (this);
		_heroNaviFilterList.Deactivate ();
		_heroNaviFilterPopup.UnregisterFilterChangeHandler (this);
		_heroNaviFilterPopup.Deactive ();
		_heroNaviScrollList.Deactivate ();
	}

	public void Update()
	{
		if (IsActive () == false) {
			return;
		}
		_heroNaviScrollList.Update ();

	}

	public string GetCurFilterId() {

		if (_filterType == FilterType.Old) {
			return _heroNaviFilterList._curFilterId;
		} else {
			return _heroNaviFilterPopup.GetFilterId ().ToString ();
		}
	}

	/// <summary>
	/// Old calls every handler in the list's table directly with the id; New converts the id to a
	/// FilterList value and lets the popup invoke its handler.
	/// </summary>
	public void SetFilterId(string id) {

		if (_filterType == FilterType.Old) {
			_heroNaviFilterList.ResetFilterList (id);
			foreach (HeroNaviFilterList.FilterChangeHandler handler in _heroNaviFilterList._filterChangeHandlerTabel.Values) {
				handler (id);
			}
		} else {
			int filterId = System.Convert.ToInt32 (id);
			_heroNaviFilterPopup.SetFilter ((HeroNaviFilterPopup.FilterList)filterId);
			_heroNaviFilterPopup.CallHandler ();
		}
	}

	/// <summary>
	/// Sorts the caller's list in place. While a tutorial has started the sort is skipped and the
	/// given order is shown.
	/// </summary>
	public void ResetHeroList(List<uint> heroCodeList, 
	                          bool resetPosition = false,
	                          DefaultSort.FuncSort funcSort = null)
	{
		if ((Pj1._tutorialMgr == null) || (Pj1._tutorialMgr.IsStartTutorial() == false))
		{
			heroCodeList.Sort(new DefaultSort(funcSort));
		}
		_heroNaviScrollList.UpdateHeroList (heroCodeList, resetPosition);
	}

	/// <summary>
	/// heroId is converted to a code through GetHeroData on each iteration; the first matching
	/// index is selected, and nothing changes when none matches.
	/// </summary>
	public void SetSelectHero(uint heroId)
	{
		for (int heroIdx = 0; heroIdx < _heroNaviScrollList._heroCodeList.Count; ++heroIdx) {
			if (_heroNaviScrollList._heroCodeList [heroIdx] == GameData._heroData.GetHeroData(heroId)._code) {
				_heroNaviScrollList._htHorScrollList.SetSelection (heroIdx);
				break;
			}
		}
	}

	public uint GetSelectionHeroCode()
	{
		int selectionIdx = _heroNaviScrollList._htHorScrollList.GetSelectionIdx ();
		if (selectionIdx == -1) {
			return 0;
		}

		uint heroCode = _heroNaviScrollList._heroCodeList [selectionIdx];
		return heroCode;
	}

	/// <summary>
	/// Out-of-range indexes, negatives included, return 0 instead of throwing.
	/// </summary>
	public uint GetSelectionHeroCode(int idx)
	{
		if (idx < 0 || _heroNaviScrollList._heroCodeList.Count <= idx) {
			return 0;
		}
		
		uint heroCode = _heroNaviScrollList._heroCodeList [idx];
		return heroCode;
	}

	public void InsertHero(uint heroCode)
	{
		_heroNaviScrollList.InsertHero (heroCode);
	}

	public void RemoveHeroReflash(uint heroCode)
	{
		 _heroNaviScrollList.RemoveHeroReflash(heroCode);
	}

	public void RemoveHero(uint heroCode)
	{
		 _heroNaviScrollList.RemoveHero(heroCode);
	}

	public void ReflashHeroData()
	{
		_heroNaviScrollList.ReflashHeroData ();
	}

	public void ClearSelection()
	{
		_heroNaviScrollList._htHorScrollList.ClearSelection ();
	}

	/// <summary>
	/// Sorting a copy leaves the scroll list's own list untouched until UpdateHeroList receives the
	/// sorted one.
	/// </summary>
	public void Refresh(uint teamId = 0)
	{
		int selectIdx = _heroNaviScrollList._htHorScrollList.GetSelectionIdx ();
		List<uint> heroCodeList = new List<uint> ();
		heroCodeList.InsertRange (0, _heroNaviScrollList._heroCodeList);
		ResetHeroList (heroCodeList);
		// The selection is clicked again only when something was selected; selectIdx -1 means none.
		if (selectIdx != -1) {
			_heroNaviScrollList._htHorScrollList.OnClick (_heroNaviScrollList._htHorScrollList._uiHeroList [selectIdx]._go);
		}

	}

	/// <summary>
	/// No event cases exist, so every path returns false.
	/// </summary>
	public bool OnGameEvent (Pj1.GameEvent gameEvent, object eventData)
	{
		if (IsActive () == false) {
			return false;
		}

		switch (gameEvent) {
	
		default:
			break;
		}

		return false;
	}

	public void OnClick(GameObject uiObj) {

		if (IsActive () == false) { return; }
		if (_filterType == FilterType.Old) {
			_heroNaviFilterList.OnClick (uiObj);
		}
		
		if (_filterType == FilterType.New) {
			_heroNaviFilterPopup.OnClick (uiObj);
		}
	}


	/// <summary>
	/// Finds the first scroll item whose _id equals _lastSelectedHeroCode as text, reapplies the
	/// Old list's current filter through SetFilterId, then clicks the item at the index found
	/// before that call.
	/// </summary>
	public void AgainSelectLastSelectHeroCode(){
		for (int i = 0; i < _heroNaviScrollList._htHorScrollList._uiHeroList.Count; i++) {
			if( _heroNaviScrollList._htHorScrollList._uiHeroList[i]._id == _lastSelectedHeroCode.ToString()){
				SetFilterId(_heroNaviFilterList._curFilterId);
				_heroNaviScrollList._htHorScrollList.OnClick (_heroNaviScrollList._htHorScrollList._uiHeroList [i]._go);

				break;
			}
		}
	}

	/// <summary>
	/// Hide and Appear only toggle the page object; _isActive is unchanged, so Update and OnClick
	/// keep running while hidden.
	/// </summary>
	public void Hide()
	{
		_pageGo.SetActive (false);
	}

	public void Appear()
	{
		_pageGo.SetActive (true);
	}
}
