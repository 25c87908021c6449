/*
 * Builds a horizontal hero scroll list from XML settings. interval_pixel and the hero node's
 * thumb_pixel_width are required, and an optional selection_tween_scale node adds a selected width
 * and a tween duration. Each hero gets an item from the Hero_Rearrange template with a thumbnail
 * sprite. OnSelection swaps the item's background sprite when it is selected or deselected.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HeroRearrangeScrollList
{
	public HtHorScrollList	_htHorScrollList		= null;
	
	public void Init( GameObject scrollViewGo, GameObject leftBtnGo, GameObject rightBtnGo, List<HeroData.Hero> heroDataList
					, XmlNode heroScrollListNode, HtHorScrollList.ItemSelectionCb itemSelCb )
	{
		_htHorScrollList		= new HtHorScrollList();

		float			intervalPixel	= Convert.ToSingle( heroScrollListNode.Attributes["interval_pixel"].Value );	

		XmlNode			heroNode		= heroScrollListNode["hero"];
		float			widthPixel		= Convert.ToSingle( heroNode.Attributes["thumb_pixel_width"].Value );
		
		XmlNode			tweenNode		= heroNode["selection_tween_scale"];
		// Without a tween node, -1 is passed for both the selected width and the duration.
		if( tweenNode != null )
		{
			float		selectedWidth	= Convert.ToSingle( tweenNode.Attributes["thumb_pixel_width"].Value );
			float		tweenDurSec		= Convert.ToSingle( tweenNode.Attributes["dur_sec"].Value );
			
			_htHorScrollList.Init( scrollViewGo, leftBtnGo, rightBtnGo, itemSelCb, intervalPixel, widthPixel, selectedWidth, tweenDurSec, 8 );
		}
		else
		{
			_htHorScrollList.Init( scrollViewGo, leftBtnGo, rightBtnGo, itemSelCb, intervalPixel, widthPixel, -1.0f, -1.0f, 8 );
		}
		
		foreach( HeroData.Hero heroData in heroDataList )
		{
			InsertItem( heroData._code, false );
		}
	}
	
	public void Uninit()
	{		
		_htHorScrollList.Uninit();
		_htHorScrollList	= null;
	}
	
	public void Update()
	{
		_htHorScrollList.Update();
	}

	public void InsertItem( uint heroCode, bool gotoTail )
	{
		HtHorScrollListItem		item = _htHorScrollList.InsertItem( heroCode.ToString(), CommonUi._commonGo.transform.Find( "Anchor/Hero_Rearrange" ).gameObject,
			"Sprite_Hero", OnSelection, gotoTail );
		
		// The item's Sprite_Hero sprite is set right after insertion, using the thumbnail sprite
		// name for the hero's code.
		UISprite	sprite_Hero	= item._go.transform.Find( "Sprite_Hero" ).GetComponent<UISprite>();
		sprite_Hero.spriteName	= Util.GetHeroThumbSpriteName( heroCode );
	}
	
	public void DeleteItem( int itemIdx )
	{
		_htHorScrollList.DeleteItem( itemIdx );
	}
	
	void OnSelection( HtHorScrollListItem item, bool isSelected )
	{
		item._go.transform.Find( "Sprite_Bg" ).GetComponent<UISprite>().spriteName	= isSelected ? "box_bg_hero_select" : "box_bg_hero";
	}
}
