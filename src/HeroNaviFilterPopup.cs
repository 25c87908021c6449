/*
 * Drives a hero filter dropdown with a folded bar that shows the current filter and a spread panel
 * of buttons for all heroes, each unit and each hero class. Init must run first to cache the fold
 * and spread objects and the unit buttons. Active then takes the filter entries and applies a
 * default filter. Clicks reach OnClick, which calls SetFilter to refresh the highlights, the label
 * and the icon, and then passes the numeric filter id to every registered handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroNaviFilterPopup
{
#region Enums
	/// <summary>
	/// The int value of each member is the filter id: GetFilterId returns it, handlers receive it,
	/// and FilterData._id is compared with it. SetFilter also expects filter entry i to belong to
	/// value i.
	/// </summary>
	public enum FilterList
	{
		Total = 0,
		Unit1,
		Unit2,
		Unit3,
		Unit4,
		Unit5,

		Knight,
		Archer,
		Magic,
		Support,
	}

	/// <summary>
	/// Maps the four class filters to hero class numbers 1 to 4, so Archer gives 2. Any other value
	/// fails the assert and returns -1. SetFilter calls this only for values from Knight upward.
	/// </summary>
	public static int GetFilterClassToHeroDataClass(HeroNaviFilterPopup.FilterList filter)
	{
		if (filter == FilterList.Knight)	return 1;
		if (filter == FilterList.Archer)	return 2;
		if (filter == FilterList.Magic)		return 3;
		if (filter == FilterList.Support)	return 4;
		
		Util.Assert( false, "Error filterClassEnum to herodataClass" );
		return -1;
	}
#endregion
	
	private List<GameObject>	_btn_unit	= new List<GameObject>();
	private List<GameObject>	_btn_addUnit	= new List<GameObject>();
		
	private List<HeroNaviFilterList.FilterData> _filterDataList = new List<HeroNaviFilterList.FilterData>();
	
	GameObject	_filterGo		= null;
	GameObject	_foldGo			= null;
	GameObject	_spreadGo		= null;
	
	GameObject	_btn_selected	= null;
	
	bool		_isActive		= false;
	
	/// <summary>
	/// Maps caller-chosen keys to handlers so each caller can unregister its own. A key that is
	/// already present keeps its first handler. Hashtable order is unspecified, so handlers are
	/// called in no fixed order.
	/// </summary>
	Hashtable	_filterChangeHandlerTable = new Hashtable();
	
	FilterList	_curFilter;
	
	public void RegisterFilterChangeHandler( object key, HeroNaviFilterList.FilterChangeHandler handler )
	{
		if( _filterChangeHandlerTable.ContainsKey(key) == false )
			_filterChangeHandlerTable.Add( key, handler );
	}
	
	public void UnregisterFilterChangeHandler( object key )
	{
		if( _filterChangeHandlerTable.ContainsKey(key) == true )
			_filterChangeHandlerTable.Remove( key );
	}
	

	public void Init( GameObject filterGo )
	{
		_filterGo = filterGo;
		_filterGo.SetActive( true );
		
		_foldGo	= _filterGo.transform.Find("fold").gameObject;
		_foldGo.SetActive( true );
		
		_spreadGo = _filterGo.transform.Find("spread").gameObject;
		_spreadGo.SetActive( false );
		
		// Index 0 holds Bn_2unit and Bn_add2Unit, and so on up to 5 units. SetActiveSpread relies
		// on both lists sharing this indexing. Transform.Find still finds these buttons under the
		// inactive spread panel.
		for( int i = 0; i < 4; ++i )
		{
			string	path = string.Format( "filter_list/Bn_{0}unit", (i+2) );
			
			_btn_unit.Add( _spreadGo.transform.Find( path ).gameObject );
			_btn_unit[i].SetActive( false );
		}
		
		for( int i = 0; i < 4; ++i )
		{
			string	path = string.Format( "filter_list/Bn_add{0}Unit", (i+2) );

			_btn_addUnit.Add( _spreadGo.transform.Find( path ).gameObject );
			_btn_addUnit[i].SetActive( false );
		}
	}
	
	public void Uninit()
	{
		_btn_unit.Clear();
		_btn_addUnit.Clear();
		
		_foldGo		= null;
		_spreadGo	= null;
		_filterGo	= null;
	}
	
	#region IS_METHOD

	public bool IsActive()		{ return _isActive; }
	
	#endregion
	
	public void Active( List<HeroNaviFilterList.FilterData> filterDataList, string defaultFilterId )
	{
		_isActive = true;
		
		_filterDataList = filterDataList;

		// The id must be numeric. Convert.ToInt32 throws FormatException on other text and gives 0
		// (Total) for null.
		int		curFilterEnum	= Convert.ToInt32(defaultFilterId);
		SetFilter( (FilterList)curFilterEnum );
		
		_filterGo.SetActive( _isActive );
	}

	public void Deactive()
	{
		_isActive		= false;
		_btn_selected	= null;
		
		_filterGo.SetActive( _isActive );
	}
	
	void SetActiveSpread( bool act)
	{
		_spreadGo.SetActive(act);
		
		if (act ) {
			int	unitNum	= GameData._teamData._teamList.Count;

			for( int i = 0; i < _btn_unit.Count; ++i )
			{
				// With 3 teams, unitNum - 1 = 2, so i = 0 and 1 show Bn_2unit and Bn_3unit, while
				// Bn_add4Unit and Bn_add5Unit are shown in place of the other two.
				bool	enabled	= (i < unitNum - 1);
				
				_btn_unit[i].SetActive( enabled );
				_btn_addUnit[i].SetActive( !enabled );
			}
		}
	}
	
	public void OnClick( GameObject uiObj )
	{
		// Clicks are ignored while the popup is inactive. The spread toggle and the background
		// only open or close the panel. Filter buttons notify handlers even when the filter is
		// unchanged.
		if( IsActive() == false ) return;
		
		switch( uiObj.name )
		{
		case "Bn_spread_filter_list" :
			SetActiveSpread( !_spreadGo.activeSelf );
			break;
			
		case "Bn_Sprite_Spread_Bg" :
			SetActiveSpread( false );
			break;

		case "Bn_Total" :
			SetFilter( FilterList.Total );
			CallHandler();
			break;
			
		case "Bn_1unit" :
			SetFilter( FilterList.Unit1 );
			CallHandler();
			break;

		case "Bn_2unit" :
			SetFilter( FilterList.Unit2 );
			CallHandler();
			break;

		case "Bn_3unit" :
			SetFilter( FilterList.Unit3 );
			CallHandler();
			break;

		case "Bn_4unit" :
			SetFilter( FilterList.Unit4 );
			CallHandler();
			break;

		case "Bn_5unit" :
			SetFilter( FilterList.Unit5 );
			CallHandler();
			break;

		case "Bn_knight" :
			SetFilter( FilterList.Knight );
			CallHandler();
			break;
			
		case "Bn_archer" :
			SetFilter( FilterList.Archer );
			CallHandler();
			break;
			
		case "Bn_magic" :
			SetFilter( FilterList.Magic );
			CallHandler();
			break;
			
		case "Bn_support" :
			SetFilter( FilterList.Support );
			CallHandler();
			break;
		
		}
	}
	
	public int GetFilterId()
	{
		return (int)_curFilter;
	}
	
	public void SetFilter( FilterList filter )
	{
		_curFilter = filter;
		
		int		idx		= 0;
		
		// Index i is mapped to the button of enum value i. The entry whose _id matches gets
		// Sprite_light on, and every other entry gets it off. If nothing matches, idx stays 0, so
		// the label shows the first entry's text.
		for( int i = 0; i < _filterDataList.Count; ++i )
		{
			GameObject	go_filter = _spreadGo.transform.Find( string.Format( "filter_list/{0}", GetBtnNameByFilter((HeroNaviFilterPopup.FilterList)i) ) ).gameObject;
			
			if( _filterDataList[i]._id == ( (int)_curFilter ).ToString() )
			{
				idx = i;
				
				if( go_filter.transform.Find( "Sprite_light" ) != null )	go_filter.transform.Find("Sprite_light").gameObject.SetActive( true );
			}
			else
			{
				if( go_filter.transform.Find( "Sprite_light" ) != null )	go_filter.transform.Find("Sprite_light").gameObject.SetActive( false );
			}
		}
		
		if( _foldGo.transform.Find( "Bn_spread_filter_list/Label_cur_filter" ) != null )
		{
			_foldGo.transform.Find( "Bn_spread_filter_list/Label_cur_filter" ).GetComponent<UILabel>().text	= _filterDataList[idx]._text;
		}
		
		// Set sprite
		if( _foldGo.transform.FindChild( "Bn_spread_filter_list/Sprite" ) != null )
		{
			UISprite	sprite			= _foldGo.transform.FindChild( "Bn_spread_filter_list/Sprite" ).GetComponent<UISprite>();
			string		useSpriteName	= null;
			// Total and the unit filters use numbered marks, so Unit3 gives unitMark_003 and Total
			// gives unitMark_000.
			if( (int)_curFilter <= (int)FilterList.Unit5 )
			{
				useSpriteName	= string.Format( "unitMark_{0:000}", (int)_curFilter );
			}
			else if( (int)_curFilter >= (int)FilterList.Knight )
			{
				int		heroDataClassFilter	= GetFilterClassToHeroDataClass( filter );
				useSpriteName	= Util.GetHeroClassSpriteName( heroDataClassFilter );
			}
			
			if( sprite != null && useSpriteName != null )
			{
				sprite.spriteName	= useSpriteName;
				sprite.MakePixelPerfect();
				// MakePixelPerfect resets the sprite to its native size. After that, class icons
				// are enlarged 1.7 times and unit marks keep scale 1.
				if( (int)_curFilter <= (int)FilterList.Unit5 )
				{
					sprite.transform.localScale	= Vector3.one;
				}
				else if( (int)_curFilter >= (int)FilterList.Knight )
				{
					sprite.transform.localScale	= Vector3.one * 1.7f;
				}
			}
		}
		
		SetActiveSpread( false );
	}
	
	public void CallHandler()
	{
		// A Knight selection sends "6" to each handler.
		CommonUi.TooltipClear();
		
		foreach( HeroNaviFilterList.FilterChangeHandler handler in _filterChangeHandlerTable.Values )
		{
			handler( ((int)_curFilter).ToString() );
		}
	}		

	/**
	 *	PRIVATE 
	 **/
	 
	private	string	GetBtnNameByFilter( HeroNaviFilterPopup.FilterList filter )
	{
		// Values with no case fall back to the Total button.
		string btnName	= "Bn_Total";
		
		switch( filter )
		{
		case FilterList.Total	:	btnName	= "Bn_Total";	break;
		case FilterList.Unit1	:	btnName	= "Bn_1unit";	break;
		case FilterList.Unit2	:	btnName	= "Bn_2unit";	break;
		case FilterList.Unit3	:	btnName	= "Bn_3unit";	break;
		case FilterList.Unit4	:	btnName	= "Bn_4unit";	break;
		case FilterList.Unit5	:	btnName	= "Bn_5unit";	break;
		
		case FilterList.Knight	:	btnName	= "Bn_knight";	break;
		case FilterList.Archer	:	btnName	= "Bn_archer";	break;
		case FilterList.Magic	:	btnName	= "Bn_magic";	break;
		case FilterList.Support	:	btnName	= "Bn_support";	break;
		}

		return btnName;
	}
	
}
