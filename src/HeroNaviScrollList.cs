/*
 * Shows hero thumbnails in a horizontal scroll list, with _heroCodeList kept in the same order as
 * the list's items. GetItem, Draw, RemoveHero and UpdateCanSelect all rely on that shared order to
 * map a code to an item. The call order is Init first (after any CellName change), then Activate
 * to create the scroll list before heroes are inserted, and Deactivate to dispose of it. Draw
 * fills the labels and sprites at once but queues the thumbnail texture in _drawDic. Update
 * applies the texture once the item's UITexture has a panel, then calls _feedBackFunc.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeroNaviScrollList
{
	Transform				_heroListTr				= null;
	HtHorScrollList.ItemSelectionCb _itemSelCb		= null;
	
	public HtHorScrollList	_htHorScrollList		= null;

	public List<uint>		_heroCodeList			= new List<uint>();
	public delegate void DrawFeedBackFunc( uint heroCode, HtHorScrollListItem htItem );
	/// <summary>
	/// Called after a queued thumbnail is applied in Update, with the hero code and its item.
	/// </summary>
	public DrawFeedBackFunc	_feedBackFunc			= null;

	private class DrawNaviHero
	{
		public uint	code;
		public int	clothesIndex;

		public DrawNaviHero( uint ncode, int nclothes )
		{
			code			= ncode;
			clothesIndex	= nclothes;
		}
	}

	/// <summary>
	/// Thumbnails waiting to be set, keyed by item. Entries stay until their texture has a panel.
	/// </summary>
	private Dictionary<HtHorScrollListItem, DrawNaviHero>	_drawDic = new Dictionary<HtHorScrollListItem, DrawNaviHero>();
	
	GameObject				_leftBtnGo				= null;
	GameObject				_rightBtnGo				= null;
	
	UIScrollView			_scrollView				= null;
	
	GameObject				_cellObject				= null;

	string					_cellName				= "Hero_Navi";

	public string CellName
	{
		set { _cellName = value; }
		get { return _cellName; }
	}
	
	public void Init( Transform heroListTr, HtHorScrollList.ItemSelectionCb itemSelCb )
	{
		_heroListTr		= heroListTr;
		_itemSelCb		= itemSelCb;
		
		_leftBtnGo		= _heroListTr.Find( "Bn_herolist_left" ).gameObject;
		_rightBtnGo		= _heroListTr.Find( "Bn_herolist_right" ).gameObject;
		_scrollView	= _heroListTr.Find("scroll_view").GetComponent<UIScrollView>();
		
		_leftBtnGo.SetActive (false);
		_rightBtnGo.SetActive (false);
		
		// The template cell is looked up by _cellName under the common UI anchor, so CellName must
		// be set before Init. It is hidden and then passed to the scroll list for each inserted
		// hero.
		_cellObject					= CommonUi._commonGo.transform.FindChild( string.Format("Anchor/{0}", _cellName ) ).gameObject;
		_cellObject.SetActive( false );

	}
	
	public void Uninit()
	{
		// Deactivate runs first because it still needs _heroCodeList, the scroll view and the
		// buttons. Once _heroCodeList is set to null below, Deactivate and the insert methods
		// cannot be used again until a new list is assigned.
		Deactivate();
		
		_heroCodeList	= null;
		
		_heroListTr		= null;
		_itemSelCb		= null;
		
		_leftBtnGo		= null;		
		_rightBtnGo		= null;
	}
	
	public void Activate()
	{
		_leftBtnGo.SetActive(true);
		_rightBtnGo.SetActive(true);
		
		_htHorScrollList = new HtHorScrollList();
		
		const float PAGE_OFFSET	= 135.0f;
		const float ICON_WIDTH	= 92.0f;	
		// A new scroll list is built on each activation. The two -1 values mean no selection
		// tween, matching how HeroRearrangeScrollList passes them when its XML has no tween node.
		_htHorScrollList.Init( _heroListTr.FindChild("scroll_view").gameObject, _leftBtnGo, _rightBtnGo, _itemSelCb, PAGE_OFFSET, ICON_WIDTH, -1.0f, -1.0f, 8 );
		_htHorScrollList._activeScrollAttribute = ActiveScrollAttribute;
		_htHorScrollList._reselectToDeselect = false;
	}
	
	public void Deactivate()
	{
		if( _htHorScrollList != null )
		{
			_htHorScrollList.Uninit();
			_htHorScrollList	= null;
		}
		
		_heroCodeList.Clear();

		// The SpringPanel is disabled before Destroy because Unity only destroys a component at
		// the end of the frame, and it would otherwise keep moving the view until then.
		if( _scrollView.GetComponent<SpringPanel>() != null )
		{
			_scrollView.GetComponent<SpringPanel>().enabled	= false;
			GameObject.Destroy( _scrollView.GetComponent<SpringPanel>() );
		}

		_leftBtnGo.SetActive (false);
		_rightBtnGo.SetActive (false);
	}
	
	void ActiveScrollAttribute( HtHorScrollListItem item )
	{
		uint	heroCode		= System.Convert.ToUInt32( item._id );
		Draw( heroCode, item );
	}



	public void Update( )
	{
		// Finished entries are collected and removed after the loop, because removing from a
		// Dictionary while enumerating it throws.
		List<HtHorScrollListItem> removeFromDraw = new List<HtHorScrollListItem>();
		var enumerator = _drawDic.GetEnumerator();
		while( enumerator.MoveNext() )
		{
			if( enumerator.Current.Key == null )
			{
				removeFromDraw.Add(enumerator.Current.Key);
			}
			else if( enumerator.Current.Key != null )
			{
				if( enumerator.Current.Key._go != null )
				{
					var texture	= enumerator.Current.Key._go.transform.FindChild("Sprite_Hero").GetComponent<UITexture>();
					if( texture != null && texture.panel != null )
					{
						Util.SetHeroThumb( texture, enumerator.Current.Value.code, enumerator.Current.Value.clothesIndex );
						
						if( _feedBackFunc != null )		_feedBackFunc( enumerator.Current.Value.code, enumerator.Current.Key );
						
						// Only applied entries are removed. Items with no GameObject yet, or with
						// a texture that has no panel, are retried on the next Update.
						removeFromDraw.Add(enumerator.Current.Key);
					}
				}
			}
		}
		for( int i = 0; i < removeFromDraw.Count; ++i)
		{
			_drawDic.Remove(removeFromDraw[i]);
		}
		removeFromDraw.Clear();

		if( _htHorScrollList != null )
		{
			_htHorScrollList.Update();
		}
	}

	public HtHorScrollListItem GetItem(uint heroCode)
	{
		int idx = _heroCodeList.IndexOf(heroCode);
		return _htHorScrollList.GetObj(idx);
	}
	
	public void InsertHero( uint heroCode )
	{
		// The code list and the scroll list are appended together, which keeps their indices
		// aligned.
		_heroCodeList.Add( heroCode );
		
		HtHorScrollListItem		item = _htHorScrollList.InsertItem( heroCode.ToString(), _cellObject, "Sprite_Hero", null, false, 0.0f, true );
	}
	
	public void Draw( uint heroCode, HtHorScrollListItem listItem = null )
	{
		int drawIndex = -1;
		// 情報の更新
		if( listItem == null )
		{
			// When no item is given, it is found by the code's index in _heroCodeList.
			if( _heroCodeList.Contains(heroCode) )
			{
				drawIndex = _heroCodeList.IndexOf(heroCode);
			}
			// 絵を変えた場合
			else
			{
				// If the exact code is absent, the first entry with the same person code is
				// replaced in place. Its index is then redrawn.
				var persId = Util.GetHeroPersonCode(heroCode);
				for(int i = 0; i < _heroCodeList.Count; ++i)
				{
					if(Util.GetHeroPersonCode(_heroCodeList[i]) == persId)
					{
						_heroCodeList[i] = heroCode;
						drawIndex = i;
						break;
					}
				}
			}
			
			if( drawIndex != -1 )
			{
				listItem = _htHorScrollList._uiHeroList[drawIndex];
			}
			
			if( listItem == null )
			{
				return;
			}

		}
		// When the item has no GameObject, only its id is updated. ActiveScrollAttribute parses
		// _id, so a later call to it draws this code.
		if( listItem._go == null )
		{
			listItem._id = heroCode.ToString();
			// 十分な描画は後からできる
			return;
		}
		
		listItem._id = heroCode.ToString();
		
		listItem._go.SetActive( true );
		string	goName			= string.Format( "{0}{1}", _htHorScrollList.GetGoNamePrefix(), listItem._id );
		listItem._go.name		= goName;
		
		HeroData.Hero	heroData = GameData._heroData.GetHeroDataFromCode( heroCode );
		if( heroData == null )		return;

		Transform t = listItem._go.transform;
		
		// Spriteを他のところにも使用しているため、もう一度表示させる
		UITexture sprite_hero = t.FindChild("Sprite_Hero").GetComponent<UITexture>();
		sprite_hero.gameObject.SetActive(true);

		// The thumbnail itself is deferred to Update through _drawDic. An item that is already
		// pending is not queued again.
		if(!_drawDic.ContainsKey(listItem))
		{
			_drawDic.Add(listItem, new DrawNaviHero(heroCode, heroData._clothesIndex));
		}
		
		UILabel label_level	= t.FindChild("Label_Level").GetComponent<UILabel>();
		label_level.gameObject.SetActive(true);
		
		UISprite	sprite_Class	= t.FindChild("Sprite_Class").GetComponent<UISprite>();
		sprite_Class.gameObject.SetActive(true);
		UISprite	sprite_Grade	= t.FindChild("Sprite_Grade").GetComponent<UISprite>();
		sprite_Grade.gameObject.SetActive(true);
		UISprite	sprite_GradeBg	= t.FindChild("Sprite_Grade_Bg").GetComponent<UISprite>();
		sprite_GradeBg.gameObject.SetActive(true);
		UISprite	sprite_Slot		= t.FindChild("Sprite_Slot").GetComponent<UISprite>();
		sprite_Slot.gameObject.SetActive(true);

		
		GameObject	goUnit01		= t.FindChild("Sprite_unit01").gameObject;
		GameObject	goUnit02		= t.FindChild("Sprite_unit02").gameObject;
		GameObject	goUnit03		= t.FindChild("Sprite_unit03").gameObject;
		GameObject	goUnit04		= t.FindChild("Sprite_unit04").gameObject;
		GameObject	goUnit05		= t.FindChild("Sprite_unit05").gameObject;

		// The five marker positions are recorded first, because the markers are then moved into
		// the slots in list order. For a unit list of [2, 4], Sprite_unit03 takes slot 0's
		// position and Sprite_unit05 takes slot 1's position, and the others stay hidden.
		Vector3[] posArray = new Vector3[5];
		posArray[0] = goUnit01.transform.localPosition;
		posArray[1] = goUnit02.transform.localPosition;
		posArray[2] = goUnit03.transform.localPosition;
		posArray[3] = goUnit04.transform.localPosition;
		posArray[4] = goUnit05.transform.localPosition;
		
		goUnit01.SetActive(false);
		goUnit02.SetActive(false);
		goUnit03.SetActive(false);
		goUnit04.SetActive(false);
		goUnit05.SetActive(false);

		List<int> list = null;
		heroData.GetUnitList(out list);
		for(int i = 0; i < list.Count; ++i)
		{
			switch(list[i])
			{
				case 0:
					goUnit01.SetActive(true);
					goUnit01.transform.localPosition = posArray[i];
					break;
				case 1:
					goUnit02.SetActive(true);
					goUnit02.transform.localPosition = posArray[i];
					break;
				case 2:
					goUnit03.SetActive(true);
					goUnit03.transform.localPosition = posArray[i];
					break;
				case 3:
					goUnit04.SetActive(true);
					goUnit04.transform.localPosition = posArray[i];
					break;
				case 4:
					goUnit05.SetActive(true);
					goUnit05.transform.localPosition = posArray[i];
					break;
			}
		}
		list.Clear();
		
		label_level.text				= string.Format( "Lv{0}", heroData._level );
		
		sprite_Class.spriteName			= Util.GetHeroClassSpriteName( heroData._classType );
		sprite_Grade.spriteName			= Util.GetHeroGradeSpriteName( heroCode.ToString() );
		sprite_GradeBg.spriteName			= Util.GetHeroGradeBgSpriteName( heroCode.ToString() );
		sprite_Slot.spriteName			= Util.GetHeroGradeBackGroundSpriteName( heroCode.ToString() );
		sprite_Slot.gameObject.SetActive (true); 
		
		t.Find( "Progress Bar_HP" ).gameObject.SetActive (false);
	}

	public void RemoveHeroReflash( uint heroCode )
	{
		int	idx	= _heroCodeList.IndexOf( heroCode );
		// The index is read before removal so the same position is deleted from the scroll list.
		_heroCodeList.Remove( heroCode );
		_htHorScrollList.DeleteItem( idx);
	}
	
	public void RemoveHero( uint heroCode )
	{
		int	idx	= _heroCodeList.IndexOf( heroCode );
		_heroCodeList.Remove( heroCode );
		_htHorScrollList.DeleteItem( idx);
	}
	
	// _heroCodeListはデータをまとめて一回更新することを念頭に置いて実装されているので、
	// ホーリンクはスレブ化等で大量のデータ更新時に呼ばないように注意
	public void ReflashHeroData()
	{
		// The codes are copied first, because UpdateHeroList clears _heroCodeList before it walks
		// its argument. Passing the field itself would rebuild from an empty list.
		List<uint>	allHeroCodeList	= new List<uint>();
		allHeroCodeList.InsertRange( 0, _heroCodeList );
		_heroCodeList.Clear();
		
		UpdateHeroList( allHeroCodeList, false );
	}
	
	public void UpdateHeroList( List<uint> heroCodeList, bool resetPosition = false )
	{
		// The items and the code list are both cleared, and then the codes are inserted again in
		// order.
		_htHorScrollList.ClearItem();
		
		_heroCodeList.Clear();
		
		foreach( uint heroCode in heroCodeList )
		{
			InsertHero( heroCode );
		}

		if( resetPosition )	_htHorScrollList.ResetPosition();
		
		// The tween is cancelled and the page buttons are refreshed only after all insertions are
		// done.
		_htHorScrollList.TweenCancle();
		_htHorScrollList.SetPageButtonActivity();
	}

	public void SetScrollPosToSelectItem()
	{
		Vector3	toScrollPos	= _htHorScrollList.SetScrollPosToSelectItem();
	}

	public void UpdateCanSelect( int compareTeam = -1, int index = -1)
	{
		bool	canSelect	= true;
		
		// When an index is given, only that item is updated. It is selectable when its hero is in
		// no unit (GetUnit() == -1), and compareTeam is ignored.
		if( index != -1 )
		{
			uint				itemHeroCode	= _heroCodeList[index];
			HeroData.Hero		itemHero		= GameData._heroData.GetHeroDataFromCode( itemHeroCode );
			canSelect							= itemHero.GetUnit() == -1;
			
			_htHorScrollList._uiHeroList[index].CanSelect	= canSelect;
		}
		else
		{
			for( int i = 0; i < _htHorScrollList._uiHeroList.Count; ++i )
			{
				uint				itemHeroCode	= _heroCodeList[i];
				HeroData.Hero		itemHero		= GameData._heroData.GetHeroDataFromCode( itemHeroCode );
				if( compareTeam == -1 )
				{
					canSelect						= itemHero.GetUnit() == -1;
				}
				else
				{
					// When a team index is given, a hero is selectable if that team does not
					// already hold it. For compareTeam = 1, _teamList[1] is checked.
					canSelect						= (GameData._teamData._teamList[compareTeam].GetDpHeroFromCode(itemHeroCode) == null);
				}
				
				_htHorScrollList._uiHeroList[i].CanSelect	= canSelect;
			}
		}
	}
}
